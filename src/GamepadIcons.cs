/*
 * Maps an input action to the sprite of the joystick element that action is bound to for the
 * InputManager player. The id overload gets the action name through Rewired and passes it to the
 * string overload. That overload returns null when there is no player, no controller maps or no
 * joystick binding. Otherwise it looks the element name up in mappings, then in fallbackMappings.
 */
using UnityEngine;
using Rewired;

public class GamepadIcons : ScriptableObject
{
    [SerializeField]
    private IconMap[] mappings;

    [SerializeField]
    private IconMap[] fallbackMappings;
    
    public Sprite GetIconSprite(int actionId)
    {
        string actionName = ReInput.mapping.GetAction(actionId).name;

        return GetIconSprite(actionName);
    }

    public Sprite GetIconSprite(string actionName)
    {
        if (!InputManager.DoesInstanceExist() || InputManager.Instance.player == null || InputManager.Instance.player.controllers == null || InputManager.Instance.player.controllers.maps == null)
        {
            return null;
        }

        var elementMap = InputManager.Instance.player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Joystick, actionName, true);
        if (elementMap == null)
        {
            return null;
        }

        string elementIdentifierName = elementMap.elementIdentifierName;
        Sprite buttonSprite = null;

        // There is no break, so when several entries share the name, the last one wins.
        for (int i = 0; i < mappings.Length; i++)
        {
            if (mappings[i].buttonName == elementIdentifierName)
            {
                buttonSprite = mappings[i].buttonIcon;
            }
        }

        if (buttonSprite == null)
        {
            for (int i = 0; i < fallbackMappings.Length; i++)
            {
                if (fallbackMappings[i].buttonName == elementIdentifierName)
                {
                    buttonSprite = fallbackMappings[i].buttonIcon;
                }
            }
        }

        // Null here means neither array matched; a warning is logged and null is returned.
        if (buttonSprite == null)
        {
            Debug.LogWarning("Can't find sprite for button: " + elementIdentifierName + " action: " + actionName);
        }

        return buttonSprite;
    }
}
