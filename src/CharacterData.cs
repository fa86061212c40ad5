/*
 * Holds the per-character state that Json.NET serialises: skin, generated name and biography IDs,
 * health and damage progressions, equipped item keys and active effects. CreateInstanceFromPreset
 * turns a preset into a live character, while Clone copies an existing one. SetItem is the entry
 * point for items. Consumables change health, stamina or experience directly. Equipment replaces
 * whatever is held and applies its changes through AddPropertyChange, and ResetItems undoes them
 * through RemovePropertyChange. OnItemEquiped lets a Character update its weapon animator after
 * each change.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class CharacterData : StreamedSettings {
    public string characterSkin;
    public string thoughtsKey;
    public bool hasFemaleSkin;
    public int fraction;

    public int nameID;
    public int biographyID;
    public string avatarID;
    public string customName;
    public float lootDropChance;
    public List<WeightedSettings> availableLoot;
    public string initialItem;
     
    /// <summary>
    /// currentHealth is the live value. health.currentValue acts as its maximum in HasFullHealth
    /// and in the capped additions below.
    /// </summary>
    public float currentHealth;
    public ExperiencedProperty health;
    public ExperiencedProperty damage;

    /// <summary>
    /// Item keys. The key at index 0 is the one read as the current weapon.
    /// </summary>
    public List<string> currentItems;
    public Dictionary<string, CharacterEffect> currentEffects;
    public event Action<CharacterItem> OnItemEquiped;

    [JsonIgnore]
    public string Name {
        get {
            // A custom name overrides the generated name that is looked up by nameID.
            return (string.IsNullOrEmpty(customName) ? StoryGenerator.Instance.GetNameByID(nameID) : customName);
        }
    }

    [JsonIgnore]
    public string Preview {
        get {
            return (characterSkin + "_idle_0");
        }
    }

    [JsonIgnore]
    public Building building;

    [JsonIgnore]
    public Building origin;

    [JsonIgnore]
    public virtual float speed {
        get {
            return 0.4f;
        }
    }

    [JsonIgnore]
    public WeaponItem currentWeapon {
        // Returns the first equipped item when it is a weapon, and otherwise the default weapon
        // named in GlobalSettings.
        get {
            return (currentItems.Count > 0 && Database<CharacterItem>.GetInstance().GetItem(currentItems[0]) is WeaponItem ? Database<CharacterItem>.GetInstance().GetItem(currentItems[0]) : Database<CharacterItem>.GetInstance().GetItem(StreamingAssetManager.Instance.GetSettings<GlobalSettings>().defaultWeapon)) as WeaponItem;
        }
    }

    /// <summary>
    /// Weapons whose type sorts at or after Shotgun give way to the default weapon at close range.
    /// If the default weapon reaches 2 and the target is 1.5 away, the default is used; at 3 away,
    /// the current weapon is kept.
    /// </summary>
    public WeaponItem GetWeaponByDistance (float distance) {
        return (currentWeapon.weaponType >= WeaponType.Shotgun) && distance <= (Database<CharacterItem>.GetInstance().GetItem(StreamingAssetManager.Instance.GetSettings<GlobalSettings>().defaultWeapon) as WeaponItem).distance ? (Database<CharacterItem>.GetInstance().GetItem(StreamingAssetManager.Instance.GetSettings<GlobalSettings>().defaultWeapon)) as WeaponItem : currentWeapon;
    }

    /// <summary>
    /// MemberwiseClone shares reference fields with the preset, so the loot list, item list,
    /// effects and both progressions are replaced with fresh copies. With hasFemaleSkin set, a roll
    /// under femaleGenerationChance appends the female suffix to the skin and draws the name ID
    /// from the female pool. Health starts full at the new instance's health value.
    /// </summary>
    public virtual CharacterData CreateInstanceFromPreset () {
        CharacterData res = MemberwiseClone() as CharacterData;
        if ((hasFemaleSkin == true) && Random.Range(0.0F, 1.0F) < StreamingAssetManager.Instance.GetSettings<GlobalSettings>().femaleGenerationChance) {
            res.characterSkin = res.characterSkin + "_female";
            res.nameID = StoryGenerator.Instance.GenerateFemaleNameID(res.characterSkin);
        } else {
            res.nameID = StoryGenerator.Instance.GenerateNameID(res.characterSkin);
        }
        res.biographyID = StoryGenerator.Instance.GenerateBioID();
        res.availableLoot = HelperClass.CloneSettings<WeightedSettings>(res.availableLoot);
        res.currentItems = HelperClass.Clone<string>(res.currentItems);
        res.currentEffects = new Dictionary<string, CharacterEffect>();
        res.health = res.health.CreateInstanceFromPreset();
        res.health.rounding = 0;
        res.currentHealth = res.health.currentValue;
        res.damage = res.damage.CreateInstanceFromPreset();
        return res;
    }

    /// <summary>
    /// Copies a character without its building links. Each effect is cloned and launched against
    /// the copy, so it acts on the new data.
    /// </summary>
    public override Settings Clone () {
        CharacterData res = MemberwiseClone() as CharacterData;
        res.availableLoot = HelperClass.CloneSettings<WeightedSettings>(this.availableLoot);
        res.currentItems = HelperClass.Clone<string>(currentItems);
        res.health = health.Clone();
        res.damage = damage.Clone();
        res.building = null;
        res.origin = null;
        res.currentEffects = new Dictionary <string, CharacterEffect>();
        if (this.currentEffects != null) {
            foreach (var key in this.currentEffects.Keys) {
                res.currentEffects.Add(key, this.currentEffects[key].Clone() as CharacterEffect);
                res.currentEffects[key].Launch(res);
            }
        }
        return res;
    }

    /// <summary>
    /// Undoes every equipped item. For each one it lowers the equip counter, removes any of the
    /// item's side effects that are active and reverts its property changes, then empties the list.
    /// The notification passes currentWeapon, which with no items is the default weapon.
    /// </summary>
    public void ResetItems () {
        CharacterItem ch;
        foreach (string item in this.currentItems) {
            ch = Database<CharacterItem>.GetInstance().GetItem(item);
            StatisticsTracker.TrackEvent("item_equiped_" + ch.key + "_count", -1, EventTrackingStrategy.Add);
            foreach (var effectKey in ch.sideEffects) {
                if (this.currentEffects.ContainsKey(effectKey)) {
                    this.currentEffects[effectKey].RemoveEffect();
                }
            }
            foreach (var p in ch.propertyChanges) {
                this.RemovePropertyChange(p);
            }
        }
        this.currentItems.Clear();
        if (OnItemEquiped != null) {
            OnItemEquiped(this.currentWeapon);
        }
    }

    public bool IsAlive () {
        return this.currentHealth > 0;
    }

    public void Heal (float hp) {
        // Healing is skipped once health is full, but the amount added is not capped at the
        // maximum.
        if (HasFullHealth() == false) {
            this.currentHealth += hp;
        }
    }

    public void HealImmediate() {
        this.currentHealth = this.health.currentValue;
    }

    public bool HasFullHealth () {
        return this.currentHealth >= this.health.currentValue;
    }

    public CharacterEffect ApplyEffect (string effect) {
        CharacterEffect res;
        if (this.currentEffects.ContainsKey(effect)) {
            this.currentEffects[effect].ResetTimer();
            res = this.currentEffects[effect];
        } else {
            res = Database<CharacterEffect>.GetInstance().GetItem(effect).Clone() as CharacterEffect;
            res.ApplyEffect(this);
        }
        return res;
    }

    /// <summary>
    /// Returns the effect with the smallest timer. The first effect seen sets minTime, because any
    /// comparison with NaN is false. At least one effect must exist; CharacterHUD checks the count
    /// before calling.
    /// </summary>
    public CharacterEffect GetLastEffect () {
        float minTime = float.NaN;
        string key = string.Empty;
        foreach (CharacterEffect e in this.currentEffects.Values) {
            if ((float.IsNaN(minTime) == true) || (e.timer < minTime)) {
                key = e.key;
                minTime = e.timer; 
            }
        }
        return this.currentEffects[key];
    }

    public void SetInitialItem() {
        if (initialItem != null) {
            SetItem(initialItem);
        }
    }

    /// <summary>
    /// Consumables take effect at once and are not kept in currentItems, whereas equipment is kept.
    /// </summary>
    public void SetItem (string itemKey) {
        CharacterItem ch = Database<CharacterItem>.GetInstance().GetItem(itemKey);
        StatisticsTracker.TrackEvent("item_equiped_" + ch.key + "_count", 1, EventTrackingStrategy.Add);
        if (ch.consumable) {
            foreach (var u in ch.propertyChanges) {
                switch (u.key) {
                case "health":
                    // Capped at the maximum: with 90 of 100 health, a 25 point item adds 10.
                    this.currentHealth += Mathf.Min(u.val, this.health.currentValue - this.currentHealth);
                    break;
                case "stamina":
                    if (this is EmployeeData) {
                        (this as EmployeeData).currentStamina += Mathf.Min(u.val, (this as EmployeeData).stamina.currentValue - (this as EmployeeData).currentStamina);
                    }
                    break;
                case "production_experience":
                    if (this is EmployeeData) {
                        (this as EmployeeData).productivity.AddExp((int) u.val);
                    }
                    break;
                case "health_experience":
                    health.AddExp((int)u.val);
                    break;
                case "stamina_experience":
                    if (this is EmployeeData) {
                        (this as EmployeeData).stamina.AddExp((int)u.val);
                    }
                    break;
                case "damage_experience":
                    damage.AddExp((int)u.val);
                    break;
                case "all_experience":
                    if (this is EmployeeData) {
                        (this as EmployeeData).productivity.AddExp((int) u.val);
                        (this as EmployeeData).stamina.AddExp((int)u.val);
                    }
                    health.AddExp((int)u.val);
                    damage.AddExp((int)u.val);
                    break;
                }
            }
            if (ch.sideEffects.Count > 0) {
                foreach (var ef in ch.sideEffects) {
                    this.ApplyEffect(ef);
                }
            }
        } else {
            // ResetItems clears this same list object, so after Add it holds only the new key.
            // Equipping therefore replaces the previous item, and property changes are reapplied
            // for the new item alone.
            var set = this.currentItems;
            this.ResetItems();
            set.Add(itemKey);
            currentItems = set;
            foreach (var i in this.currentItems) {
                foreach (var p in Database<CharacterItem>.GetInstance().GetItem(i).propertyChanges) {
                    AddPropertyChange(p);
                }
            }
            if (ch.sideEffects.Count > 0) {
                foreach (var ef in ch.sideEffects) {
                    this.ApplyEffect(ef);
                }
            }
        }
        
        // Fired for consumables and equipment alike. For equipment it comes after the notification
        // from ResetItems.
        if (OnItemEquiped != null) {
            OnItemEquiped(ch);
        }
    }

    public void RemovePropertyChange (UpgradePropertyChange prop) {
        switch (prop.key) {
        case "health":
            health.RemovePropChange(prop);
            switch (prop.type) {
            case UpgradePropertyChangeType.Add:
                // Removing a flat bonus subtracts it when health stays above zero. Otherwise
                // current health is kept but capped at the maximum. With 30 health and a 20 bonus
                // the result is 10, and with 15 health it stays at most 15.
                this.currentHealth = this.currentHealth > prop.val ? this.currentHealth - prop.val : Mathf.Min(this.currentHealth, health.currentValue);
                break;
            case UpgradePropertyChangeType.Mul:
                // A multiplier is undone by division; for example, 120 health under a 1.2 bonus
                // becomes 100.
                this.currentHealth /= prop.val;
                break;
            }
            break;
        case "production":
            if (this is EmployeeData) {
                (this as EmployeeData).productivity.RemovePropChange(prop);
            }
            break;
        case "stamina":
            if (this is EmployeeData) {
                (this as EmployeeData).stamina.RemovePropChange(prop);
                switch (prop.type) {
                case UpgradePropertyChangeType.Add:
                    (this as EmployeeData).currentStamina -= prop.val;
                    break;
                case UpgradePropertyChangeType.Mul:
                    (this as EmployeeData).currentStamina /= prop.val;
                    break;
                }
            }
            break;
        case "damage":
            damage.RemovePropChange(prop);
            break;
        }
    }

    public void AddPropertyChange (UpgradePropertyChange prop) {
        switch (prop.key) {
        case "health":
            // The change is registered before currentHealth is adjusted, so health.currentValue
            // below is read after the change.
            health.AddPropChange(prop);
            switch (prop.type) {
            case UpgradePropertyChangeType.Add:
                // Current health rises by the bonus but never past the maximum.
                this.currentHealth += Mathf.Min(prop.val, health.currentValue - this.currentHealth);
                break;
            case UpgradePropertyChangeType.Mul:
                // A multiplier adds the extra share of the maximum, capped at the room left. With
                // a maximum of 120, a factor of 1.2 and 100 health, the 24 is capped to 20, giving
                // 120.
                this.currentHealth += Mathf.Min(prop.val * health.currentValue - health.currentValue, health.currentValue - this.currentHealth);
                break;
            }
            break;
        case "production":
            if (this is EmployeeData) {
                (this as EmployeeData).productivity.AddPropChange(prop);
            } 
            break;
        case "stamina":
            if (this is EmployeeData) {
                (this as EmployeeData).stamina.AddPropChange(prop);
                switch (prop.type) {
                case UpgradePropertyChangeType.Add:
                        (this as EmployeeData).currentStamina += Mathf.Min(prop.val, (this as EmployeeData).stamina.currentValue - (this as EmployeeData).currentStamina);
                        break;
                case UpgradePropertyChangeType.Mul:
                        (this as EmployeeData).currentStamina += Mathf.Min((prop.val - 1) * (this as EmployeeData).stamina.currentValue, (this as EmployeeData).stamina.currentValue - (this as EmployeeData).currentStamina);
                        break;
                }
            }
            break;
        case "damage":
            damage.AddPropChange(prop);
            break;
        }
    }

    /// <summary>
    /// Does nothing here. Character.Setup calls it with the character's GameObject, and derived
    /// types may override it.
    /// </summary>
    public virtual void SetupComponents(GameObject go) {

    }
}
