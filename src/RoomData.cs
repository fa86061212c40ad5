/*
 * Base settings shared by every room type, and home of the upgrade system. ChangeUpgrade swaps the
 * current upgrade. It reverts the old upgrade's property changes through reflection, applies the
 * new one's, and adjusts electricityConsumption for both. It also tracks upgrade counts and raises
 * OnUpgradeChanged. Subclasses override SetupComponents to attach their behaviour, and the
 * JsonIgnore properties derive sprite names, the minimap colour and the selling price from stored
 * fields.
 */
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class RoomData : StreamedSettings
{
    public string nameKey;

    public string descKey;

    public bool isAssignable;

    public bool removable;

    public string assignedAnimationKey;

    public int price;
    public int size;

    public int electricityConsumption;
    public float staminaConsumption;
    public float roomBuildTime;

    public float[] assignmentPointX;
    public float[] assignmentPointY;

    public int backgroundVariationCount;
    public string baseSpriteName;

    public string minimapRoomColorKey;
    
    
    /// <summary>
    /// The refund is half the room price plus half the current upgrade's price, using integer
    /// division. For example, price 101 with an upgrade priced 40 gives 50 + 20 = 70.
    /// </summary>
    [JsonIgnore] public int SellingPrice
    {
        get
        {
            return price / 2 + (string.IsNullOrEmpty(currentUpgrade) ? 0 : Database<RoomUpgrade>.GetInstance().GetItem(currentUpgrade).price / 2);
        }
    }

    public List<string> availabaleUpgrades;
    /// <summary>
    /// Key into the RoomUpgrade database. Null means no upgrade.
    /// </summary>
    public string currentUpgrade = null;

    [JsonIgnore] public string groupSpriteName => StringHelpers.GetUntilOrItself(baseSpriteName, "_");
    [JsonIgnore] public string brushSpriteName => "brush_" + groupSpriteName ;

    [JsonIgnore] public string squareSpriteName => baseSpriteName + "_preview_0";
    [JsonIgnore] public string foregroudSpriteName => baseSpriteName + "_foreground_0";
    /// <summary>
    /// Picks a new background index in [0, backgroundVariationCount) on every read, so two reads
    /// can return different names.
    /// </summary>
    [JsonIgnore] public string randomBackgroudSpriteName => baseSpriteName + "_background_" + Random.Range(0, backgroundVariationCount);
    [JsonIgnore] public string lockedSpriteName => baseSpriteName + "_locked_0";
    [JsonIgnore]
    public Color32 minimapRoomColor => Database<KeyColorPair>.GetInstance().GetItem(minimapRoomColorKey).color;


    /// <summary>
    /// Raised by ChangeUpgrade with the added and removed upgrade keys. Each list holds at most one
    /// key.
    /// </summary>
    public event System.Action<List<string>,List<string>> OnUpgradeChanged;
    public void ChangeUpgrade(string newUpgrade)
    {
        List<string> added = new List<string>();
        List<string> removed = new List<string>();
        // Passing the upgrade that is already current does nothing and raises no event.
        if (currentUpgrade != newUpgrade)
        {
            if (currentUpgrade != null)
            {
                // The old upgrade's property changes and electricity are reverted before the new
                // one is applied.
                foreach (var change in Database<RoomUpgrade>.GetInstance().GetItem(currentUpgrade).propertyChanges)
                {
                    ResetPropertyChange(change);
                }
                electricityConsumption -= Database<RoomUpgrade>.GetInstance().GetItem(currentUpgrade).electricityConsumption; 
                // Statistics keep a running count per upgrade key: -1 here, and +1 when an upgrade
                // is applied.
                StatisticsTracker.TrackEvent("upgrades_" + currentUpgrade + "_count", -1, EventTrackingStrategy.Add);

                removed.Add(currentUpgrade);
                currentUpgrade = null;
            }
            // Passing null only removes the current upgrade. The event still fires, with an empty
            // added list.
            if (newUpgrade != null)
            {


                currentUpgrade = newUpgrade;
                StatisticsTracker.TrackEvent("upgrades_" + currentUpgrade + "_count", 1, EventTrackingStrategy.Add);
                foreach (var change in Database<RoomUpgrade>.GetInstance().GetItem(currentUpgrade).propertyChanges)
                {
                    ChangeProperty(change);
                }
                electricityConsumption += Database<RoomUpgrade>.GetInstance().GetItem(currentUpgrade).electricityConsumption;
                
                added.Add(newUpgrade);
            }
            OnUpgradeChanged(added, removed);
        }
    }

    /// <summary>
    /// Hook for subclasses to attach their RoomBehaviour. The base version does nothing.
    /// </summary>
    public virtual void SetupComponents(Room r)
    {
    }

    /// <summary>
    /// Undoes one property change on the public field named by change.key, which is looked up by
    /// reflection on the runtime type, so subclass fields work too. Add subtracts val and Mul
    /// divides by it, and int fields cast val to int first; for example, int 20 with Mul 2 becomes
    /// 10. Unknown field names are ignored, other field types only log, and other change types
    /// throw.
    /// </summary>
    public void ResetPropertyChange(UpgradePropertyChange change)
    {
        FieldInfo info = GetType().GetField(change.key);
        if (info != null)
        {
            switch (change.type)
            {
                case UpgradePropertyChangeType.Add:
                    if (info.FieldType == typeof (int))
                    {
                        info.SetValue(this, (int) info.GetValue(this) - (int) change.val);
                    }
                    else if (info.FieldType == typeof (float))
                    {
                        info.SetValue(this, (float) info.GetValue(this) - change.val);
                    }
                    else
                    {
                        Debug.Log("Type does not match");
                    }
                    break;
                case UpgradePropertyChangeType.Mul: 
                    if (info.FieldType == typeof (int))
                    {
                        info.SetValue(this, (int) info.GetValue(this) / (int) change.val);
                    }
                    else if (info.FieldType == typeof (float))
                    {
                        info.SetValue(this, (float) info.GetValue(this) / change.val);
                    }
                    else
                    {
                        Debug.Log("Type does not match");
                    }
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Applies one property change, mirroring ResetPropertyChange. Add adds val and Mul multiplies
    /// by it, so int 10 with Mul 2 gives 20, and the matching reset divides it back to 10.
    /// </summary>
    public void ChangeProperty(UpgradePropertyChange change)
    {
        FieldInfo info = GetType().GetField(change.key);
        if (info != null)
        {
            switch (change.type)
            {
                case UpgradePropertyChangeType.Add:
                    if (info.FieldType == typeof (int))
                    {
                        info.SetValue(this, (int)info.GetValue(this) + (int)change.val);
                    }
                    else if (info.FieldType == typeof (float))
                    {
                        info.SetValue(this, (float) info.GetValue(this) + change.val);
                    }
                    else
                    {
                        Debug.Log("Type does not match");
                    }
                    break;
                case UpgradePropertyChangeType.Mul: 
                    if (info.FieldType == typeof(int))
                    {
                        info.SetValue(this, (int)info.GetValue(this) * (int)change.val);
                    }
                    else if (info.FieldType == typeof(float))
                    {
                        info.SetValue(this, (float)info.GetValue(this) * change.val);
                    }
                    else
                    {
                        Debug.Log("Type does not match");
                    }
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }



    /// <summary>
    /// MemberwiseClone copies fields shallowly, so arrays such as the assignment points are shared
    /// with the source. The upgrade list is taken from the database entry for key, and the current
    /// upgrade is copied over.
    /// </summary>
    public override Settings Clone()
    {
        var clone = MemberwiseClone() as RoomData;
        clone.availabaleUpgrades = Database<RoomData>.GetInstance().GetItem(key).availabaleUpgrades;
        clone.currentUpgrade = currentUpgrade;
        return clone;
    }
}
