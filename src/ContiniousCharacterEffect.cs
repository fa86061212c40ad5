/*
 * A character effect that, on top of its base behaviour, applies its health and stamina property
 * changes to the target again every deltaTime seconds of game time. ApplyEffect registers the
 * effect in the target's currentEffects under its key, resets the timer and launches it. Update
 * then counts deltaTimer down and fires each tick, and RemoveEffect unhooks Update from the
 * TimeManager update event and unregisters the key.
 */
using UnityEngine;
using System;

[Serializable]
public class ContiniousCharacterEffect : CharacterEffect
{
    public float deltaTime;
    public float deltaTimer;

    public override void ApplyEffect(CharacterData data)
    {
        Debug.Log("Applying FX " + key);
        targetChar = data;
        // Dictionary.Add throws if the key is already present, so the same effect key cannot be
        // active twice on one character.
        targetChar.currentEffects.Add(key, this);
        ResetTimer();

        Launch(targetChar);
    }

    private void ApplyDeltaEffect()
    {
        // The timer is reloaded before the alive check, so ticks keep their spacing even while the
        // target is dead.
        deltaTimer = deltaTime;

        if (targetChar != null && targetChar.IsAlive())
        {
            foreach (var change in propertyChanges)
            {
                switch (change.key)
                {
                    case "health":
                        // Healing is clamped to the missing health. With max 100, current 90 and
                        // val 25, only 10 is healed. A negative value becomes a Fighter hit of
                        // -val, and only when the character's scene object with a Fighter can be
                        // found.
                        if (change.val > 0)
                            targetChar.Heal(Mathf.Min(change.val, targetChar.health.currentValue - targetChar.currentHealth));
                        else if (targetChar.building != null && targetChar.building.characterManager != null && targetChar.building.characterManager.GetCharacter(targetChar) != null &&
                                 targetChar.building.characterManager.GetCharacter(targetChar).GetComponent<Fighter>())
                            targetChar.building.characterManager.GetCharacter(targetChar).GetComponent<Fighter>().Hit(new HitInfo(-change.val, null));
                        break;
                    // Positive stamina gains are capped at the stamina maximum. A negative val
                    // passes through Min unchanged.
                    case "stamina":
                        (targetChar as EmployeeData).currentStamina += Mathf.Min(change.val, (targetChar as EmployeeData).stamina.currentValue - (targetChar as EmployeeData).currentStamina);
                        break;
                }
            }
        }
    }

    public override void Update()
    {
        base.Update();

        deltaTimer -= TimeManager.deltaTime;
        // The tick fires only once the timer is strictly below zero. Any overshoot is dropped
        // because the timer is reset to deltaTime, not advanced by it.
        if(deltaTimer < 0)
        {
            ApplyDeltaEffect();
        }
    }

    public override void RemoveEffect()
    {
        Debug.Log("Removing FX");
        TimeManager.Instance.updateEvent -= Update;
        targetChar.currentEffects.Remove(key);
    }
}
