using System.Linq;
using System.Text.RegularExpressions;

namespace Build.Common.MathExtensions
{
    public static class StringExt
    {
        /// <summary>
        /// Puts a space before every capital that follows a lower-case letter or a digit, so
        /// "SyringePump" gives "Syringe Pump".
        /// </summary>
        public static string SplitCamelCase(this string text)
        {
            return Regex.Replace(text, "(?<=[a-z0-9])([A-Z])", " $1");
        }

        /// <summary>
        /// Keeps only the capitals, so "SyringePump" gives "SP".
        /// </summary>
        public static string AbbrevateCamelCase(this string text)
        {
            return new string(text.Where(char.IsUpper).ToArray());
        }
    }
}
