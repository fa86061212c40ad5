/*
 * Whether Json.NET may use a non-public default constructor when deserializing.
 */
namespace Newtonsoft.Json
{
    public enum ConstructorHandling
    {
        Default,
        AllowNonPublicDefaultConstructor
    }
}
