/*
 * A modifier applied to one character's data. ApplyEffect registers it under its key, adds each
 * property change, resets the timer and subscribes Update to the time manager's update event. A
 * timed effect counts down by TimeManager.deltaTime and removes itself, which undoes the property
 * changes and unsubscribes.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterEffect : StreamedSettings
{
    public string nameKey;
    public string descKey;
    public string iconName;
    public UpgradePropertyChange[] propertyChanges;
    public float duration;
    public Color32 color;
    public bool timed;
    public float timer;

    [NonSerialized][Newtonsoft.Json.JsonIgnore]
    protected CharacterData targetChar;

    public override Settings Clone()
    {
        // MemberwiseClone shares the array reference, so it is replaced with
        // HelperClass.CloneArray's result.
        CharacterEffect clone = MemberwiseClone() as CharacterEffect;
        clone.propertyChanges = HelperClass.CloneArray(propertyChanges);
        return clone;
    }

    public virtual void ApplyEffect(CharacterData data)
    {
        Debug.Log("Applying FX " + key);
        targetChar = data;
        // Dictionary.Add throws on a key that is already present, so an effect must be removed
        // before the same key is applied again.
        targetChar.currentEffects.Add(key, this);
        foreach (UpgradePropertyChange upc in propertyChanges)
        {
            targetChar.AddPropertyChange(upc);
        }
        ResetTimer();
        Launch(targetChar);
    }

    /// <summary>
    /// Only binds the target and subscribes; it adds no property changes and leaves the timer
    /// alone.
    /// </summary>
    public void Launch(CharacterData data)
    {
        targetChar = data;
        TimeManager.Instance.updateEvent += Update;
    }

    public virtual void ResetTimer()
    {
        timer = duration;
    }

    public virtual void Update()
    {
        if (timed)
        {
            timer -= TimeManager.deltaTime;
            // Removal needs the timer to go below zero: with duration 5, the effect ends on the
            // update where the summed deltas pass 5.
            if (timer < 0)
            {
                RemoveEffect();
            }
        }
    }

    public virtual void RemoveEffect()
    {
        Debug.Log("Removing FX");
        TimeManager.Instance.updateEvent -= Update;
        targetChar.currentEffects.Remove(key);
        foreach (UpgradePropertyChange upc in propertyChanges)
        {
            targetChar.RemovePropertyChange(upc);
        }
    }
}
