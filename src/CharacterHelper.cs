/*
 * Static helpers that turn a character id into a portrait and an employee's current assignment
 * into a status, plus that status's color and localized label. The color and label methods both
 * derive the status through GetCharacterStatus, so a new room type changes all three only once it
 * is added there.
 */
using System;
using UnityEngine;

public class CharacterHelper
{
    public static Sprite GetPortrait(string characterId)
    {
        NamedSprite characterPortrait = Database<NamedSprite>.GetInstance().GetItem(characterId);
        // When the database yields no entry, null is returned rather than a sprite.
        return characterPortrait != null ? characterPortrait.sprite : null;
    }

    public static Color GetCharacterStatusColor(Employee employee)
    {
        CharacterStatus status = GetCharacterStatus(employee);
        // Fighting and selling share the very-busy color, idle gets the free color, and every
        // other status falls to the busy color.
        switch (status)
        {
            case CharacterStatus.FIGHTING:
            case CharacterStatus.SELLING:
                return Database<KeyColorPair>.GetInstance().GetItem("character_status_very_busy").color;
            case CharacterStatus.IDLE:
                return Database<KeyColorPair>.GetInstance().GetItem("character_status_free").color;
            default:
                return Database<KeyColorPair>.GetInstance().GetItem("character_status_busy").color;
        }
    }

    public static CharacterStatus GetCharacterStatus(Employee employee)
    {
        if (!employee.HasAssignment())
        {
            return CharacterStatus.IDLE;
        }

        // This compares the exact runtime type, so a subclass of any of these room data types
        // matches none of them and yields IDLE.
        Type roomType = employee.GetCurrentAssignment().GetRoomData().GetType();
        if (roomType == typeof(ProductionRoomData))
        {
            return CharacterStatus.PRODUCING;
        }
        if (roomType == typeof(SellRoomData))
        {
            return CharacterStatus.SELLING;
        }
        if (roomType == typeof(TrainingRoomData))
        {
            return CharacterStatus.TRAINING;
        }
        if (roomType == typeof(HealRoomData))
        {
            return CharacterStatus.HEALING;
        }
        if (roomType == typeof(RestRoomData))
        {
            return CharacterStatus.RESTING;
        }
        if (roomType == typeof(ResearchRoomData))
        {
            return CharacterStatus.RESEARCHING;
        }
        return CharacterStatus.IDLE;
    }

    public static string GetCharacterStatusName(Employee employee)
    {
        switch (GetCharacterStatus(employee))
        {
            case CharacterStatus.TRAINING:
                return "ui_status_training".Localize();
            case CharacterStatus.FIGHTING:
                return "ui_status_fighting".Localize();
            case CharacterStatus.RESTING:
                return "ui_status_resting".Localize();
            case CharacterStatus.HEALING:
                return "ui_status_healing".Localize();
            case CharacterStatus.PRODUCING:
                return "ui_status_producing".Localize();
            case CharacterStatus.SELLING:
                return "ui_status_selling".Localize();
            case CharacterStatus.IDLE:
                return "ui_status_free".Localize();
            case CharacterStatus.RESEARCHING:
                return "ui_status_researching".Localize();
            // A status without its own case gets the same label as idle.
            default:
                return "ui_status_free".Localize();
        }
    }
}
