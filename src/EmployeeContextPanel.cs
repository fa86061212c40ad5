/*
 * Shows a selected Employee's details and offers equip and fire actions. Show caches the employee
 * and its EmployeeData. It then rebuilds the avatar, item image and effect list once and hands
 * over to the base panel. Update re-reads the cached data every frame while the view is active,
 * refreshing the health, stamina, productivity and damage bars and levels. Awake adds the two
 * ActionSetup objects to the base actions map, and UpdateActions rewrites their fields in place.
 * Update and UpdateActions read employee and data, which only Show assigns.
 */
using Torretix.Input;
using Torretix.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeContextPanel : BaseContextPanel {

	[SerializeField]
	Text titleLabel;

	[SerializeField]
	Image avatarPlaceholder;

	[SerializeField]
	Image itemImage;

	[SerializeField]
	GameObject equipmentPlaceholder;

	[SerializeField]
	GameObject emptyItemLabel;

	[SerializeField]
	BaseContainer effectsContainer;

	[SerializeField]
	GameObject effectsPrefab;
	
	[Header("Health")]

	[SerializeField]
	Slider healthExp;
	
	[SerializeField]
	Slider healthBar;
	
	[SerializeField]
	Image healthBarAttentionLevel;
	
	[SerializeField]
	Text healthValue;

	[SerializeField]
	LevelingViewControl healthLevelControl;
	
	[Header("Stamina")]

	[SerializeField]
	Slider staminaExp;
	
	[SerializeField]
	Slider staminaBar;
	
	[SerializeField]
	Image staminaBarAttentionLevel;
	
	[SerializeField]
	Text staminaValue;

	[SerializeField]
	LevelingViewControl staminaLevelControl;
	
	[Header("Damage")]

	[SerializeField]
	Slider damageExp;
	
	[SerializeField]
	Text damageLabel;

	[SerializeField]
	LevelingViewControl damageLevelControl;
	
	[Header("Production")]

	[SerializeField]
	Slider productivityExp;
	
	[SerializeField]
	Text productivityLabel;

	[SerializeField]
	LevelingViewControl productivityLevelControl;

	[SerializeField]
	Text salaryLabel;

	Employee employee;

	EmployeeData data;

	/// <summary>
	/// Avatar built for player-faction employees; Show destroys the previous one before creating
	/// another, so selections don't pile avatars under the placeholder.
	/// </summary>
	CharacterAvatar ava;

	/// <summary>
	/// Each action is created with its name so Awake can key it into actions; UpdateActions later
	/// edits these same instances rather than replacing them.
	/// </summary>
	protected ActionSetup itemsAction = new ActionSetup { name = UIActionNames.OPEN_ADVANCED_INVENTORY };
	protected ActionSetup fireAction = new ActionSetup { name = UIActionNames.FIRE };

	protected override void Awake(){
		base.Awake();
		actions.Add(fireAction.name, fireAction);
		actions.Add(itemsAction.name, itemsAction);
	}

	protected override void UpdateActions()
	{
		base.UpdateActions();
		itemsAction.name = UIActionNames.OPEN_ADVANCED_INVENTORY;
		itemsAction.action = () => OpenItemShop();
		itemsAction.description = "ui_equip".Localize();
		// Availability comes from the employee, so this needs employee to be set already.
		itemsAction.availability = employee.CanBeEquiped();
		itemsAction.inaccessibleMessage = "Nope";

		fireAction.name = UIActionNames.FIRE;
		fireAction.action = () => Fire();
		fireAction.description = "ui_fire".Localize();
		fireAction.availability = employee.CanBeFired();
		fireAction.inaccessibleMessage = "Nope";
	}

	public override System.Type GetAssociatedType ()
	{
		return typeof(Employee);
	}

	public override void Show(IContextual contextual){
		effectsContainer.Clear();
		// Hidden up front; only the non-player branch below turns it back on with a sprite.
		avatarPlaceholder.enabled = false;
		
		employee = contextual as Employee;
		data = employee.GetEmployeeData();

		titleLabel.text = data.Name;

		if(ava != null)
		{
			Destroy(ava.gameObject);
		}
		// Player-faction employees get a composed avatar parented to the placeholder and sized to
		// its width. Everyone else gets a single sprite set on the placeholder itself.
		if(data.fraction == FactionNames.PLAYER)
		{
			ava = UIHelper.SetupCharacterAvatar(data, avatarPlaceholder.transform, Vector2.zero, avatarPlaceholder.rectTransform.sizeDelta.x);
			ava.GetComponent<Image>().enabled = false;
		}
		else
		{
			avatarPlaceholder.color = Color.white;
			avatarPlaceholder.sprite = SingletonMonoBehaviour<CharacterAvatarsGenerator>.Instance.GetSingleImageAvatar(data.characterSkin);
			avatarPlaceholder.enabled = true;
		}

		// Only the first equipped item is displayed; an empty list shows the empty label instead.
		if(data.currentItems.Count > 0){
			itemImage.gameObject.SetActive(true);
			emptyItemLabel.SetActive(false);
			itemImage.sprite = SpriteBase.GetSprite(Database<CharacterItem>.GetInstance().GetItem(data.currentItems[0]).viewName);
			itemImage.SetNativeSize();
		}else{
			itemImage.gameObject.SetActive(false);
			emptyItemLabel.SetActive(true);
		}

		// One effect entry per key in currentEffects, into a container cleared at the start of
		// Show.
		foreach(string k in data.currentEffects.Keys)
			effectsContainer.CreateItem(data.currentEffects[k], effectsPrefab);

		// For example, a salary of 50 gives "$50" followed by the localized per-day suffix.
		salaryLabel.text = "$" + data.salary + "ui_per_d".Localize();

		// The equipment area shows for every availability except UNAVAILABLE.
		equipmentPlaceholder.SetActive(employee.CanBeEquiped() != ActionAvailability.UNAVAILABLE);
		base.Show(contextual);
	}
	
	/// <summary>
	/// Fires through EmployeeManager, then clears any selection still pointing at this employee. If
	/// CharacterSelection holds a character, it is deselected and the selection re-registered.
	/// </summary>
	public void Fire(){
		SingletonMonoBehaviour<MusicController>.Instance.PlayOnButtonClickSound();
		
		EmployeeManager.Instance.FireEmployee(employee.GetEmployeeData());
		
		if(SelectionManager.IsCurrentlySelected(employee))
			SelectionManager.ResetCurrentSelection();
		
		if(SingletonMonoBehaviour<CharacterSelection>.Instance.IsCharacterSelected())
		{
			SingletonMonoBehaviour<CharacterSelection>.Instance.DeselectCurrentCharacter();
			SelectionManager.ReregisterSelection();
		}
	}
	
	/// <summary>
	/// Opens the item shop only when items exist and the employee is alive. A dead employee just
	/// clears the selection, and an empty item list shows a message instead.
	/// </summary>
	public void OpenItemShop(){
		if(CharacterItemManager.Instance.items.Count>0){
			if(!employee.IsDead()){
				SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<CharacterItemShopWindow>()
					.SetCharacter(employee.GetEmployeeData());
			}else{
				SelectionManager.ResetCurrentSelection();
			}
		}else{
			SingletonMonoBehaviour<InfoMessage>.Instance.Show("nt_no_equipment".Localize());
		}
	}

	void Update(){
		if(view.activeSelf){
			// Health ratio drives both slider and gradient colour: 30 of 120 gives 0.25, and the
			// text reads "30/120", with current health truncated to an int.
			healthExp.value = data.health.levelProgress;
			healthBar.value = data.currentHealth / data.health.currentValue;
			healthBarAttentionLevel.color = Database<KeyGradientPair>.GetInstance().GetItem("HealthGradient").grad.Evaluate(healthBar.value);
			healthValue.text = (int)data.currentHealth + "/" + data.health.currentValue;
			healthLevelControl.SetLevel(data.health.currentLevel);

			staminaExp.value = data.stamina.levelProgress;
			staminaBar.value = data.currentStamina / data.stamina.currentValue;
			staminaBarAttentionLevel.color = Database<KeyGradientPair>.GetInstance().GetItem("HealthGradient").grad.Evaluate(staminaBar.value);
			// Unlike health, only the maximum stamina is written, not the current amount.
			staminaValue.text = data.stamina.currentValue.ToString();
			staminaLevelControl.SetLevel(data.stamina.currentLevel);

			productivityExp.value = employee.GetEmployeeData().productivity.levelProgress;
			productivityLabel.text = string.Empty + employee.GetEmployeeData().GetProductivity() + "ui_per_d".Localize();
			productivityLevelControl.SetLevel(data.productivity.currentLevel);

			damageExp.value = employee.GetEmployeeData().damage.levelProgress;
			damageLabel.text = string.Empty + data.damage.currentValue;
			damageLevelControl.SetLevel(data.damage.currentLevel);

		}
	}

}
