/*
 * A list entry for one character effect that shows its localized name, its remaining time and a
 * slider tinted with the effect colour. Once a timed effect's timer reaches zero, the entry
 * removes itself from its container.
 */
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class CharacterEffectContextView : MonoBehaviour, IUIContainerItem
{
    [SerializeField] 
    private Text nameLabel;
    [SerializeField] 
    private Text timeLabel;
    [SerializeField] 
    private Slider slider;
    [SerializeField] 
    private Image sliderImage;

    IUIContainer container;

    CharacterEffect effect;

    public void Setup(object itemData, IUIContainer c)
    {
        container = c;
        // Any item data other than a CharacterEffect leaves effect null, and the next line then
        // throws.
        effect = itemData as CharacterEffect;
        sliderImage.color = effect.color;
        nameLabel.text = effect.nameKey.Localize();
    }

    public void UpdateState()
    {

    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void Update()
    {
        timeLabel.text = effect.timed ? HelperClass.Round(effect.timer, 1).ToString() : string.Empty;
        // Shows the fraction left: timer 3 of duration 10 gives 0.3. Untimed effects stay full.
        slider.value = effect.timed ? effect.timer / effect.duration : 1;

        if (effect.timed && effect.timer <= 0)
        {
            container.RemoveItem(this);
        }
    }
}
