using System;

namespace BelveNex.Recorder.Core.Extensions
{
    /// <summary>
    /// Stopgap until Extensions/StringExtensions.cs (which also holds the special-key helpers)
    /// is in the build: the same TruncateWithEllipses as there. Delete this file then.
    /// </summary>
    public static class PendingStringExtensions
    {
        public static string TruncateWithEllipses(this string source, int length = 20)
        {
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            else if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            else if (source.Length > length)
            {
                return source.Substring(0, length) + " (...)";
            }

            return source;
        }
    }
}
