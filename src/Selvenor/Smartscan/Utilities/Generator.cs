/*
 * Builds a short text key from the current clock by writing part of the tick count in base 32.
 */
using System;
using System.Text;

namespace Selvenor.Smartscan.Utilities
{
    class Generator
    {
        public static string GetUniqueKey2()
        {
            // Ticks divided by 10 gives microseconds, and keeping the last nine digits keeps the
            // value below one billion, which fits in at most six base-32 symbols.
            long ticks = DateTime.Now.Ticks / 10 % 1000000000;
            return ConvertFromBase10(ticks,32, "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ");
        }

        private static string ConvertFromBase10(long value, int toBase, string characters)
        {
            var sb = new StringBuilder();
            // A value of zero skips the loop and yields an empty string.
            while (value > 0)
            {
                int index = (int)(value % toBase);
                sb.Insert(0, characters[index]);
                value /= toBase;
            }

            return sb.ToString();
        }
    }
} 
