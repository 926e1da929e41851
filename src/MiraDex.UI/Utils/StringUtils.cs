/*
 * String helpers that tidy whitespace and shorten text around a middle ellipsis.
 */
using System;
using System.Text.RegularExpressions;

namespace MiraDex.UI.Utils
{
    public static class StringUtils
    {
        public static string TrimAdvanced(this string text)
        {
            text = text.Trim();
            // Collapses a space followed by more whitespace into one space, so "a   b" becomes "a
            // b".
            text = Regex.Replace(text ?? string.Empty, " \\s+", " ");
            // Drops indentation after CRLF breaks and writes the platform newline.
            text = Regex.Replace(text ?? string.Empty, "\\r\\n\\s+", Environment.NewLine);

            return text;
        }

        /// <summary>
        /// Text must be at least as long as each size, or the slicing throws; "abcdefgh" with 2 and
        /// 3 gives "ab...fgh".
        /// </summary>
        public static string EllipsisMiddle(string text, int sizeOfStart, int sizeOfEnd)
        {
            var start = text.Substring(0, sizeOfStart);
            var middle = "...";
            var end = text[^sizeOfEnd..];

            return start + middle + end;
        }
    }
}
