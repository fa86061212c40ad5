/// <summary>
/// Callbacks for when a pointer hovers onto an object and off it.
/// </summary>
public interface IHoverable
{
    void OnHoverIn();
    void OnHoverOut();
}
