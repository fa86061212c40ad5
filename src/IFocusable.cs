/// <summary>
/// Callbacks for when an object gains focus or loses it.
/// </summary>
public interface IFocusable
{
    void OnFocusBecome();
    void OnFocusLost();
}
