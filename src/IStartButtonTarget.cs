using UnityEngine.EventSystems;

/// <summary>
/// Event-system target for the start button.
/// </summary>
public interface IStartButtonTarget : IEventSystemHandler
{
    // Functions that can be called via the messaging system.
    void OnStartButton();
}
