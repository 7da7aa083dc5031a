/*
 * Builds the vial list of a titration assay and converts nanomolar concentrations to molar strings
 * in "0.00E+00" form. FillVialsManual clears the assay's VialParameters and fills it with one vial
 * per plotted concentration, each with time, amount and mass figures. It sums those figures into
 * the assay totals, stores the manual volumes on the titration assay, and then calls
 * InsertLigandVials, which puts the ligand vial (and a sizing vial when IsSizing is set) at the
 * head of the same list. The totals are written and read back with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.Titration;

namespace Build.Common
{
    public class HelperForFillVialsTitration
    {
        /// <summary>
        /// A null input gives "0", not "0.00E+00". Text that does not parse in the current culture
        /// leaves the value at 0 and gives "0.00E+00". For example, "500" gives 5E-07, written
        /// "5.00E-07".
        /// </summary>
        public static string ConvertNanoMolarToMolar(string concentration)
        {
            if (concentration == null)
            {
                return "0";
            }

            double doubleConc;
            double.TryParse(concentration, out doubleConc);
            return (doubleConc * 1E-09).ToString("0.00E+00", CultureInfo.InvariantCulture);
        }

        public static string ConvertNanoMolarToMolar(double concentration)
        {
            return (concentration * 1E-09).ToString("0.00E+00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Manual mode: one analyte vial per point of the calculated series
        /// (LigandsConcentrationPlotList), after a buffer vial when AddExtraBuffer is set, each
        /// with the given volumes. Times, amounts and masses follow the same rules as the
        /// automatic filling; the ligand vial, and the sizing vial before it, go in front.
        /// </summary>
        public static void FillVialsManual(string volume, Assay selectedAssay, TitrationAssay titrationAssay, string volumeWithoutDeadVolume, string deadVolume, bool isAutosampler48)
        {
            // The plotted concentrations are used as they are, with no unit conversion. An empty
            // series yields only the optional buffer vial plus the ligand vials.
            var concentrationsList = titrationAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Select(x => x.Concentration).ToList();
            if (titrationAssay.AddExtraBuffer)
            {
                // A 0 at index 0 keeps the list aligned with the isBuffer test in the loop, which
                // marks that first vial as the buffer.
                concentrationsList.Insert(0, 0);
            }

            var vialParameters = selectedAssay.VialParameters;
            // The assay's list is refilled in place rather than replaced, and every earlier vial,
            // ligand vials included, is dropped.
            vialParameters.Clear();

            // The totals are reset to "0" because the loop adds to them by parsing their current
            // text.
            selectedAssay.VolumeTotal = "0";
            selectedAssay.TimeTotal = "0";
            selectedAssay.MassTotal = "0";
            selectedAssay.AosTotal = "0";

            double molecularWeight;
            var hasMolecularWeight = double.TryParse(selectedAssay.MolecularWeight, out molecularWeight);
            double volumeValue;
            var hasVolume = double.TryParse(volume, out volumeValue);

            for (var i = 0; i < concentrationsList.Count; i++)
            {
                var isBuffer = titrationAssay.AddExtraBuffer && i == 0;
                var concentration = concentrationsList[i];
                var item = new VialParametersItem(titrationAssay)
                {
                    Concentration = isBuffer ? "0" : concentration.ToString("0.00E+00", CultureInfo.InvariantCulture),
                    ConcentrationAnalyte = isBuffer ? "0" : concentration.ToString("0.00E+00", CultureInfo.InvariantCulture),
                    SelectedType = isBuffer ? VialType.Buffer : VialType.Analyte,
                    Sample = titrationAssay.AnalyteSampleName,
                    DeleteActive = false,
                    Aos = "0",
                    Mass = "0",
                    Time = "0",
                    Volume = volume,
                    VolumeWithoutDeadVolume = volumeWithoutDeadVolume,
                    DeadVolume = deadVolume
                };

                // Time, Aos and Mass are filled only when the molecular weight parses; otherwise
                // they and the totals stay "0", even though the time formula does not use the
                // weight. Example: c = 1E-06, Kon = 1E+05 and Koff = 0.1 give 1/(0.1 + 0.1) = 5,
                // which times 0.05 is 0.25, rounded up to 1.
                if (hasMolecularWeight)
                {
                    // 0.05 of the relaxation time 1/(c*Kon + Koff), rounded up, as in the
                    // automatic filling.
                    item.Time = Math.Ceiling(0.05 * (1 / (concentration * titrationAssay.Kon + titrationAssay.Koff))).ToString("0", CultureInfo.InvariantCulture);
                    // Aos is 2.5E-05 times the concentration, and Mass is that amount times 1000
                    // times the molecular weight. With c = 1E-06 and a weight of 40000, these give
                    // "2.5E-11" and "1.0E-03".
                    item.Aos = (0.000025 * concentration).ToString("0.0E+00", CultureInfo.InvariantCulture);
                    item.Mass = (0.000025 * concentration * 1000 * molecularWeight).ToString("0.0E+00", CultureInfo.InvariantCulture);

                    // The totals add the rounded per-vial strings, not the raw values, so they can
                    // differ slightly from a sum of unrounded figures.
                    selectedAssay.TimeTotal = (Convert.ToDouble(selectedAssay.TimeTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(item.Time, CultureInfo.InvariantCulture)).ToString("0", CultureInfo.InvariantCulture);
                    selectedAssay.AosTotal = (Convert.ToDouble(selectedAssay.AosTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(item.Aos, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                    selectedAssay.MassTotal = (Convert.ToDouble(selectedAssay.MassTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(item.Mass, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                }

                if (isAutosampler48 && hasVolume)
                {
                    // These thresholds apply to the parsed volume: 500 gives a small vial with no
                    // insert, 200 a small vial with a small insert, and 1500 a large vial with no
                    // insert. When isAutosampler48 is false or the volume does not parse, Vial and
                    // Inset are not set here.
                    item.Vial = volumeValue <= 1300 ? "small" : "large";
                    item.Inset = volumeValue <= 300 ? "small" : "no";
                }

                vialParameters.Add(item);
            }

            titrationAssay.ManualVolume = volume;
            titrationAssay.ManualVolumeWithoutDeadVolume = volumeWithoutDeadVolume;
            titrationAssay.DeadVolume = deadVolume;

            // The ligand vials are added after the loop, so they are not counted in the totals.
            InsertLigandVials(titrationAssay, selectedAssay, vialParameters);
        }

        /// <summary>
        /// Puts the ligand vial in front of the analyte vials, and the sizing vial before it when
        /// the assay sizes.
        /// </summary>
        public static void InsertLigandVials(TitrationAssay titrationAssay, Assay selectedAssay, IList<VialParametersItem> vialParameters)
        {
            // The ligand concentration is converted from nanomolar to molar here. Its volume is
            // fixed at 40, which is 25 plus a dead volume of 15.
            vialParameters.Insert(0, new VialParametersItem(titrationAssay)
            {
                Concentration = ConvertNanoMolarToMolar(titrationAssay.SelectedConcentrationLigandEdit.Concentration),
                SelectedType = VialType.Ligand,
                Sample = selectedAssay.LigandSampleName,
                Aos = "0.0E+00",
                Mass = "0.0E+00",
                Time = "0",
                Volume = "40",
                VolumeWithoutDeadVolume = "25",
                DeadVolume = "15",
                DeleteActive = false,
                IsUsed = false,
                Vial = "small",
                Inset = "small"
            });
            if (titrationAssay.IsSizing)
            {
                // This vial is inserted at 0 after the ligand vial, so the final order is sizing
                // vial, ligand vial, then buffer and analytes. It is typed Ligand, with a fixed
                // 5.00E-07 concentration and the chip's DefaultcNL as its sample.
                vialParameters.Insert(0, new VialParametersItem(titrationAssay)
                {
                    Concentration = "5.00E-07",
                    SelectedType = VialType.Ligand,
                    Sample = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL,
                    Aos = "0.0E+00",
                    Mass = "0.0E+00",
                    Time = "0",
                    Volume = "40",
                    VolumeWithoutDeadVolume = "25",
                    DeadVolume = "15",
                    DeleteActive = false,
                    IsUsed = false,
                    Vial = "small",
                    Inset = "small"
                });
            }
        }
    }
}
