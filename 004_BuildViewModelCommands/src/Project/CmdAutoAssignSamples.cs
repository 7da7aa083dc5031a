namespace Build.ViewModel.Commands.Project
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;
    using Build.Common.Enums;
    using Build.Common.PropertyClasses;
    using Build.Common.PropertyClasses.Project;

    /// <summary>
    /// Places the vial table of the given assay on the active rack: each entry goes to the vial it
    /// names, or else to the first free vial, and the vial takes its sample, concentration, volume
    /// and type. When no vial is free the project is marked as having too many samples (48 rack)
    /// or not enough wells (96 rack), which the callers check after this command.
    /// </summary>
    public class CmdAutoAssignSamples : ICommand
    {
        // The shared vials (buffer, concentrates, regeneration) are never handed out here.
        private static readonly string[] ReservedVials48 = { "A1", "B1", "C1", "A5" };
        private static readonly string[] ReservedVials96 = { "a13", "b13", "c13", "a15" };

        public bool CanExecute(object parameter)
        {
            return parameter is Assay;
        }

        public void Execute(object parameter)
        {
            var assay = (Assay)parameter;
            var project = MainViewModel.VMProject.ProjectSelection;
            bool isAutosampler48 = project.IsAutosampler48;
            var vialsData = isAutosampler48 ? project.VialsData : project.VialsData96;
            var reservedVials = isAutosampler48 ? ReservedVials48 : ReservedVials96;

            foreach (VialParametersItem item in assay.VialParameters)
            {
                string vialName = isAutosampler48 ? item.VialName : item.VialName96;
                VialData vial;
                // A named vial is kept when it is free or already holds this sample; otherwise
                // the entry moves to the first free vial.
                if (string.IsNullOrEmpty(vialName) || !vialsData.TryGetValue(vialName, out vial) ||
                    (vial.ParametersList.IsUsed && vial.ParametersList.Sample != item.Sample))
                {
                    var free = vialsData.FirstOrDefault(x => !x.Value.ParametersList.IsUsed && !reservedVials.Contains(x.Key));
                    if (free.Value == null)
                    {
                        if (isAutosampler48)
                            project.IsTooManySamples = true;
                        else
                            project.IsEnough96Well = false;
                        return;
                    }
                    vialName = free.Key;
                    vial = free.Value;
                    if (isAutosampler48)
                        item.VialName = vialName;
                    else
                        item.VialName96 = vialName;
                }

                // A vial shared with other assays adds this entry's volume to what it holds.
                double volume = Convert.ToDouble(item.Volume, CultureInfo.InvariantCulture);
                if (vial.ParametersList.IsUsed && !vial.ParametersList.AssaysList.Contains(assay.Name))
                    volume += Convert.ToDouble(vial.ParametersList.Volume, CultureInfo.InvariantCulture);

                vial.ParametersList.Sample = item.Sample;
                vial.ParametersList.Concentration = item.Concentration;
                vial.ParametersList.Volume = volume.ToString(CultureInfo.InvariantCulture);
                vial.ParametersList.SelectedType = item.SelectedType;
                vial.ParametersList.AssaysList.Add(assay.Name);
                vial.ParametersList.IsUsed = true;
                vial.ParametersList.Opacity = 1;
                vial.BorderColor = Brushes.Black;
                vial.Color = new SolidColorBrush(new CmdDeleteVialItem().TypeToColor(item.SelectedType));
                vial.Tooltip = "Sample: " + vial.ParametersList.Sample + "\n" + "Concentration: " +
                               vial.ParametersList.Concentration + "\n" + "Volume: " + vial.ParametersList.Volume + "\n" +
                               "Type: " + vial.ParametersList.SelectedType;
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
