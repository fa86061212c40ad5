/*
 * Flags; All (3) is the union of Objects (1) and Arrays (2).
 */
using System;

namespace Newtonsoft.Json
{
    [Flags]
    public enum PreserveReferencesHandling
    {
        None,
        Objects,
        Arrays,
        All
    }
}
