using UnityEngine.EventSystems;

/// <summary>
/// Event-system handler for the first option input.
/// </summary>
public interface IOption1Handler : IEventSystemHandler
{
    // Functions that can be called via the messaging system.
    void OnOption1(BaseEventData eventData);
}
