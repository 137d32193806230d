/*
 * Returns the text between the first start word and the last stop word. The result is empty when
 * either word is missing or they overlap.
 */
using System;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Utils
{
    public static class SubstringsExtension
    {
        public static string Between(this string value, string wordToStartLooking, string wordToStopLooking)
        {
            var startIndex = value.IndexOf(wordToStartLooking);
            var stopIndex = value.LastIndexOf(wordToStopLooking);

            if (startIndex == -1)
                return "";
            if (stopIndex == -1)
                return "";

            var adjustedStart = startIndex + wordToStartLooking.Length;
            // For "a[b]c" with "[" and "]", adjustedStart is 2 and stopIndex is 3, giving "b". For
            // "[]", both are 1, so the result is empty.
            if (adjustedStart >= stopIndex)
                return "";

            return value.Substring(adjustedStart, stopIndex - adjustedStart);
        }
    }
}
