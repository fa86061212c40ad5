/*
 * String extensions that cut text at a separator, differing in what they return when the separator
 * is absent.
 */
using System;

internal static class StringHelpers
{
    public static string GetUntilOrEmpty(this string text, string stopAt = "_")
    {
        if (!String.IsNullOrEmpty(text))
        {
            var charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);
            // A separator at index 0 counts as not found: "hero_01" gives "hero", but "_x" and
            // "hero" give empty.
            if (charLocation > 0)
            {
                return text.Substring(0, charLocation);
            }
        }

        return String.Empty;
    }

    public static string GetUntilOrItself(this string text, string stopAt = "_")
    {
        if (!String.IsNullOrEmpty(text))
        {
            var charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);
            if (charLocation > 0)
            {
                return text.Substring(0, charLocation);
            }
        }

        // The input comes back unchanged, null included, when no cut applies.
        return text;
    }

    public static string GetBetweenOrItself(this string text, string separator = "_")
    {
        if (!String.IsNullOrEmpty(text))
        {
            string[] splitText = text.Split(new[] {separator}, StringSplitOptions.None);
            // Takes the second piece of the split: "a_b_c" gives "b", "_b" gives "b", and text
            // without the separator comes back whole.
            if (splitText.Length >= 2)
            {
                return splitText[1];
            }
        }

        return text;
    }
}
