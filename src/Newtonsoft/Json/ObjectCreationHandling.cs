/*
 * On deserializing: Auto, reuse existing member objects, or create new.
 */
namespace Newtonsoft.Json
{
    public enum ObjectCreationHandling
    {
        Auto,
        Reuse,
        Replace
    }
}
