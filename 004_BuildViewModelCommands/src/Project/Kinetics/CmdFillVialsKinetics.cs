/*
 * Builds the selected assay's vial list from a series of concentrations for a kinetic experiment,
 * then works out each vial's times, volume, amount and mass and the assay totals. The
 * concentrations come from one of two sources: an automatic rule that spaces 3 to 5 values
 * geometrically around Kon and Kd, or the user's entered count, highest value and factor. Inputs
 * are read from SelectedKineticAssay, and results are written to SelectedAssay under
 * MainViewModel.VMProject.ProjectSelection. Every run clears the vials and resets the totals to
 * "0". Timing data is filled only when LigantsTimePlotList has entries, which are matched to vials
 * by index, and ControlDecimalNumber sets how far small values are rounded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;

namespace Build.ViewModel.Commands.Project.Kinetics
{
	/// <summary>
	/// Klasa komendy - Wypełnij fiolki - Kinetyka.
	/// </summary>
	public class CmdFillVialsKinetics : ICommand
	{
		#region Metody [Publiczne]
		/// <summary>
		/// Sprawdzenie czy metoda ExecuteMethod może być wykonana.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			// Returns true for any parameter, so the command is always enabled.
			return true;
		}

		/// <summary>
		/// Metoda wykonująca zadanie komendy.
		/// </summary>
		public void Execute(object parameter)
		{
			// The parameter is ignored; all input and output goes through the current project
			// selection.
			var selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay;
			double concSpacingFactor = 0;
			List<double> ConcentrationList = new List<double>();
			// This is the reciprocal of 100·Kon; for example, Kon = 1e5 gives 1/1e7 = 1e-7.
			double tempConc = 1.0 / (100.0 * selectedKineticAssay.Kon);

			// In automatic mode the spacing value sets both the count and the factor: 3 gives
			// three values ×3 apart, 4 gives four ×2.5 apart, and 5 gives five ×2 apart. Any other
			// spacing leaves the list empty, so the vials end up cleared.
			if (selectedKineticAssay.IsAuto)
			{
				if (selectedKineticAssay.ConcentrationSpacing == 3)
				{
					// When tempConc is at least Kd, the series brackets tempConc. For example, Kon
					// 1e5 and Kd 1e-8 give 3.33e-8, 1e-7, 3e-7.
					if (tempConc >= selectedKineticAssay.Kd)
					{
						concSpacingFactor = 3;
						ConcentrationList.Clear();
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, -1));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, 0));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, 1));
					}
					else
					{
						// Otherwise the series starts at Kd and climbs. For example, Kd 1e-6 gives
						// 1e-6, 3e-6, 9e-6.
						concSpacingFactor = 3;
						ConcentrationList.Clear();
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 0));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 1));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 2));
					}
				}
				else if (selectedKineticAssay.ConcentrationSpacing == 4)
				{
					if (tempConc >= selectedKineticAssay.Kd)
					{
						// Two values below tempConc and one above: tempConc 1e-7 gives 1.6e-8,
						// 4e-8, 1e-7, 2.5e-7.
						concSpacingFactor = 2.5;
						ConcentrationList.Clear();
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, -2));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, -1));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, 0));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, 1));
					}
					else
					{
						concSpacingFactor = 2.5;
						ConcentrationList.Clear();
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 0));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 1));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 2));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 3));
					}
				}
				else if (selectedKineticAssay.ConcentrationSpacing == 5)
				{
					if (tempConc >= selectedKineticAssay.Kd)
					{
						// Two values on each side of tempConc: 1e-7 gives 2.5e-8, 5e-8, 1e-7,
						// 2e-7, 4e-7.
						concSpacingFactor = 2;
						ConcentrationList.Clear();
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, -2));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, -1));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, 0));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, 1));
						ConcentrationList.Add(tempConc * Math.Pow(concSpacingFactor, 2));
					}
					else
					{
						concSpacingFactor = 2;
						ConcentrationList.Clear();
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 0));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 1));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 2));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 3));
						ConcentrationList.Add(selectedKineticAssay.Kd * Math.Pow(concSpacingFactor, 4));
					}
				}
			}
			else
			{
				//czyszczenie listy
				ConcentrationList.Clear();
				double concLow, concHigh, concFactor;
				// All three settings must parse, or the list stays empty. Chigh is read in invariant
				// format first, then in the current culture; the others use the current culture.
				// ConcNumber is the vial count, and Chigh is the highest value.
				if (double.TryParse(selectedKineticAssay.ConcNumber, out concLow)
					 && (double.TryParse(selectedKineticAssay.Chigh, NumberStyles.Float, CultureInfo.InvariantCulture, out concHigh)
						 || double.TryParse(selectedKineticAssay.Chigh, out concHigh))
					 && double.TryParse(selectedKineticAssay.ConcFactor, out concFactor))
				{
					// The exponent i − count makes the series ascend, with each value one factor
					// step below the next. For a whole count the last value equals Chigh: count 3,
					// Chigh 1e-6 and factor 2 give 2.5e-7, 5e-7, 1e-6. A fractional count runs
					// only its whole part of steps, and a count of zero or less adds nothing.
					for (int i = 1; i <= concLow; i++)
					{
						ConcentrationList.Add(concHigh * Math.Pow(concFactor, -concLow + i));
					}
				}
			}

			// The vials belong to SelectedAssay, not SelectedKineticAssay. Clearing them first
			// makes each run replace the earlier list.
			var vp = MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters;
			//czyszczenie kolekcji
			vp.Clear();

			for (int i = 0; i < ConcentrationList.Count; i++)
			{
				// The concentration is stored as invariant text with a two-decimal mantissa, so
				// 3.3333e-8 becomes "3.33E-08". Later steps parse this rounded text back, not the
				// original double.
				VialParametersItem newVpi = new VialParametersItem()
				{
					Concentration = ConcentrationList[i].ToString("0.00E+00", CultureInfo.InvariantCulture),
					SelectedType = VialType.Corespondent,
					Sample = "Protein",
					Aos = "0",
					Mass = "0",
					TimeAssociation = "0",
					TimeDissociation = "0",
					Time = "0"
				};
				vp.Add(newVpi);
			}
			// The totals start from "0" before accumulation and stay "0" when there is no plot
			// data.
			MainViewModel.VMProject.ProjectSelection.SelectedAssay.VolumeTotal = "0";
			MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation = "0";
			MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation = "0";
			MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotal = "0";
			MainViewModel.VMProject.ProjectSelection.SelectedAssay.AosTotal = "0";
			MainViewModel.VMProject.ProjectSelection.SelectedAssay.MassTotal = "0";
			// Plot entries are read by vial index, so this block relies on LigantsTimePlotList
			// holding at least as many entries as there are vials.
			if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList.Count > 0)
			{
				for (int i = 0; i < vp.Count; i++)
				{
					if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TimeString.Contains("min"))
					{
						// When TimeString mentions "min", the times are used as given and rounded
						// to whole numbers. The largest dissociation time is treated as the end of
						// the run, so the dissociation length is that end minus the association
						// end, and Time is the end itself.
						vp[i].TimeAssociation = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time).ToString("0", CultureInfo.InvariantCulture);
						vp[i].TimeDissociation = (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time) - MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time)).ToString("0", CultureInfo.InvariantCulture);
						vp[i].Time = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time).ToString("0", CultureInfo.InvariantCulture);
						// The volume is association time × SelectedPumpRate. Values formatted with
						// "0" carry no decimal separator, so parsing them without a culture reads
						// them the same in any culture.
						vp[i].Volume = (Convert.ToDouble(vp[i].TimeAssociation) * Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedPumpRate)).ToString("0", CultureInfo.InvariantCulture);
					}
					else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60 > 1) //min
					{
						// Here the longest association time exceeds 60, so times are divided by 60
						// and rounded to whole numbers, with midpoints going to even. For example,
						// association 150 gives 2.5 → 2 and dissociation 330 gives 5.5 → 6, so
						// dissociation is 4.
						vp[i].TimeAssociation = Math.Round(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60, 0).ToString("0", CultureInfo.InvariantCulture);
						vp[i].TimeDissociation = (Math.Round(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time) / 60, 0) - Math.Round(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60, 0)).ToString("0", CultureInfo.InvariantCulture);
						// Time is the sum of the two rounded parts, not the rounded end time.
						vp[i].Time = (Convert.ToDouble(vp[i].TimeAssociation) + Convert.ToDouble(vp[i].TimeDissociation)).ToString("0", CultureInfo.InvariantCulture);
						vp[i].Volume = (Convert.ToDouble(vp[i].TimeAssociation) * Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedPumpRate)).ToString("0", CultureInfo.InvariantCulture);
					}
					else
					{
						// With association up to 60, the value is divided by 60 to five decimals,
						// then trimmed to its first significant decimal. For example, 20 gives
						// "0.33333", ControlDecimalNumber returns 1, and the result is 0.3; 0.5
						// gives "0.00833", which becomes 0.008.
						vp[i].TimeAssociation = Math.Round(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60, 5).ToString("0.#####", CultureInfo.InvariantCulture);
						vp[i].TimeAssociation = Math.Round(Convert.ToDouble(vp[i].TimeAssociation, CultureInfo.InvariantCulture), ControlDecimalNumber(vp[i].TimeAssociation)).ToString("0.#####", CultureInfo.InvariantCulture);
						// The dissociation length is the difference of the two five-decimal
						// values, taken before the association value was trimmed, and is then
						// trimmed itself.
						vp[i].TimeDissociation = (Math.Round(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time) / 60, 5) - Math.Round(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60, 5)).ToString("0.#####", CultureInfo.InvariantCulture);
						vp[i].TimeDissociation = Math.Round(Convert.ToDouble(vp[i].TimeDissociation, CultureInfo.InvariantCulture), ControlDecimalNumber(vp[i].TimeDissociation)).ToString("0.#####", CultureInfo.InvariantCulture);
						// Time and Volume are built from the trimmed parts, and Volume is trimmed
						// again the same way.
						vp[i].Time = (Convert.ToDouble(vp[i].TimeAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vp[i].TimeDissociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
						vp[i].Volume = (Convert.ToDouble(vp[i].TimeAssociation, CultureInfo.InvariantCulture) * Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedPumpRate)).ToString("0.#####", CultureInfo.InvariantCulture);
						vp[i].Volume = Math.Round(Convert.ToDouble(vp[i].Volume, CultureInfo.InvariantCulture), ControlDecimalNumber(vp[i].Volume)).ToString("0.#####", CultureInfo.InvariantCulture);
					}
					// Aos is Volume / 1e6 × concentration in one-decimal scientific notation. For
					// example, volume 100 and "1.00E-07" give 1e-11, stored as "1.0E-11".
					vp[i].Aos = (Convert.ToDouble(vp[i].Volume, CultureInfo.InvariantCulture) / 1000000 * Convert.ToDouble(vp[i].Concentration, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
					// Mass multiplies that product by 1000, MolecularWeight and 1000 again. With
					// MolecularWeight 50000, 1e-11 becomes 5e-1, stored as "5.0E-01".
					vp[i].Mass = (Convert.ToDouble(vp[i].Volume, CultureInfo.InvariantCulture) / 1000000 * Convert.ToDouble(vp[i].Concentration, CultureInfo.InvariantCulture) * 1000 * Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000).ToString("0.0E+00", CultureInfo.InvariantCulture);
					// This condition matches the first two timing branches above, so each vial
					// adds to the totals in the same whole-number format it was given.
					if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TimeString.Contains("min") || (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TimeString.Contains("min") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60 > 1))
					{
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation) + Convert.ToDouble(vp[i].TimeAssociation)).ToString("0", CultureInfo.InvariantCulture);
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation) + Convert.ToDouble(vp[i].TimeDissociation)).ToString("0", CultureInfo.InvariantCulture);
					}
					else
					{
						// In the five-decimal case, each addition is followed by a trim through
						// ControlDecimalNumber, so the running total is re-rounded after every
						// vial.
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vp[i].TimeAssociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation = Math.Round(Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture), ControlDecimalNumber(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation)).ToString("0.#####", CultureInfo.InvariantCulture);
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vp[i].TimeDissociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation = Math.Round(Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture), ControlDecimalNumber(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation)).ToString("0.#####", CultureInfo.InvariantCulture);
					}
					// The totals are reformatted to two significant digits after each addition, so
					// rounding builds up across vials. For example, "1.0E-11" + "2.5E-11" gives
					// "3.5E-11".
					MainViewModel.VMProject.ProjectSelection.SelectedAssay.AosTotal = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AosTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(vp[i].Aos, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
					MainViewModel.VMProject.ProjectSelection.SelectedAssay.MassTotal = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MassTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(vp[i].Mass, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
				}
				if (vp.Count > 0)
				{
					// Any checks the whole plot list, not a single vial, so one entry with
					// association over 60 switches all totals to whole-number formatting.
					if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TimeString.Contains("min") || (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TimeString.Contains("min") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigantsTimePlotList.Any(y => y.LigantsTimeListAss.Max(x => x.Time) / 60 > 1)))
					{
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotal = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation) + Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation)).ToString("0", CultureInfo.InvariantCulture);
						// VolumeTotal is not a sum: it is the volume of the vial with the highest
						// concentration, taking the first one if several tie. The concentrations
						// compared are parsed from their rounded text.
						double maxConc = vp.Max(x => Convert.ToDouble(x.Concentration));
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.VolumeTotal = Convert.ToDouble(vp.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.Volume).First()).ToString("0", CultureInfo.InvariantCulture);
					}
					else
					{
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotal = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
						double maxConc = vp.Max(x => Convert.ToDouble(x.Concentration));
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.VolumeTotal = Convert.ToDouble(vp.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.Volume).First(), CultureInfo.InvariantCulture).ToString("0.#####", CultureInfo.InvariantCulture);
						MainViewModel.VMProject.ProjectSelection.SelectedAssay.VolumeTotal = Math.Round(Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.VolumeTotal, CultureInfo.InvariantCulture), ControlDecimalNumber(MainViewModel.VMProject.ProjectSelection.SelectedAssay.VolumeTotal)).ToString("0.#####", CultureInfo.InvariantCulture);
					}
					// The flag is set only above 5000, so exactly 5000 gives false. When there is
					// no plot data or no vials, this code is not reached and the flag keeps its
					// earlier value.
					if (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.VolumeTotal, CultureInfo.InvariantCulture) > 5000)
					{
						MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsVolumeOver5000 = true;
					}
					else
					{
						MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsVolumeOver5000 = false;
					}
				}//if dla czystki VialParameters
			}//if Count listy

		}

		/// <summary>
		/// Returns the number of characters after the first '.' up to and including the first
		/// non-zero digit. "0.00833" gives 3, "1.37" gives 1, "0.5" gives 1, and "12" gives 0
		/// because it has no point. Callers use this count as Math.Round digits, so each value
		/// keeps decimals down to its first significant one.
		/// </summary>
		int ControlDecimalNumber(string numberString)
		{
			int decimalNumber = 0;
			bool checkDecimal = false;
			for (int i = 0; i < numberString.Length; i++)
			{
				// The counter is raised before the non-zero check, which is why the first
				// significant digit itself is counted. The '.' check comes last, so the point
				// itself is not counted.
				if (checkDecimal == true)
					decimalNumber++;
				if (checkDecimal == true && numberString[i] != '0')
					break;
				if (numberString[i] == '.')
					checkDecimal = true;
			}
			return decimalNumber;
		}
		#endregion

		#region Zdarzenia
		/// <summary>
		/// Event informujący o zmianie stanu wykonania polecenia (wykonywalności).
		/// </summary>
		public event EventHandler CanExecuteChanged;
		#endregion
	}
}
