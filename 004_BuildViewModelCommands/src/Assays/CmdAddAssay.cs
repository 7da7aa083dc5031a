using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Regeneration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using System;
using System.Collections.Generic;

namespace Build.ViewModel.Commands.Assays
{
    /// <summary>
    /// Adds an assay or tool step chosen by its header text, or an assay of the trees as it is, and
    /// places it just above the last entry of the project's assay list, recording the addition for
    /// undo.
    /// </summary>
    public class CmdAddAssay : System.Windows.Input.ICommand
    {
        public void Execute(object parameter)
        {
            Assay treeAssay = parameter as Assay;
            string assayHeader = treeAssay != null ? "" : parameter as string;
            if (assayHeader == null)
            {
                return;
            }

            ProjectContainer project = MainViewModel.VMProject.ProjectSelection;

            // Headers are matched by substring in this order, so a header containing two keywords
            // takes the first branch; a header matching none adds nothing and records no undo
            // step.
            if (treeAssay != null)
            {
                // A custom assay keeps its settings, so the tree's assay is loaded itself.
                this.AddTreeAssay(project, treeAssay);
            }
            else if (assayHeader.Contains("Kinetics"))
            {
                this.AddKineticsAssay(project);
            }
            else if (assayHeader.Contains("Size"))
            {
                this.AddSizeAssay(project);
            }
            else if (assayHeader.Contains("Titration"))
            {
                this.AddTitrationAssay(project);
            }
            else if (assayHeader.Contains("Melting"))
            {
                this.AddMeltingAssay(project);
            }
            else if (assayHeader.Contains("Passivation"))
            {
                this.AddPassivationTool(project);
            }
            else if (assayHeader.Contains("Channel"))
            {
                // A channel adds two entries, the channel and then a passivation step, both placed
                // above the last entry.
                this.AddNewChannelTool(project);
                this.AddPassivationTool(project);
            }
            else if (assayHeader.Contains("StandBy"))
            {
                this.AddStandbyTool(project);
            }
            else if (assayHeader.Contains("Wash"))
            {
                this.AddWashTool(project);
            }
            else if (assayHeader.Contains("Regeneration"))
            {
                this.AddRegenerationTool(project);
            }
            else
            {
                return;
            }
            
            // Each helper moves the former last entry back to the bottom, so the newly added assay
            // sits at Count - 2.
            if (!assayHeader.Contains("Channel"))
            {
                // Clears the default flag that the helpers set on some assay types, so the flag
                // only marks a freshly built assay.
                project.AssayCollection[project.AssayCollection.Count - 2].IsDefaultAssay = false;
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAssayInCollection(MainViewModel.VMProject.ProjectSelection, "AddAssay", project.AssayCollection[project.AssayCollection.Count - 2], "Assay", null, project.AssayCollection.Count - 2);
            }
            else // channel
            {
                // The channel and its passivation step sit at Count - 3 and Count - 2 and are
                // recorded together as one undo step.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeTwoAssayInCollection(MainViewModel.VMProject.ProjectSelection, "AddAssay", new List<Assay>(){project.AssayCollection[project.AssayCollection.Count - 3], project.AssayCollection[project.AssayCollection.Count - 2]}, "Assay", null, project.AssayCollection.Count - 3);
            }

            // The total time beside the new-assay button is computed for the list as it now is.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        private void AddTreeAssay(ProjectContainer project, Assay assay)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(assay);
            // Moves the former last entry to the end, leaving the new assay directly above it.
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
        }

        private void AddRegenerationTool(ProjectContainer project)
        {
            // Taken before loading, this is the index of the entry that is currently last; with an
            // empty list it is -1.
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new RegenerationAssay { Name = "Reset", Type = FileType.RegenerationFile });
            // Moves the former last entry to the end, leaving the new assay directly above it.
            // Example: with 4 entries, index 3 goes to 4 and the new one stays at 3.
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1); // Pla vervolgens den nyoprettede assay i bunden
        }

        private void AddNewChannelTool(ProjectContainer project)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new ChannelAssay { Name = "Channel 1", Type = FileType.ChannelFile });

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
        }

        private void AddStandbyTool(ProjectContainer project)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new VentAssay { Name = "Standby", Type = FileType.VentFile });

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
        }

        private void AddMeltingAssay(ProjectContainer project)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new TemperatureAssay { Name = "Melting", Type = FileType.ThermalMeltingFile, TimeTotal = "0", AosTotal = "0", MassTotal = "0", IsDefaultAssay = true });

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
        }

        private void AddTitrationAssay(ProjectContainer project)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new TitrationAssay { Name = "Titration", Type = FileType.TitrationFile, TimeTotal = "0", AosTotal = "0", MassTotal = "0", IsDefaultAssay = true });

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
        }

        private void AddWashTool(ProjectContainer project)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new WashAssay { Name = "Wash", Type = FileType.WashFile});

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
        }

        private void AddSizeAssay(ProjectContainer project)
        {

            int oldSelectedIndex = project.AssayCollection.Count - 1;
            // Electrode3 starts as {3, 0}; the other five electrodes start at {0, 0}.
            SizeAssay assay = new SizeAssay{
                Name = "Sizing", Type = FileType.SizingFile, TimeTotal = "0", AosTotal = "0", MassTotal = "0", Electrode1 = new int[] { 0, 0},
                Electrode2 = new int[] { 0, 0}, Electrode3 = new int[] { 3, 0}, Electrode4 = new int[] {0,0}, Electrode5 = new int[] {0,0}, Electrode6 = new int[] {0,0},
                IsDefaultAssay = true};
            
            // Hvis Chip 1 = Molecular Dynamics, da kaldes assayen for Molecular Dynamics
            if (project.SelectedBuffer.Type=="X140" || project.SelectedBuffer.Type == "Custom" ||
                project.SelectedBuffer.Type == BufferType.ThiolBased.ToString() || project.SelectedChip.SelectedChipName == Build.Common.Enums.ChipName.Trans1 ||
                project.SelectedChip.SelectedChipName == Build.Common.Enums.ChipName.Trans2 ||
                project.SelectedChip.SelectedChipName == Build.Common.Enums.ChipName.Single1 ||
                project.SelectedChip.SelectedChipName == Build.Common.Enums.ChipName.UmpBfH1 ||
                project.SelectedChip.SelectedChipName == Build.Common.Enums.ChipName.UmpBfH2 ||
                project.SelectedChip.SelectedChipName == Build.Common.Enums.ChipName.UmpLsH0)
            {
                assay.Name = "Molecular Dynamics";
            }
            
            // ElectrodeNr is rebuilt in order Electrode1 to Electrode6, so an index in the list
            // matches the electrode number minus one.
            assay.ElectrodeNr.Clear();
            assay.ElectrodeNr.Add(assay.Electrode1);
            assay.ElectrodeNr.Add(assay.Electrode2);
            assay.ElectrodeNr.Add(assay.Electrode3);
            assay.ElectrodeNr.Add(assay.Electrode4);
            assay.ElectrodeNr.Add(assay.Electrode5);
            assay.ElectrodeNr.Add(assay.Electrode6);
            // Replaced with a fresh list holding the same six arrays, not copies of them.
            assay.ElectrodeNr = new List<int[]>(assay.ElectrodeNr); // This is due to a problem of observablecollection;

            // Create new Size Assay
            MainViewModel.VMProject.CmdLoadAssay.Execute(assay);

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
        }

        private void AddKineticsAssay(ProjectContainer project)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new KineticSizingAssay { Name = "Kinetics", Type = FileType.KineticSizingFile, TimeTotal = "0", AosTotal = "0", MassTotal = "0", IsDefaultAssay = true });

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);
            
        }

        private void AddPassivationTool(ProjectContainer project)
        {
            int oldSelectedIndex = project.AssayCollection.Count - 1;
            MainViewModel.VMProject.CmdLoadAssay.Execute(new PassivationAssay { Name = "Passivation", Type = FileType.PassivationFile});

            // Pla vervolgens den nyoprettede assay i bunden
            project.AssayCollection.Move(oldSelectedIndex, project.AssayCollection.Count - 1);

        }

        /// <summary>
        /// Any string or assay is accepted here; strings naming no known header still reach Execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return parameter is string || parameter is Assay;
        }

        /// <summary>
        /// Never raised, so the enabled state is not re-queried from this command.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
