using UnityEngine.EventSystems;

/// <summary>
/// Event-system handler for the second option input.
/// </summary>
public interface IOption2Handler : IEventSystemHandler
{
    // Functions that can be called via the messaging system.
    void OnOption2(BaseEventData eventData);
}
