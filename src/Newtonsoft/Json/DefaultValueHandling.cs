/*
 * Flags 0 to 3; IgnoreAndPopulate (3) is Ignore (1) plus Populate (2).
 */
using System;

namespace Newtonsoft.Json
{
    [Flags]
    public enum DefaultValueHandling
    {
        Include,
        Ignore,
        Populate,
        IgnoreAndPopulate
    }
}
