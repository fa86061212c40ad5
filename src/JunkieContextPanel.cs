/*
 * Read-only panel for a Junkie. Show caches its JunkieData and sets the name and single-image
 * avatar. Update then refreshes health and damage every frame while the view is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JunkieContextPanel : BaseContextPanel {

	[SerializeField]
	Text titleLabel;
	
	[SerializeField]
	Image avatarPlaceholder;
	
	[SerializeField]
	Slider healthBar;
	
	[SerializeField]
	Image healthBarProgress;
	
	[SerializeField]
	Text healthValue;
	
	[SerializeField]
	Text damageLabel;

	Junkie junkie;

	JunkieData data;

	public override Type GetAssociatedType ()
	{
		return typeof(Junkie);
	}

	public override void Show(IContextual contextual){
		view.SetActive(true);

		junkie = contextual as Junkie;
		data = junkie.GetJunkieData();

		titleLabel.text = data.Name;
		avatarPlaceholder.sprite = SingletonMonoBehaviour<CharacterAvatarsGenerator>.Instance.GetSingleImageAvatar(data.characterSkin);

		base.Show(contextual);
	}

	void Update(){
		if(view.activeSelf){
			// The health ratio feeds the slider and gradient, so 45 of 90 gives 0.5. The text
			// truncates current health to an int and shows it against the maximum.
			healthBar.value = data.currentHealth / data.health.currentValue;
			healthBarProgress.color = Database<KeyGradientPair>.GetInstance().GetItem("HealthGradient").grad.Evaluate(healthBar.value);
			healthValue.text = (int)data.currentHealth + "/" + data.health.currentValue;
			damageLabel.text = string.Empty + data.damage.currentValue;
		}
	}

}
