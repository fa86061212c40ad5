/// <summary>
/// Severity levels for notifications: info, warning, and alert.
/// </summary>
public enum NotificationStyle
{
    Info,
    Warning,
    Alert
}
