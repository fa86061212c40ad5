/*
 * Whether a JSON property must be present and may be null.
 */
namespace Newtonsoft.Json
{
    public enum Required
    {
        Default,
        AllowNull,
        Always
    }
}
