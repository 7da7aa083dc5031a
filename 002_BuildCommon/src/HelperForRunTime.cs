namespace Build.Common
{
    using System;
    using System.Globalization;

    public static class HelperForRunTime
    {
        #region Public Methods and Operators

        /// <summary>
        /// Rounds to whole seconds first, then truncates to whole minutes, e.g. 3719.6 s -&gt; 3720
        /// s -&gt; "1:02"; hours are not padded and may exceed 24.
        /// </summary>
        public static string SecondsToHoursMins(double totalTimeSec)
        {
            var toRoundTotalRunTime = Math.Round(totalTimeSec);

            var result = Math.Floor(toRoundTotalRunTime / 3600) + @":"
                         + Math.Floor(toRoundTotalRunTime % 3600 / 60).ToString(@"00", CultureInfo.InvariantCulture);
            return result;
        }

        public static string SecondsToHoursMinsWithRoundedMin(double totalTimeSec)
        {
            var toRoundTotalRunTime = Math.Round(totalTimeSec);
            // Seconds of 30 and above round up to the next minute, e.g. 3690 s (1:01:30) -> 3720 s
            // -> "1:02", while 3689 s stays "1:01".
            var roundOption = (toRoundTotalRunTime % 3600 % 60 >= 30) ? 1 : 0;
            toRoundTotalRunTime += roundOption == 1 ? roundOption * 60 - (toRoundTotalRunTime % 3600 % 60) : 0;

            var result = Math.Floor(toRoundTotalRunTime / 3600) + @":"
                         + Math.Floor(toRoundTotalRunTime % 3600 / 60).ToString(@"00", CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        ///     Converts Minutes to a String like "1:00"
        /// </summary>
        public static string MinutesToHoursMins(double totalRunTimeMin)
        {
            // Rounds to whole minutes before splitting, e.g. 89.6 min -> 90 -> "1:30".
            var toRoundTotalRunTime = Math.Round(totalRunTimeMin);

            var result = Math.Floor(toRoundTotalRunTime / 60) + @":"
                         + Math.Floor(toRoundTotalRunTime % 60).ToString(@"00", CultureInfo.InvariantCulture);
            return result;
        }

        #endregion
    }
}
