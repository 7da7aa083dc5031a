using System.Globalization;

namespace Build.Common
{
    public class HelperForFillVialsTitration
    {
        /// <summary>
        /// Converts a nanomolar text value to molar in two-digit scientific notation, for example
        /// "250" becomes "2.50E-07". Text that fails to parse leaves doubleConc at 0, giving
        /// "0.00E+00", while null gives the plain "0".
        /// </summary>
        public static string ConvertNanoMolarToMolar(string concentration)
        {
            if (concentration == null)
            {
                return "0";
            }

            double doubleConc;
            // Parsing uses the current culture, but the output always uses the invariant culture.
            double.TryParse(concentration, out doubleConc);
            return (doubleConc * 1E-09).ToString("0.00E+00", CultureInfo.InvariantCulture);
        }
    }
}
