/*
 * Formats durations as "h:mm" text and totals assay run times. Seconds or minutes are rounded to
 * whole units, then split into unpadded hours and two-digit minutes. GetTotalTime parses each
 * assay's "h:mm" back into minutes, sums them and formats the sum through MinutesToHoursMins. Each
 * GetRunTime method updates an assay's consumption values, then stores its script's time
 * consumption, read as seconds, in RunTime in that format.
 */
namespace Build.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Build.Common.PropertyClasses.Project.KineticSizing;
    using Build.Common.PropertyClasses.Project;
    using Build.Common.PropertyClasses.Project.Size;
    using Build.Common.PropertyClasses.Project.Temperature;
    using Build.Common.PropertyClasses.Project.Titration;

    public static class HelperForRunTime
    {
        #region Public Methods and Operators

        public static string SecondsToHoursMins(double totalTimeSec)
        {
            var toRoundTotalRunTime = Math.Round(totalTimeSec);

            // Example: 7325.6 s rounds to 7326; 7326 / 3600 floors to 2 hours, and 7326 % 3600 =
            // 126 s floors to 2 minutes, giving "2:02".
            var result = Math.Floor(toRoundTotalRunTime / 3600) + @":"
                         + Math.Floor(toRoundTotalRunTime % 3600 / 60).ToString(@"00", CultureInfo.InvariantCulture);
            return result;
        }

        public static string SecondsToHoursMinsWithRoundedMin(double totalTimeSec)
        {
            var toRoundTotalRunTime = Math.Round(totalTimeSec);
            // The seconds past the last full minute decide: 30 or more round up to the next
            // minute, less is dropped.
            var roundOption = (toRoundTotalRunTime % 3600 % 60 >= 30) ? 1 : 0;
            // Example: 7350 s has 30 spare seconds, so 30 is added to reach 7380 and the result is
            // "2:03"; 3599 s becomes 3600 and "1:00".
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
            var toRoundTotalRunTime = Math.Round(totalRunTimeMin);

            // Example: 125.4 min rounds to 125, giving "2:05"; hours are never padded, so 600 min
            // gives "10:00".
            var result = Math.Floor(toRoundTotalRunTime / 60) + @":"
                         + Math.Floor(toRoundTotalRunTime % 60).ToString(@"00", CultureInfo.InvariantCulture);
            return result;
        }

        #endregion

        /// <summary>
        /// Sums the "h:mm" run times of the assays; an assay without one counts as zero.
        /// </summary>
        public static string GetTotalTime(IEnumerable<Build.Common.PropertyClasses.Assay> assays)
        {
            double totalMinutes = 0;
            foreach (var assay in assays)
            {
                // A missing RunTime becomes "", whose single part fails the two-part test.
                string[] parts = (assay.RunTime ?? "").Split(':');
                double hours, minutes;
                // Parsing is culture-invariant; "1:30" adds 90 minutes, while "abc" or "1:2:3" add
                // nothing, and "0:75" adds 75, which the final formatting carries into the hours.
                if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out hours)
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
                {
                    totalMinutes += hours * 60 + minutes;
                }
            }
            return MinutesToHoursMins(totalMinutes);
        }

        /// <summary>
        /// The assay's script is brought up to date and its time consumption becomes the run time.
        /// </summary>
        public static void GetRunTimeTitration(Build.Common.PropertyClasses.Assay selectedAssay, TitrationAssay assay, Chip chip, ProjectContainer project)
        {
            assay.SetSampleConsumptionValues();
            // TimeConsumption is read only after SetSampleConsumptionValues has run, and is
            // formatted as seconds.
            assay.RunTime = SecondsToHoursMins(assay.ScriptClass.TimeConsumption);
        }

        public static void GetRunTimeTemperature(TemperatureAssay assay, Chip chip, ProjectContainer project)
        {
            assay.SetSampleConsumptionValues();
            assay.RunTime = SecondsToHoursMins(assay.ScriptClass.TimeConsumption);
        }

        public static void GetRunTimeKinetics(KineticSizingAssay assay, Chip chip, ProjectContainer project)
        {
            assay.SetSampleConsumptionValues();
            assay.RunTime = SecondsToHoursMins(assay.ScriptClass.TimeConsumption);
        }

        public static void GetRunTimeSize(SizeAssay assay, Chip chip, ProjectContainer project)
        {
            assay.SetSampleConsumptionValues();
            assay.RunTime = SecondsToHoursMins(assay.ScriptClass.TimeConsumption);
        }
    }
}
