/*
 * Decides whether serial dilution may be offered for the selected kinetic-sizing or titration
 * assay by computing an adjusted volume from the manual volume and the concentration factor, then
 * comparing it with the autosampler's limit. Execute reads the current selection from
 * MainViewModel.VMProject.ProjectSelection, parses the string fields ConcFactor,
 * ManualVolumeWithoutDeadVolume, ManualDeadVolume and ConcNumber, and writes the result into
 * IsSerialDilutionActivate. Whenever activation is refused, IsSerialDilution is cleared as well.
 * The two assay types share one calculation and differ only in what is subtracted as dead volume.
 * If any guard fails, both flags keep their previous values.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.Enums;


namespace Build.ViewModel.Commands.Project
{
    public class CmdIsSerialDilutionActive : ICommand
    {

        /// <summary>
        /// The command is always enabled, and the CanExecuteChanged event declared below is never
        /// raised here.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // SelectedAssay picks the branch, and the type-specific selection holds the fields
            // that are read and written; both must refer to the same assay by Name.
            Assay assay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            var kinetikAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            if (assay != null && assay.Type == FileType.KineticSizingFile)
            {
                double factor;
                // SelectedKineticSizingAssay must be non-null here because its Name is read
                // without a check. A ConcFactor that does not parse as a double leaves the flags
                // unchanged.
                if (assay.Name == kinetikAssay.Name && double.TryParse(kinetikAssay.ConcFactor, out factor))
                {
                    double concFactor = factor;
                    double volumeAdjusted = 0;
                    double volumeManual = 0;
                    int syringeOffset = 0;
                    // Serial dilution is only judged for assays with a biosensor vial. concFactor
                    // > 1 keeps (concFactor - 1) positive for the divisions below. An unparsable
                    // manual volume leaves the flags unchanged.
                    if (assay.VialParameters.Any(x => x.SelectedType == VialType.BIOSENSORVIAL) && concFactor > 1 &&
                        double.TryParse(kinetikAssay.ManualVolumeWithoutDeadVolume, out volumeManual))
                    {
                        // Volumes up to 1265 get 10 + 25 added with syringeOffset 10, and larger
                        // ones get 1500 + 25 with syringeOffset 1500. For example, 100 becomes 135
                        // and 1300 becomes 2825.
                        if (Convert.ToDouble(volumeManual) <= 270)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 10 + 25;
                            syringeOffset = 10;
                        }
                        else if (Convert.ToDouble(volumeManual) > 270 &&
                            Convert.ToDouble(volumeManual) <= 445)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 10 + 25;
                            syringeOffset = 10;
                        }
                        else if (Convert.ToDouble(volumeManual) > 445 &&
                            Convert.ToDouble(volumeManual) <= 1265)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 10 + 25;
                            syringeOffset = 10;
                        }
                        else if (Convert.ToDouble(volumeManual) > 1265)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 1500 + 25;
                            syringeOffset = 1500;
                        }
                        // This value only selects the margin band below. With concFactor 2 and
                        // volumeManual 135, it is ceil(135 / 1) * 2 = 270, which falls in the band
                        // up to 300.
                        double borderAdjustedVolume = Math.Ceiling(volumeManual / (concFactor - 1)) * concFactor;
                        // The offset and the 25 are taken off again, so 135 gives back 100.
                        // syringeOffset stays 0 only if no band above matched; ManualDeadVolume is
                        // then subtracted instead.
                        double borderManualVolume = volumeManual - (syringeOffset != 0 ? syringeOffset : Convert.ToDouble(kinetikAssay.ManualDeadVolume)) - 25;
                        // Each band adds its margin (30, 55, 275 or 1525), divides by concFactor -
                        // 1 and rounds up to a multiple of concFactor. Continuing the example:
                        // (100 + 30) / 1 = 130, times 2 gives 260. If no band matches,
                        // volumeAdjusted stays 0 and fails the check of at least 10 below.
                        if (borderAdjustedVolume <= 300)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 30) / (concFactor - 1)) * concFactor;
                        }
                        else if (borderAdjustedVolume > 300 && borderAdjustedVolume <= 500)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 55) / (concFactor - 1)) * concFactor;
                        }
                        else if (borderAdjustedVolume > 500 && borderAdjustedVolume <= 1525)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 275) / (concFactor - 1)) * concFactor;
                        }
                        else if (borderAdjustedVolume > 1525)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 1525) / (concFactor - 1)) * concFactor;
                        }

                        // The limit is 300 with the 48-position autosampler and 160 otherwise, and
                        // volumeAdjusted / concFactor must also be at least 10. With 260 and
                        // factor 2, the 48-position autosampler gets activation (130 >= 10);
                        // otherwise 260 > 160 refuses it.
                        if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48 == true)
                        {
                            if (volumeAdjusted <= 300 && volumeAdjusted / concFactor >= 10)
                            {
                                kinetikAssay.IsSerialDilutionActivate = true;
                            }
                            else
                            {
                                // Clearing IsSerialDilution together with the activation means
                                // serial dilution cannot stay chosen while it is unavailable.
                                kinetikAssay.IsSerialDilutionActivate = false;
                                kinetikAssay.IsSerialDilution = false;
                            }
                        }
                        else
                        {
                            if (volumeAdjusted <= 160 && volumeAdjusted / concFactor >= 10)
                            {
                                kinetikAssay.IsSerialDilutionActivate = true;
                            }
                            else
                            {
                                kinetikAssay.IsSerialDilutionActivate = false;
                                kinetikAssay.IsSerialDilution = false;
                            }
                        }

                        if (Convert.ToDouble(kinetikAssay.ConcNumber) > 5)
                        {
                            kinetikAssay.IsSerialDilutionActivate = false;
                            kinetikAssay.IsSerialDilution = false;
                            return;
                        }
                    }
                }
            }
            else if (assay != null && assay.Type == FileType.TitrationFile)
            {
                double factor;
                // Same guards as the kinetic branch; SelectedTitrationAssay must be non-null for
                // its Name to be read.
                if (assay.Name == titrationAssay.Name && double.TryParse(titrationAssay.ConcFactor, out factor))
                {
                    double concFactor = factor;
                    double volumeAdjusted = 0;
                    double volumeManual = 0;
                    if (assay.VialParameters.Any(x => x.SelectedType == VialType.BIOSENSORVIAL) && concFactor > 1 &&
                        double.TryParse(titrationAssay.ManualVolumeWithoutDeadVolume, out volumeManual))
                    {
                        if (Convert.ToDouble(volumeManual) <= 270)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 10 + 25;
                        }
                        else if (Convert.ToDouble(volumeManual) > 270 &&
                            Convert.ToDouble(volumeManual) <= 445)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 10 + 25;
                        }
                        else if (Convert.ToDouble(volumeManual) > 445 &&
                            Convert.ToDouble(volumeManual) <= 1265)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 10 + 25;
                        }
                        else if (Convert.ToDouble(volumeManual) > 1265)
                        {
                            volumeManual = Convert.ToDouble(volumeManual) + 1500 + 25;
                        }
                        double borderAdjustedVolume = Math.Ceiling(volumeManual / (concFactor - 1)) * concFactor;
                        // Titration always subtracts the parsed ManualDeadVolume rather than the
                        // offset added above. For example, a manual volume of 100 with dead volume
                        // 20 gives 135 - 20 - 25 = 90; with factor 2, the band up to 300 yields
                        // ceil(120 / 1) * 2 = 240.
                        double borderManualVolume = volumeManual - Convert.ToDouble(titrationAssay.ManualDeadVolume) - 25;
                        if (borderAdjustedVolume <= 300)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 30) / (concFactor - 1)) * concFactor;
                        }
                        else if (borderAdjustedVolume > 300 && borderAdjustedVolume <= 500)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 55) / (concFactor - 1)) * concFactor;
                        }
                        else if (borderAdjustedVolume > 500 && borderAdjustedVolume <= 1525)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 275) / (concFactor - 1)) * concFactor;
                        }
                        else if (borderAdjustedVolume > 1525)
                        {
                            volumeAdjusted = Math.Ceiling((borderManualVolume + 1525) / (concFactor - 1)) * concFactor;
                        }

                        if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48 == true)
                        {
                            if (volumeAdjusted <= 300 && volumeAdjusted / concFactor >= 10)
                            {
                                titrationAssay.IsSerialDilutionActivate = true;
                            }
                            else
                            {
                                titrationAssay.IsSerialDilutionActivate = false;
                                titrationAssay.IsSerialDilution = false;
                            }
                        }
                        else
                        {
                            if (volumeAdjusted <= 160 && volumeAdjusted / concFactor >= 10)
                            {
                                titrationAssay.IsSerialDilutionActivate = true;
                            }
                            else
                            {
                                titrationAssay.IsSerialDilutionActivate = false;
                                titrationAssay.IsSerialDilution = false;
                            }
                        }

                        // Same override as for kinetic sizing. It is the last statement, so no
                        // return is needed.
                        if (Convert.ToDouble(titrationAssay.ConcNumber) > 5)
                        {
                            titrationAssay.IsSerialDilutionActivate = false;
                            titrationAssay.IsSerialDilution = false;
                        }
                    }
                }
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
