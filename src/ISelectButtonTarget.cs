using UnityEngine.EventSystems;

/// <summary>
/// Event-system target for the select button.
/// </summary>
public interface ISelectButtonTarget : IEventSystemHandler
{
    // Functions that can be called via the messaging system.
    void OnSelectButton();
}
