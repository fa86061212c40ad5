/// <summary>
/// Two-digit texts "00" to "59" for the clock's hours and minutes, made once instead of formatting
/// every frame.
/// </summary>
public static class TimeHelper
{
    public static readonly string[] cachedTime = CreateCachedTime();

    private static string[] CreateCachedTime()
    {
        string[] result = new string[60];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = i.ToString("00");
        }
        return result;
    }
}
