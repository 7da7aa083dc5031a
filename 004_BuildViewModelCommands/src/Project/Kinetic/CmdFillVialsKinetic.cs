/*
 * Recalculates AoS masses and legends for a kinetic assay. It takes the assay passed in, finds the
 * kinetic assay with the same name in the project selection, and works on that object. In capture
 * mode it first derives a sample count from the secondary assay's concentrations. The primary
 * assay is then calculated, and for capture kits with a secondary assay, the secondary is
 * calculated too.
 */
using System;
using System.Linq;
using System.Windows;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;

namespace Build.ViewModel.Commands.Project.Kinetic
{
    public class CmdFillVialsKinetic : System.Windows.Input.ICommand
    {
#pragma warning disable 67
        public event EventHandler CanExecuteChanged;
#pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            if (!(parameter is Assay assay))
            {
                return false;
            }

            if (assay.Type != Build.Common.Enums.FileType.KineticFile)
            {
                return false;
            }
           
            return true;
        }

        public void Execute(object parameter)
        {
            // Execute repeats the CanExecute checks because callers may invoke it directly.
            if (!(parameter is Assay assay))
            {
                return;
            }

            if (assay.Type != Build.Common.Enums.FileType.KineticFile)
            {
                return;
            }
            // Matches by name and takes the first hit; if none is found, nothing changes.
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.
                FirstOrDefault(x => x.Name == assay.Name);

            if (kineticAssay == null)
            {
                return;
            }

            var isCapture = false;
            var analyteConcentrationsCount = 0;
            // The capture path needs a secondary assay, IsRegenerate set, and a kit name
            // containing "capture" in any case.
            if (kineticAssay.SecondaryKineticAssay != null && kineticAssay.IsRegenerate &&
                kineticAssay.SelectedKit.ToLower().Contains("capture"))
            {
                isCapture = true;
                // The count is the secondary's concentration count plus one when extra buffer is
                // added, so 5 concentrations with buffer gives 6.
                analyteConcentrationsCount = Convert.ToInt32(kineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount.ToString()) +
                    (kineticAssay.SecondaryKineticAssay.AddExtraBufferAssociation ? 1 : 0);
                kineticAssay.SamplesCount = analyteConcentrationsCount;
            }

            //Calculate the AoS Mass of the Kinetic Assay
            kineticAssay.CalculateAosMass(kineticAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, isCapture, analyteConcentrationsCount, true);
            kineticAssay.UpdateLegend(kineticAssay, true);

            // Unlike the capture check above, this one ignores IsRegenerate. Without regeneration,
            // the secondary is calculated with isCapture false and a count of 0.
            if (kineticAssay.SelectedKit.ToLower().Contains("capture") && kineticAssay.SecondaryKineticAssay != null)
            {
                kineticAssay.CalculateAosMass(kineticAssay.SecondaryKineticAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, isCapture, analyteConcentrationsCount, false);
                kineticAssay.UpdateLegend(kineticAssay.SecondaryKineticAssay, false);
            }
        }
    }
}
