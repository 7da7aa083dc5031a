namespace Build.Common
{
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// Key filters for the input fields. Each returns true when the pressed key is NOT allowed in
    /// the field, so the caller marks the key as handled and the character is not inserted.
    /// </summary>
    public static class HelperForCheckUserInput
    {
        #region Public Methods and Operators

        /// <summary>
        /// Digits and the decimal point, plus the keys that move or delete.
        /// </summary>
        public static bool CheckCharIsValidForNumericField(KeyEventArgs e)
        {
            return !IsAllowed(e.Key, Keyboard.Modifiers, Key.OemPeriod, Key.Decimal);
        }

        /// <summary>
        /// As the numeric field, plus the exponent ("E") and its sign, e.g. "1.5E-9".
        /// </summary>
        public static bool CheckCharIsValidForNumericScientificField(KeyEventArgs e)
        {
            return !IsAllowed(e.Key, Keyboard.Modifiers, Key.OemPeriod, Key.Decimal, Key.E, Key.OemMinus, Key.Subtract, Key.OemPlus, Key.Add);
        }

        /// <summary>
        /// As the numeric field, plus the minus sign for temperatures below zero.
        /// </summary>
        public static bool CheckCharIsValidForTemperatureField(KeyEventArgs e)
        {
            return !IsAllowed(e.Key, Keyboard.Modifiers, Key.OemPeriod, Key.Decimal, Key.OemMinus, Key.Subtract);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A digit without Shift, one of the extra keys, or a key that edits or moves the caret.
        /// </summary>
        private static bool IsAllowed(Key key, ModifierKeys modifiers, params Key[] extraKeys)
        {
            bool isDigit = (key >= Key.D0 && key <= Key.D9 && (modifiers & ModifierKeys.Shift) == 0)
                           || (key >= Key.NumPad0 && key <= Key.NumPad9);
            bool isEditing = key == Key.Back || key == Key.Delete || key == Key.Tab || key == Key.Enter
                             || key == Key.Left || key == Key.Right || key == Key.Home || key == Key.End;
            return isDigit || isEditing || extraKeys.Contains(key);
        }

        #endregion
    }
}
