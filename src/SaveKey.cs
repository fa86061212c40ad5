/// <summary>
/// Constant string keys for saved data: the save entry and the graphics options.
/// </summary>
public class SaveKey
{
    // base save supportings
    public const string SavedVersion = "Save";

    //graphics settings
    public const string Resolution = "resolution";
    public const string Fullscreen = "fullscreen";
    public const string Vsync = "vsync";
    public const string PixelScale = "pixelScale";
}
