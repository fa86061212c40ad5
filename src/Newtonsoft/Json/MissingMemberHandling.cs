/*
 * JSON members missing from the target type: skip them, or throw.
 */
namespace Newtonsoft.Json
{
    public enum MissingMemberHandling
    {
        Ignore,
        Error
    }
}
