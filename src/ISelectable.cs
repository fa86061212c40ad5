/// <summary>
/// Selection callbacks; TryRespond returns whether a touchable was handled.
/// </summary>
public interface ISelectable
{
    bool TryRespond(ITouchable touchable);

    void OnDeselect();

    void OnSelect();
}
