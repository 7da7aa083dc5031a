/*
 * Maps SI prefix symbols to powers of ten and back, and picks a prefix for showing a value. Both µ
 * and u map to −6, and the key none stands for a missing prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Build.Common.PropertyClasses.Project.ValueWithUnitData
{
    public static class PrefixUnitClass
    {
        private static Dictionary<string, int> PrefixDictionary = new Dictionary<string, int>
           {
               { "none", 0 },
               { "k", 3 },
               { "M", 6 },
               { "G", 9 },
               { "T", 12 },
               { "P", 15 },
               { "E", 18 },
               { "m", -3 },
               { "µ", -6 },
               { "u", -6 },
               { "n", -9 },
               { "p", -12 },
               { "f", -15 },
               { "a", -18 },
           };
        private const string None = "none";

        public static string GetAllPrefixes()
        {
            // Joins every prefix symbol except none with no separator, giving one string of prefix
            // characters.
            return String.Join("", PrefixDictionary.Where(x => x.Key != None).ToDictionary(x => x.Key, x => x.Value).Keys);
        }

        public static int GetExponentFromPrefix(string prefix)
        {
            //No prefix will be interpreted as "none"
            if (prefix == string.Empty)
            {
                prefix = None;
            }
            // An unknown prefix throws; a null prefix already fails in ContainsKey, which rejects
            // null keys.
            if (!PrefixDictionary.ContainsKey(prefix))
            {
                throw new Exception(string.Format("The given prefix \"{0}\" is not valid.", prefix));
            }
            return PrefixDictionary[prefix];
        }

        public static string GetPrefixFromExponent(int exponent)
        {
            if (!PrefixDictionary.ContainsValue(exponent))
            {
                throw new Exception(string.Format("The given exponent \"{0}\" is not valid.", exponent));
            }
            // −6 has two keys, so whichever is found first is turned into µ; exponent 0 comes back
            // as an empty string.
            string prefix = PrefixDictionary.FirstOrDefault(x => x.Value == exponent).Key;
            if (prefix == "u")
                prefix = "µ";
            return prefix == None ? "" : prefix;
        }

        public static string GetBestPrefixFromValue(double value, out double adjustedValue)
        {
            // potency is floor(log10|value|), or 0 for zero, and the ordering picks the exponent
            // nearest potency − 1. For 5000, potency is 3, so k wins and the adjusted value is 5.
            // For 0.5, potency is −1, so m wins and gives 500. A value of 50 stays unprefixed.
            int potency = value == 0 ? 0 : (int)Math.Floor(Math.Log10(Math.Abs(value)));
            KeyValuePair<string, int> prefixData = PrefixDictionary
                .OrderBy(x => Math.Abs(x.Value - potency + 1))
                .FirstOrDefault();
            adjustedValue = value / Math.Pow(10, prefixData.Value);
            return prefixData.Key == None ? string.Empty : prefixData.Key;
        }

    }
}
