/*
 * Json.NET output layout: None is compact, Indented adds line breaks.
 */
namespace Newtonsoft.Json
{
    public enum Formatting
    {
        None,
        Indented
    }
}
