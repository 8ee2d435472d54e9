/*
 * Turns brace-wrapped markup into a special key value and shortens long text for display.
 * GetSpecialKeyFromMarkup strips the braces, asks SendKeystrokesActivity.GetSpecialKey for the
 * inner text, and folds Unknown into None, which IsSpecialKey then tests.
 */
using System;
using BelveNex.Plugins.Dissection;
using BelveNex.Plugins.Dissection.Activities.Input;

namespace BelveNex.Recorder.Core.Extensions
{
    public static class StringExtensions
    {
        public static SpecialKey GetSpecialKeyFromMarkup(this string source)
        {
            const SpecialKey defaultSpecialKey = SpecialKey.None;
            if(string.IsNullOrEmpty(source))
                return defaultSpecialKey;

            if (!source.StartsWith("{") || !source.EndsWith("}"))
                return defaultSpecialKey;

            var sk = source.Substring(1, source.Length - 2);
            var key = SendKeystrokesActivity.GetSpecialKey(sk);

            // Unknown and None both become None, so callers cannot tell an unrecognised key name
            // from text that is not markup.
            return key == SpecialKey.Unknown ? defaultSpecialKey : key;
        }

        public static bool IsSpecialKey(this string source)
        {
            return source.GetSpecialKeyFromMarkup() != SpecialKey.None;
        }
        
        public static string TruncateWithEllipses(this string source, int length = 20)
        {
            if (length < 0)
            {
                // This check runs before the null test, so a negative length throws even for a
                // null source.
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            else if(string.IsNullOrEmpty((source)))
            {
                return source;
            }

            else if(source.Length > length)
            {
                // With length 3, "abcdef" becomes "abc (...)", which is six characters longer than
                // length; text of exactly length characters is returned unchanged.
                var value = source.Substring(0, length);
                value += " (...)";
                return value;
            }

            return source;
        }
    }
}
