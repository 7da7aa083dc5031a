/*
 * Pastes the last copied assay into the project's assay list as a WPF command, placing it directly
 * below the selected assay. Execute works on the shared ProjectSelection state. The selected assay
 * gives the insert position and CopiedAssay gives the type. A per-type copy field gives the
 * instance to paste, which is replaced by a renamed clone when its name is already listed. Every
 * branch except regeneration adds the result to its type's own collection and selection; all
 * branches then insert it into AssayCollection and make it SelectedAssay. After the switch, a
 * confirmed insert is recorded for undo and may restore a regeneration vial. The total time is
 * then recomputed, even when the copied type matched no branch.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Regeneration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;

namespace Build.ViewModel.Commands.Assays
{
    public class CmdPasteAssay : ICommand
    {
        /// <summary>
        /// Paste is always offered; Execute returns without any change when nothing is selected or
        /// nothing has been copied.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        //Copy and Paste
        public void Execute(object parameter)
        {
            // if we have selected an assay in an assay collection
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay != null)
            {
                // current selected position
                var pos = MainViewModel.VMProject.ProjectSelection.AssayCollection.IndexOf(MainViewModel.VMProject.ProjectSelection.SelectedAssay);

                // we have copied an assay already
                var pasteassay = MainViewModel.VMProject.ProjectSelection.CopiedAssay;
                // Returning here also skips the total-time update at the end, so an empty
                // clipboard leaves the project completely untouched.
                if (pasteassay == null)
                {
                    return;
                }

                // When the selected assay is the copied instance itself, the paste goes to the end
                // of the assays, above the new-assay entry that stays last. With 5 items, pos
                // becomes 3 and the insert lands at index 4.
                if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == pasteassay)
                {
                    // last assay in collection, the new-assay entry below it (assigned from index)
                    pos = MainViewModel.VMProject.ProjectSelection.AssayCollection.Count - 2;
                }

                // Only the nine types below are handled. For any other type nothing is inserted
                // and SelectedAssay stays the original item at pos, which makes the undo check
                // after the switch fail.
                switch (pasteassay.Type)
                {
                    case FileType.KineticSizingFile:
                    {
                        // The typed copy field, not pasteassay, is what gets inserted when its
                        // name is free, and it goes in as that very instance. A second paste of
                        // the same copy then finds its name in the list and takes the clone path
                        // instead.
                        var copiedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.CopiedKineticSizingAssay;
                        // Name clash test over the whole list. With "A" already listed, pasteassay
                        // is cloned and renamed to whatever GenerateNameNumberIfAlreadyExists("A")
                        // returns, so a fresh instance is inserted rather than the listed one
                        // again.
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedKineticSizingAssay.Name)) // find class from collection
                        {
                            // The clone is taken from pasteassay, not from the typed copy field
                            // whose name was tested. The kinetic sizing and titration branches
                            // pass false to Clone; the later branches call it without an argument.
                            copiedKineticSizingAssay = (KineticSizingAssay) ((KineticSizingAssay) pasteassay).Clone(false);
                            // The new name is derived from pasteassay's name, so the numbering
                            // follows the assay that was copied.
                            copiedKineticSizingAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        // The vent, wash, channel and regeneration branches leave SelectedMainTab
                        // as it was on the pasted instance.
                        copiedKineticSizingAssay.SelectedMainTab = "Properties";
                        // The type-specific collection and selection are updated before the shared
                        // list, in the same order in every branch that has one.
                        MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.Add(copiedKineticSizingAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay = copiedKineticSizingAssay;
                        // pos + 1 puts the paste directly under the selection. With the selection
                        // at index 2, the new item lands at 3 and the selected one stays at 2. In
                        // the self-paste case pos is Count - 2, which keeps the new-assay entry
                        // last.
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedKineticSizingAssay);
                        // Selecting the pasted item is what the undo check after the switch relies
                        // on to confirm the insert.
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedKineticSizingAssay;
                        break;
                    }

                    // Same steps as the kinetic sizing branch, including Clone(false) and setting
                    // the Properties tab.
                    case FileType.TitrationFile:
                    {
                        var copiedTitrationAssay = MainViewModel.VMProject.ProjectSelection.CopiedTitrationAssay;
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedTitrationAssay.Name)) // find class from collection
                        {
                            copiedTitrationAssay = (TitrationAssay) ((TitrationAssay) pasteassay).Clone(false);
                            copiedTitrationAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        copiedTitrationAssay.SelectedMainTab = "Properties";
                        MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.Add(copiedTitrationAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay = copiedTitrationAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedTitrationAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedTitrationAssay;
                        break;
                    }
                    case FileType.ThermalMeltingFile:
                    {
                        var copiedTemperatureAssay = MainViewModel.VMProject.ProjectSelection.CopiedTemperatureAssay;
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedTemperatureAssay.Name)) // find class from collection
                        {
                            copiedTemperatureAssay = (TemperatureAssay) ((TemperatureAssay) pasteassay).Clone();
                            copiedTemperatureAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        copiedTemperatureAssay.SelectedMainTab = "Properties";
                        MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.Add(copiedTemperatureAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay = copiedTemperatureAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedTemperatureAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedTemperatureAssay;
                        break;
                    }
                    case FileType.SizingFile:
                    {
                        var copiedSizeAssay = MainViewModel.VMProject.ProjectSelection.CopiedSizeAssay;
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedSizeAssay.Name)) // find class from collection
                        {
                            copiedSizeAssay = (SizeAssay) ((SizeAssay) pasteassay).Clone();
                            copiedSizeAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        copiedSizeAssay.SelectedMainTab = "Properties";
                        MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.Add(copiedSizeAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay = copiedSizeAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedSizeAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedSizeAssay;
                        break;
                    }
                    case FileType.PassivationFile:
                    {
                        var copiedPassivationAssay = MainViewModel.VMProject.ProjectSelection.CopiedPassivationAssay;
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedPassivationAssay.Name)) // find class from collection
                        {
                            copiedPassivationAssay = (PassivationAssay) ((PassivationAssay) pasteassay).Clone();
                            copiedPassivationAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        copiedPassivationAssay.SelectedMainTab = "Properties";
                        MainViewModel.VMProject.ProjectSelection.PassivationAssayCollection.Add(copiedPassivationAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedPassivationAssay = copiedPassivationAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedPassivationAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedPassivationAssay;
                        break;
                    }
                    // Unlike the branches above, vent and wash pastes do not set SelectedMainTab.
                    case FileType.VentFile:
                    {
                        var copiedVentAssay = MainViewModel.VMProject.ProjectSelection.CopiedVentAssay;
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedVentAssay.Name)) // find class from collection
                        {
                            copiedVentAssay = (VentAssay) ((VentAssay) pasteassay).Clone();
                            copiedVentAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        MainViewModel.VMProject.ProjectSelection.VentAssayCollection.Add(copiedVentAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedVentAssay = copiedVentAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedVentAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedVentAssay;
                        break;
                    }
                    case FileType.WashFile:
                    {
                        var copiedWashAssay = MainViewModel.VMProject.ProjectSelection.CopiedWashAssay;
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedWashAssay.Name)) // find class from collection
                        {
                            copiedWashAssay = (WashAssay) ((WashAssay) pasteassay).Clone();
                            copiedWashAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        MainViewModel.VMProject.ProjectSelection.WashAssayCollection.Add(copiedWashAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedWashAssay = copiedWashAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedWashAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedWashAssay;
                        break;
                    }
                    case FileType.ChannelFile:
                    {
                        var copiedChannelAssay = MainViewModel.VMProject.ProjectSelection.CopiedChannelAssay;
                        if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(x => x.Name == copiedChannelAssay.Name)) // find class from collection
                        {
                            copiedChannelAssay = (ChannelAssay) ((ChannelAssay) pasteassay).Clone();
                            copiedChannelAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        }

                        // Every pasted channel is marked deleteable, whatever the flag was on the
                        // source channel.
                        copiedChannelAssay.IsDeleteable = true;
                        // The undo steps find a channel by its Key, so the pasted one gets its own,
                        // as a loaded one does.
                        copiedChannelAssay.Key = HelperForAssayName.GenerateChannelKey();
                        MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.Add(copiedChannelAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedChannelAssay = copiedChannelAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedChannelAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedChannelAssay;
                        break;
                    }
                    case FileType.RegenerationFile:
                    {
                        // A regeneration assay has no typed copy, so the copied assay is cloned
                        // here.
                        var copiedRegenerationAssay = (RegenerationAssay) ((RegenerationAssay) pasteassay).Clone();
                        // Renamed even when no clash exists, unlike the other branches, which
                        // rename only clones. This branch adds to no type-specific collection; it
                        // sets only SelectedRegenerationAssay besides the shared list.
                        copiedRegenerationAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(pasteassay.Name);
                        MainViewModel.VMProject.ProjectSelection.SelectedRegenerationAssay = copiedRegenerationAssay;
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(pos + 1, copiedRegenerationAssay);
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay = copiedRegenerationAssay;
                        break;
                    }
                }

                // The pasted assay is recorded for undo as the new-assay menu records an added one.
                // One that regenerates takes back Common's Regeneration vial and the shared slot, as
                // a loaded one does, when a cut or delete took them with the last such assay.
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.IndexOf(MainViewModel.VMProject.ProjectSelection.SelectedAssay) == pos + 1)
                {
                    // Reached only when the switch inserted at pos + 1 and selected the pasted
                    // item. For an unhandled type, SelectedAssay is still the original at pos, so
                    // neither the vial nor the undo step is touched.
                    if (HelperForDeleteAssay.UsesRegeneration(MainViewModel.VMProject.ProjectSelection.SelectedAssay))
                    {
                        CmdLoadAssay.AddRegenerationVial(MainViewModel.VMProject.ProjectSelection.SelectedAssay);
                    }
                    // The undo record carries the pasted assay and its index pos + 1, with null in
                    // the slot for a previous value.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAssayInCollection(MainViewModel.VMProject.ProjectSelection, "AddAssay", MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Assay", null, pos + 1);
                }
                // The total time beside the new-assay button is computed for the list as it now is.
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF re-query CanExecute at its usual
        /// points, although the result here is always true.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
