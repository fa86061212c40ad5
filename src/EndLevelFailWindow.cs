/// <summary>
/// Failure variant that uses the base end-level window unchanged.
/// </summary>
public class EndLevelFailWindow : EndLevelBaseWindow {
}
