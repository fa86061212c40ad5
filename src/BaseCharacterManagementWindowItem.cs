/*
 * Fills one row of a character-management list from an EmployeeData record. Awake indexes the
 * effect icons by GameObject name. Setup stores the data, looks up the matching Employee component
 * when the record has a building with a character manager, and builds the sort-tag-to-background
 * map that Highlight uses. It then calls UpdateState, which writes every label, bar and leveling
 * slider from the data and spawns the avatar. Subclasses extend Setup and UpdateState, and they
 * rely on highlightImages and avatarInstance being set once base.Setup returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Holding avatar, it's tags and status, and all employee stats. 
/// </summary>
public class BaseCharacterManagementWindowItem : BaseManagementItem<EmployeeData> {
    /// <summary>
    /// The Image on this transform's parent is the background tinted for the "avatar" sort tag.
    /// </summary>
    [SerializeField] protected Transform charAvatar;
    [SerializeField] protected Vector2 avatarOffset;
    [SerializeField] protected Text nameLabel;
    [SerializeField] protected Text salaryLabel;
    [SerializeField] protected Text healthLabel;
    [SerializeField] protected Slider healthBar;
    [SerializeField] protected Image healthBarFill;
    [SerializeField] protected Slider healthLeveling;
    [SerializeField] protected Text damageLabel;
    [SerializeField] protected Slider damageLeveling;
    [SerializeField] protected Text staminaLabel;
    [SerializeField] protected Slider staminaBar;
    [SerializeField] protected Slider staminaLeveling;
    [SerializeField] protected Text productivityLabel;
    [SerializeField] protected Slider productivityLeveling;
    [SerializeField] protected Image effectBack;
    [SerializeField] protected Image[] effects;
    [SerializeField] protected Image equpedItemBack;
    [SerializeField] protected Image equpedItemImage;
    [SerializeField] protected Image statusBack;
    [SerializeField] protected Text statusLabel;
    [SerializeField] protected Image backing;
    /// <summary>
    /// Replaced on every UpdateState; HireWindowItem walks its allParts to swap materials.
    /// </summary>
    protected CharacterAvatar avatarInstance;

    /// <summary>
    /// Stays null when the data has no building or character manager; UpdateState then leaves the
    /// status background color as it was.
    /// </summary>
    public Employee employee;

    /// <summary>
    /// Keys are the GameObject names of the effect images, matched against the keys of
    /// data.currentEffects. A duplicate name makes Add throw in Awake, and an effect key with no
    /// matching image makes the lookup in UpdateState throw.
    /// </summary>
    private Dictionary<string, Image> effectsDict;

    private void Awake() {
        effectsDict = new Dictionary<string, Image>();
        foreach (var item in effects) {
            effectsDict.Add(item.name, item);
        }
    }

    public override void Setup(EmployeeData itemData) {
        base.Setup(itemData);

        if (data.building != null && data.building.characterManager != null) //because we created only BaseCharacterManagementWindowItem show still have emptyEmployeeData class. this class does not have a "building", we need this additional checking
            employee = data.building.characterManager.GetCharacter(data).GetComponent<Employee>();
    
        // Keys are the same sort tags HireWindow registers in sortingDelegates. Each value is the
        // Image on the label's parent, or its grandparent for status. The map is rebuilt on each
        // Setup, so subclasses must add their entries after calling base.Setup.
        highlightImages = new Dictionary<string, Image>{
            { "avatar", charAvatar.transform.parent.GetComponent<Image>() },
            { "name", nameLabel.transform.parent.GetComponent<Image>() },
            { "salary", salaryLabel.transform.parent.GetComponent<Image>() },
            { "hp", healthLabel.transform.parent.GetComponent<Image>() },
            { "dmg", damageLabel.transform.parent.GetComponent<Image>() },
            { "prod", productivityLabel.transform.parent.GetComponent<Image>() },
            { "stam", staminaLabel.transform.parent.GetComponent<Image>() },
            { "effect", effectBack },
            { "item", equpedItemBack },
            { "status", statusLabel.transform.parent.parent.GetComponent<Image>() },
        };
        UpdateState();
    }

    public override void UpdateState() {
        base.UpdateState();
        nameLabel.text = data.Name;

        // Current health is truncated to an int while the maximum is printed as is: 37.8 of 50
        // shows "37 / 50".
        healthLabel.text = ((int)data.currentHealth).ToString() + " / " + data.health.currentValue;
        // The same ratio drives the bar and picks the gradient color; 37.8 / 50 gives 0.756.
        healthBar.value = data.currentHealth / data.health.currentValue;
        healthBarFill.color = Database<KeyGradientPair>.GetInstance().GetItem("HealthGradient").grad.Evaluate(healthBar.value);
        // Leveling sliders show the stat's level, not its value.
        healthLeveling.value = data.health.currentLevel;

        statusLabel.text = data.tempStatus;
        if (employee != null)
            statusBack.color = CharacterHelper.GetCharacterStatusColor(employee);

        damageLabel.text = data.damage.currentValue.ToString("0.0");
        damageLeveling.value = data.damage.currentLevel;

        productivityLabel.text = data.productivity.currentValue.ToString("0.0") + "ui_per_d".Localize();
        productivityLeveling.value = data.productivity.currentLevel;

        staminaLabel.text = data.stamina.currentValue.ToString("0.0");
        staminaBar.value = data.currentStamina / data.stamina.currentValue;
        staminaLeveling.value = data.stamina.currentLevel;

        // Shows the salary with a dollar sign and the localized per-day suffix, for example "$120"
        // followed by that suffix.
        salaryLabel.text = "$" + data.salary + "ui_per_d".Localize();

        // Only the first equipped item is shown; when the list is empty, the image's active state
        // is not touched here.
        if (data.currentItems.Count > 0) {
            equpedItemImage.sprite = SpriteBase.GetSprite(Database<CharacterItem>.GetInstance().GetItem(data.currentItems[0]).viewName);
            equpedItemImage.SetNativeSize();
            equpedItemImage.gameObject.SetActive(true);
        }

        // Icons are only switched on for effects present in the data; none are switched off in
        // this loop.
        foreach (string effectKey in data.currentEffects.Keys) {
            effectsDict[effectKey].gameObject.SetActive(true);
        }

        // A new avatar is set up on every UpdateState; disabling its own Image leaves only its
        // parts visible.
        var ava = UIHelper.SetupCharacterAvatar(data, charAvatar, avatarOffset, 40);
        ava.GetComponent<Image>().enabled = false;
        avatarInstance = ava;

    }
}
