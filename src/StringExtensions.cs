/*
 * Each search starts past the last match. So "aaaa" with "aa" gives 2, not 3.
 */
using System;

public static class StringExtensions
{
    /// <summary>
    /// Number of non-overlapping ordinal occurrences of value.
    /// </summary>
    public static int CountOf(this string self, string value)
    {
        if (string.IsNullOrEmpty(self) || string.IsNullOrEmpty(value))
        {
            return 0;
        }
        int count = 0;
        for (int i = self.IndexOf(value, StringComparison.Ordinal); i >= 0; i = self.IndexOf(value, i + value.Length, StringComparison.Ordinal))
        {
            count++;
        }
        return count;
    }
}
