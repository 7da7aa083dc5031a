using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Wash;
using Build.ViewModel.Commands.Assays;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties
{
    /// <summary>
    /// Interaction logic for Channel.xaml
    /// </summary>
    public partial class Channel
    {
        /// <summary>
        /// Maps a control name to the value it held before editing. GetOldValue fills it, and so
        /// does the buffer handler for the two custom buffer boxes; the lost-focus handler adds
        /// "Custom" when a box has no entry yet. NewCustomThiolBufferTextBox_OnLostFocus reads it
        /// as the undo entry's old value. Keys are overwritten and never removed, so each control
        /// name has at most one entry.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        private string _controlName;

        public Channel()
        {
            // The page edits the selected assay: the typed selection that its handlers use
            // follows it, since loading or pasting an assay is all that sets it otherwise.
            var channelAssay = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay as ChannelAssay;
            // If the selected assay is not a ChannelAssay, SelectedChannelAssay keeps whatever
            // value it already had.
            if (channelAssay != null)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChannelAssay = channelAssay;
            }
            // InitializeComponent runs after SelectedChannelAssay has been set, so the XAML is
            // built against the current typed selection.
            InitializeComponent();
            // The dictionary exists before any handler can fire, because handlers only run after
            // construction completes.
            _oldValues = new Dictionary<string, string>();
        }

        /// <summary>
        /// Moves the selected assay to channel 1. It clears the other three flags so that exactly
        /// one IsChannelN is true, renames a channel file to "Channel 1", recomputes the total time
        /// and pushes an undo entry holding the old and new ChannelNr as strings. The other three
        /// channel handlers repeat these steps with their own number.
        /// </summary>
        private void Ch1_OnClick(object sender, RoutedEventArgs e)
        {
            // The neighbour check below runs only when the project has more than one channel file;
            // with a single channel file the assignment always proceeds.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.Count(x => x.Type == FileType.ChannelFile) > 1)
            {
                // IndexOf returns -1 when SelectedChannelAssay is not in ChannelAssayCollection,
                // so index - 1 is -2 and the guard below skips the check. Example: with index 2,
                // the code inspects the item at index 1.
                var index = ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.IndexOf(ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChannelAssay);
                // Only the channel assay directly before the selected one is compared. If it
                // already has IsChannel1, the click is ignored: nothing changes and no undo entry
                // is made.
                if (index - 1 >= 0 && ((Assay)ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection[index - 1]).IsChannel1)
                {
                    return;
                }
            }

            // The old number is read before any write, because the undo entry needs the value from
            // before this click.
            var tmpChannelNrOld = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 1;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel1 = true;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel2 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel3 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel4 = false;
            // A channel file's name follows its channel number, while other assay types keep their
            // own name.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.ChannelFile)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name = "Channel 1";
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 1;
            }
            // The total time is recomputed before the undo entry is inserted, and both see the
            // assay already updated.
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Arguments are the selection, the changed assay, the property name, the new value as
            // a string, the "channelnr" kind and the old value. Example: moving an assay from
            // channel 2 to channel 1 records "1" as new and "2" as old.
            ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    ViewModel.MainViewModel.VMProject.ProjectSelection, ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "ChannelNr", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr.ToString(), "channelnr", tmpChannelNrOld.ToString());
        }

        /// <summary>
        /// Same steps as Ch1_OnClick, for channel 2.
        /// </summary>
        private void Ch2_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.Count(x => x.Type == FileType.ChannelFile) > 1)
            {
                var index = ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.IndexOf(ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChannelAssay);
                // Example: the selected assay sits at index 3 and the assay at index 2 already has
                // IsChannel2, so the handler returns before touching anything.
                if (index - 1 >= 0 && ((Assay)ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection[index - 1]).IsChannel2)
                {
                    return;
                }
            }

            // Captured first so the undo entry can restore the number held before this click.
            var tmpChannelNrOld = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 2;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel1 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel2 = true;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel3 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel4 = false;
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.ChannelFile)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name = "Channel 2";
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 2;
            }
            // Recomputes the run time now that the channel assignment has changed.
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                ViewModel.MainViewModel.VMProject.ProjectSelection, ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                "ChannelNr", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr.ToString(), "channelnr", tmpChannelNrOld.ToString());
        }


        /// <summary>
        /// Same steps as Ch1_OnClick, for channel 3.
        /// </summary>
        private void Ch3_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.Count(x => x.Type == FileType.ChannelFile) > 1)
            {
                var index = ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.IndexOf(ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChannelAssay);
                // Only the immediately preceding channel assay is checked for channel 3; assays
                // further back are not compared.
                if (index - 1 >= 0 && ((Assay)ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection[index - 1]).IsChannel3)
                {
                    return;
                }
            }

            // Captured before the write so that undo can return to it.
            var tmpChannelNrOld = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 3;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel1 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel2 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel3 = true;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel4 = false;
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.ChannelFile)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name = "Channel 3";
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 3;
            }
            // Recomputes the total time before the change is recorded.
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                ViewModel.MainViewModel.VMProject.ProjectSelection, ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                "ChannelNr", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr.ToString(), "channelnr", tmpChannelNrOld.ToString());

        }


        /// <summary>
        /// Same steps as Ch1_OnClick, for channel 4.
        /// </summary>
        private void Ch4_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.Count(x => x.Type == FileType.ChannelFile) > 1)
            {
                var index = ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.IndexOf(ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChannelAssay);
                // Returns early when the preceding channel assay already uses channel 4, leaving
                // the selected assay and the undo history unchanged.
                if (index - 1 >= 0 && ((Assay)ViewModel.MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection[index - 1]).IsChannel4)
                {
                    return;
                }
            }

            // Captured before the write so that undo can return to it.
            var tmpChannelNrOld = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 4;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel1 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel2 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel3 = false;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsChannel4 = true;
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.ChannelFile)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name = "Channel 4";
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr = 4;
            }
            // Recomputes the total time before the change is recorded.
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                ViewModel.MainViewModel.VMProject.ProjectSelection, ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                "ChannelNr", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChannelNr.ToString(), "channelnr", tmpChannelNrOld.ToString());
        }


        /// <summary>
        /// Shows a modal information dialog about connecting the buffer to the Aux port. It changes
        /// no project state.
        /// </summary>
        private void ShowInfoTextAux(object sender, RoutedEventArgs e)
        {
            var strMessage = "Please connect an X40 buffer (e.g. P40, T40 or H40) to 'Aux' on the left side of the instrument.";
            var strTitle = "Info";
            var strOk = "OK";
            ModernDialog.ShowMessage(strMessage, strTitle, strOk);
        }

        /// <summary>
        /// Applies a newly chosen running buffer to the whole project. The steps run in this order:
        /// reject thiol with sizing, set sizing availability and tooltips, rename size assays, set
        /// sizing and measurement modes by buffer type, reset tabs, rebuild concentrations, refresh
        /// the tree, record undo, retarget wash assays, then recompute exposure parameters if the
        /// type changed, and finally the total time. Later steps read values set by earlier ones,
        /// so reordering changes the outcome.
        /// </summary>
        private void BufferComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // Closing the drop-down while the page is hidden does nothing, so a hidden page
            // creates no undo entry and changes no assays.
            if (!IsVisible)
            {
                return;
            }

            // A thiol-based buffer cannot coexist with sizing assays. The selection is reverted
            // to SelectedBufferOld and a warning is shown, then the method goes on to apply the
            // rules for the restored buffer.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.ThiolBased.ToString()
                && ViewModel.MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.Any())
            {
                // After this revert SelectedBuffer and SelectedBufferOld are the same object. The
                // type comparison near the end then finds no change and skips the
                // exposure-parameter update, but the remaining steps still run for the restored
                // buffer.
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBufferOld;
                var strMessage = "Sizing assay elements are not compatible with a buffer containing thiol based reactants. Please remove all Sizing assay elements from your assay if you want to use this buffer option.";
                var strTitle = "Warning";
                var strOk = "OK";
                ModernDialog.ShowMessage(strMessage, strTitle, strOk);
                
            }

            // IsPerformAsSizingActive is true only when the chip supports sizing and the buffer's
            // Name, not its Type, is exactly "X40". Example: a sizing chip with an X140 buffer
            // gives false.
            foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
            {
                assay.IsPerformAsSizingActive = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing && (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name == "X40" ? true : false);
            }

            // Temperature assays follow the same rule. Kinetic assays get this flag only in
            // ChipComboBox_OnDropDownClosed.
            foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
            {
                assay.IsPerformAsSizingActive = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing && (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name == "X40" ? true : false);
            }


            // Both tooltip strings come from calling the converters directly with one three-item
            // array (buffer type, chip name, selection), passing null for the target type,
            // parameter and culture. The `as string` cast yields null if a converter returns
            // anything but a string.
            var converterTooltip1 = new ConvertSizeToTooltip();
            var converterTooltip2 = new ConvertSizeToTooltip2();
            object[] objects =
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type,
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName, ViewModel.MainViewModel.VMProject.ProjectSelection
            };
            ViewModel.MainViewModel.VMProject.ProjectSelection.SizingToolTip1 = converterTooltip1.Convert(objects, null, null, null) as string;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SizingToolTip2 = converterTooltip2.Convert(objects, null, null, null) as string;

            // A custom, thiol-based or X140 buffer or a non-sizing chip turn sizing off for size
            // assays.
            // Assays named with "Sizing" are renamed to "Molecular Dynamics" and given a number
            // suffix if that name is taken.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.Custom.ToString()
                || ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.ThiolBased.ToString()
                || ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.X140.ToString()
                || !ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing)
            {
                // The name test uses Contains, which is case-sensitive, so only "Sizing" with a
                // capital S matches. The whole name is replaced rather than just the word, so "My
                // Sizing 2" becomes "Molecular Dynamics", plus a number suffix if
                // GenerateNameNumberIfAlreadyExists finds that name taken.
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.SizeAssayCollection)
                {
                    assay.IsSizing = false;
                    if (assay.Name.Contains("Sizing"))
                    {
                        assay.Name = "Molecular Dynamics";
                        assay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(assay.Name);
                    }
                }
            }
            else
            {
                // Every other case, meaning a sizing chip with a buffer not listed above, turns
                // sizing on and swaps "Molecular Dynamics" names back to "Sizing", again with a
                // suffix if needed.
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.SizeAssayCollection)
                {
                    assay.IsSizing = true;
                    if (assay.Name.Contains("Molecular Dynamics"))
                    {
                        assay.Name = "Sizing";
                        assay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(assay.Name);
                    }
                }
            }

            // Buffers A and B turn sizing off for kinetic sizing, titration and temperature assays
            // and lock the temperature assays' values. SelectedThiol is left as it was in this
            // branch.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.BufferA.ToString()
                || ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.BufferB.ToString())
            {
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                {
                    assay.IsSizing = false;
                }
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                {
                    assay.IsSizing = false;
                }
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                {
                    assay.IsSizing = false;
                    assay.IsEnabledValues = false;
                }
            }
            else
            {
                // A thiol-based buffer sets SelectedThiol to "Yes" and forces every kinetic,
                // kinetic sizing, titration and temperature assay into StaticMode, with sizing
                // and, where the type has it, dynamic mode turned off.
                if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.ThiolBased.ToString())
                {
                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedThiol = "Yes";

                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticAssayCollection)
                    {
                        assay.SelectedMeasurement = MeasurementMode.StaticMode;
                    }
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                    {
                        assay.SelectedMeasurement = MeasurementMode.StaticMode;
                        assay.IsSizing = false;
                        assay.IsDynamicMode = false;
                    }
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                    {
                        assay.SelectedMeasurement = MeasurementMode.StaticMode;
                        assay.IsSizing = false;
                    }
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                    {
                        assay.SelectedMeasurement = MeasurementMode.StaticMode;
                        assay.IsSizing = false;
                        assay.IsEnabledValues = false;
                        assay.IsDynamicMode = false;
                    }
                }
                else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type != BufferType.ThiolBased.ToString())
                {
                    // Any buffer that is neither A, B nor thiol-based sets SelectedThiol to "No"
                    // and re-enables the temperature assays' values.
                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedThiol = "No";
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                    {
                        assay.IsEnabledValues = true;
                    }
                }
            }

            // Every assay's main tab is reset to "Properties" after the buffer changes.
            foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection)
            {
                assay.SelectedMainTab = "Properties";
            }

            // The concentration collections are rebuilt for the running-buffer parameter, so that
            // they reflect the buffer now selected.
            HelperForConcentrationCollections.UpdateConcentrationCollections(ViewModel.MainViewModel.VMProject.ProjectSelection, Build.Common.PropertyClasses.Project.ScriptClasses.Parameters.GlobalParameters.RunningBuffer);
            // The tree's view is refreshed so that bindings to TreeSource redraw its assays. The
            // collection itself is kept, because the tree commands hold the same instance.
            System.Windows.Data.CollectionViewSource.GetDefaultView(ViewModel.MainViewModel.VMProject.TreeSource).Refresh();

            // When IsRedoUndoActive is false, this pass records nothing and sets the flag back to
            // true. One suppressed pass is consumed, and the next change is recorded again.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive)
            {
                // For a custom buffer, the current name is stored under the matching text box's
                // name. A later rename in that box then records this name as the old value.
                if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == "Custom")
                {
                    if (!_oldValues.ContainsKey("NewCustomBufferTextBox"))
                    {
                        _oldValues.Add("NewCustomBufferTextBox", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name);
                    }
                    else
                    {
                        _oldValues["NewCustomBufferTextBox"] = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name;
                    }
                }
                else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.ThiolBased.ToString())
                {
                    if (!_oldValues.ContainsKey("NewCustomThiolBufferTextBox"))
                    {
                        _oldValues.Add("NewCustomThiolBufferTextBox", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name);
                    }
                    else
                    {
                        _oldValues["NewCustomThiolBufferTextBox"] = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name;
                    }
                }
                // The old type is read from SelectedBufferOld, which still holds the previous
                // buffer here because it is advanced only further down. The values are Type
                // strings with the "bufferclass" kind.
                ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(ViewModel.MainViewModel.VMProject.ProjectSelection,
                    null, "SelectedBuffer", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type, "bufferclass", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBufferOld.Type);
            }
            else
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = true;
            }

            // Wash assays whose solution still names the old buffer with the " (Buffer)" suffix
            // get a one-item solution list and a solution name built from the new buffer's Name,
            // for example "X140 (Buffer)", and are marked as using the running buffer. This must
            // run before SelectedBufferOld is overwritten below.
            foreach (var washAssay in ViewModel.MainViewModel.VMProject.ProjectSelection.WashAssayCollection)
            {
                if (washAssay.SolutionName == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBufferOld + " (Buffer)")
                {
                    washAssay.SolutionCollection = new System.Collections.ObjectModel.ObservableCollection<string>
                        {
                            ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name + " (Buffer)"
                        };
                    washAssay.SolutionName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name + " (Buffer)";
                    washAssay.WithRunningBuffer = true;
                }
            }

            // Exposure parameters are recomputed, and SelectedBufferOld advanced, only when the
            // buffer Type changes. Switching between two buffers of the same type leaves
            // SelectedBufferOld on the earlier object.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type !=
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBufferOld.Type)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBufferOld = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer;
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticAssayCollection)
                {
                    assay.SetExPoParametersForKinetics();
                }

                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                {
                    assay.SetExPoParametersForKineticSizing();
                }

                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                {
                    assay.SetExPoParametersForTitration();
                }

                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                {
                    assay.SetExPoParametersForMelting();
                }
            }

            // Run last so that the total time reflects the exposure parameters set just above.
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Shows a modal dialog explaining when to pick each buffer option. It changes no state.
        /// </summary>
        private void ShowInfoTextBuffer(object sender, RoutedEventArgs e)
        {
            var strMessage = "Select X40 if your running buffer is P40, T40, H40 or similar\n(40 mM of monovalent salt).\n\nSelect X140 if your running buffer is P140, T140, H140 or\nsimilar (140 mM of monovalent salt).";
            var strTitle = "Info";
            var strOk = "OK";
            ModernDialog.ShowMessage(strMessage, strTitle, strOk);
        }

        /// <summary>
        /// Shows a modal dialog about thiol-based reducing agents. It changes no state; the
        /// StaticMode switch itself happens in BufferComboBox_OnDropDownClosed.
        /// </summary>
        private void ShowInfoTextThiol(object sender, RoutedEventArgs e)
        {
            var strMessage =
                "If your running buffer contains thiol-based reducing agents (such as BME\n(2-mercaptoethanol, beta-mercaptoethanol), DTT (Dithiothreitol, Cleland's\nreagent), DTE (Dithioerythritol, Cleland's reagent)or similar) the integrity\nof your biochip can be harmed. To increase lifetime, all assay elements\nwill be performed in FPS mode, without switching, whenever running buffer,\ncontaining thiol-based reducing agent is present. We recommend to exchange\nthiol-based reducing agents with TCEP (tris(2-carboxyethyl)phosphine)\nin a concentration of 4-5 fold lower (due to higher potency) than your\nthiol-based reducing agent, up to a maximum concentration of 1 mM TCEP.";
            var strTitle = "Info";
            var strOk = "OK";
            ModernDialog.ShowMessage(strMessage, strTitle, strOk);
        }

        /// <summary>
        /// Applies a newly chosen chip to the whole project. It first rejects chips the project
        /// does not allow, then sets sizing availability, tooltips, names and sizing flags. Next it
        /// adapts kits, ligands and samples, rebuilds concentrations, records undo, recomputes
        /// exposure parameters if the chip object changed, and finally marks the project open.
        /// Unlike the buffer handler, it runs even when the page is hidden.
        /// </summary>
        private void ChipComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // When the project is not DRX2, the two DRX2 768 chips are refused. SelectedChip is
            // reset to the ChipCollection entry named like SelectedChipOld, and the handler
            // returns with no undo entry and no other change. First throws
            // InvalidOperationException if no entry has that name.
            if (!ViewModel.MainViewModel.VMProject.ProjectSelection.IsDRX2)
            {
                if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DRX2_768 ||
                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DRX2SSF768)
                {
                    if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DRX2_768)
                    {
                        ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip =
                            ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.First(x => x.SelectedChipName == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChipOld.SelectedChipName);
                    }
                    if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DRX2SSF768)
                    {
                        ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip =
                            ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.First(x => x.SelectedChipName == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChipOld.SelectedChipName);
                    }
                    return;
                }
            }

            // Kinetic assays get the same sizing-availability rule as in the buffer handler. A
            // ligand is replaced by the new chip's default only when the project is open and the
            // current ligand equals some chip's default, so names the user typed are kept.
            // Example: a ligand equal to chip A's default becomes chip B's default.
            foreach (var assay in
                ViewModel.MainViewModel.VMProject.ProjectSelection.KineticAssayCollection)
            {
                assay.IsPerformAsSizingActive = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing && (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name == "X40" ? true : false);
                if (ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen && ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName))
                {
                    assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                }
            }

            foreach (var assay in
                ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
            {
                assay.IsPerformAsSizingActive = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing && (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name == "X40" ? true : false);
                if (ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen && ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName))
                {
                    assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                }
            }

            // Temperature assays only get the availability flag here; their ligands are remapped
            // per sample further down.
            foreach (var assay in
                ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
            {
                assay.IsPerformAsSizingActive = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing && (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name == "X40" ? true : false);
            }

            // The tooltips are recomputed with the same three inputs as in the buffer handler, now
            // carrying the new chip name.
            var converterTooltip1 = new ConvertSizeToTooltip();
            var converterTooltip2 = new ConvertSizeToTooltip2();
            object[] objects =
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type,
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName, ViewModel.MainViewModel.VMProject.ProjectSelection
            };
            ViewModel.MainViewModel.VMProject.ProjectSelection.SizingToolTip1 = converterTooltip1.Convert(objects, null, null, null) as string;
            ViewModel.MainViewModel.VMProject.ProjectSelection.SizingToolTip2 = converterTooltip2.Convert(objects, null, null, null) as string;

            // Same rename rule as in the buffer handler, now driven by the new chip's Sizing flag
            // as well as the buffer type.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.Custom.ToString()
                || ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.ThiolBased.ToString()
                || ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.X140.ToString()
                || !ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing)
            {
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.SizeAssayCollection)
                {
                        assay.IsSizing = false;
                        if (assay.Name.Contains("Sizing"))
                        {
                            assay.Name = "Molecular Dynamics";
                            assay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(assay.Name);
                        }
                }
            }
            else
            {
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.SizeAssayCollection)
                {
                    assay.IsSizing = true;
                    if (assay.Name.Contains("Molecular Dynamics"))
                    {
                        assay.Name = "Sizing";
                        assay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(assay.Name);
                    }
                    
                }
            }

            // For these three chip names, IsSizing of kinetic sizing, titration and temperature
            // assays follows the chip's Sizing flag, and so do the temperature assays' editable
            // values. Other chips leave these flags unchanged in this step.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DRX2_768SF || 
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.RX3_SAS ||
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DRX2SSF768)
            {
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                {
                    assay.IsSizing = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;
                }
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                {
                    assay.IsSizing = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;
                }
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                {
                    assay.IsSizing = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;
                    assay.IsEnabledValues = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;
                }
            }
            // For AHC768X3D and DHC768, a kit whose name contains "capture" in any case, but not
            // "custom", is switched to "Conjugate Hybridization", and the ligand is then set to
            // the chip default if the project is open. Example: "Capture: His-tag" changes, while
            // "Custom capture" does not.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.AHC768X3D
                || ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DHC768)
            {
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticAssayCollection)
                {
                    if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName) &&
                        ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen)
                    {
                        assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                    }
                    if (assay.SelectedKit.ToLower().Contains("capture") && !assay.SelectedKit.ToLower().Contains("custom"))
                    {
                        assay.SelectedKit = "Conjugate Hybridization";

                        if (ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen)
                        {
                            assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                        }
                    }
                }

                // Kinetic sizing assays get the same kit and ligand handling, and their IsSizing
                // then follows the chip.
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                {
                    if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName) &&
                        ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen)
                    {
                        assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                    }
                    if (assay.SelectedKit.ToLower().Contains("capture") && !assay.SelectedKit.ToLower().Contains("custom"))
                    {
                        assay.SelectedKit = "Conjugate Hybridization";

                        if (ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen)
                        {
                            assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                        }
                    }
                    assay.IsSizing = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;
                }

                // Titration assays follow the chip's Sizing flag and get the default-ligand remap
                // only; their kit is not touched.
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                {
                    assay.IsSizing = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;
                    if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName) &&
                        ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen)
                    {
                        assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                    }
                }

                // Temperature assays follow the chip for sizing and editable values. Each one is
                // made SelectedAssay while its samples are updated, then the selection returns to
                // the first channel file. Both First calls throw if nothing matches, and an assay
                // whose name is shared by an earlier one selects that earlier assay.
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                {
                    assay.IsSizing = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;
                    assay.IsEnabledValues = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing;

                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                    ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Name == assay.Name);

                    // A reference sample whose name equals any chip's DefaultcNL takes the new
                    // chip's DefaultcNL. Then any sample equal to a chip's DefaultLigand takes the
                    // new DefaultLigand. The second test runs after the first, so it sees the
                    // already updated name.
                    foreach (var sample in assay.SamplesInTemperature)
                    {
                        if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultcNL == sample.Sample) && sample.IsReference)
                        {
                            sample.Sample = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultcNL;
                        }
                        if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == sample.Sample))
                        {
                            sample.Sample = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                        }
                    }

                    // The sample list is rebuilt from the updated samples while this assay is
                    // still selected.
                    UpdateSampleListForMelting(assay);

                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.ChannelFile);
                }
                // The kit test sits inside the sample loop, so "Capture: His-tag", matched exactly
                // and case-sensitively, is replaced only when the size assay has at least one
                // sample.
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.SizeAssayCollection)
                {
                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                        ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Name == assay.Name);
                    foreach (var sample in assay.SamplesInSize)
                    {
                        if (assay.SelectedKit == "Capture: His-tag")
                        {
                            assay.SelectedKit = "Conjugate Hybridization";
                        }

                        if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == sample.Sample))
                        {
                            sample.Sample = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                        }
                    }

                    // Rebuilds the size assay's sample list from the remapped samples before the
                    // selection moves back to the channel file.
                    HelperForFillVialsSize.UpdateSampleList(assay);

                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                    ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.ChannelFile);
                }
            }
            else
            {
                // For all other chips, these updates happen only when the project is open. Capture
                // kits other than custom ones keep their kit name, and their ligand comes from
                // SetLigandForHisTag for the new chip. Other kits get the default-ligand remap.
                if (ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen)
                {
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticAssayCollection)
                    {
                        if (assay.SelectedKit.ToLower().Contains("capture") && !assay.SelectedKit.ToLower().Contains("custom"))
                        {
                            HelperForFillVialsKineticSizing.SetLigandForHisTag(assay, ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip);
                        }
                        else if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName))
                        {
                            assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                        }
                    }

                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                    {
                        if (assay.SelectedKit.ToLower().Contains("capture") && !assay.SelectedKit.ToLower().Contains("custom"))
                        {
                            HelperForFillVialsKineticSizing.SetLigandForHisTag(assay, ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip);
                        }
                        else if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName))
                        {
                            assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                        }
                    }

                    // Titration assays only get the default-ligand remap.
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                    {
                        if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName) && ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == assay.LigandSampleName))
                        {
                            assay.LigandSampleName = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                        }
                    }

                    // Temperature assays get the same per-sample remap and list rebuild as in the
                    // branch above, but their sizing flags are not changed here.
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                    {
                        ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                    ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Name == assay.Name);
                        foreach (var sample in assay.SamplesInTemperature)
                        {
                            if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultcNL == sample.Sample) && sample.IsReference)
                            {
                                sample.Sample = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultcNL;
                            }
                            if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == sample.Sample))
                            {
                                sample.Sample = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                            }
                        }

                        UpdateSampleListForMelting(assay);

                        ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                        ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.ChannelFile);
                    }
                    // Size assays remap default-ligand samples and rebuild their list while
                    // selected; unlike the branch above, the kit is kept.
                    foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.SizeAssayCollection)
                    {
                        ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                            ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Name == assay.Name);

                        foreach (var sample in assay.SamplesInSize)
                        {
                            if (ViewModel.MainViewModel.VMProject.ProjectSelection.ChipCollection.Any(x => x.DefaultLigand == sample.Sample))
                            {
                                sample.Sample = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                            }
                        }

                        HelperForFillVialsSize.UpdateSampleList(assay);

                        ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay =
                        ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.ChannelFile);
                    }                    
                }
            }

            // Concentration collections are rebuilt after the samples have changed, so they
            // include the remapped names.
            HelperForConcentrationCollections.UpdateConcentrationCollections(ViewModel.MainViewModel.VMProject.ProjectSelection, Build.Common.PropertyClasses.Project.ScriptClasses.Parameters.GlobalParameters.RunningBuffer);

            // This total time is computed before the exposure parameters are updated; the call at
            // the end runs again with them.
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection)
            {
                assay.SelectedMainTab = "Properties";
            }

            if (ViewModel.MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive)
            {
                // The old chip name comes from SelectedChipOld, which is advanced only below. The
                // values are chip names as strings with the "chipname" kind.
                ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    ViewModel.MainViewModel.VMProject.ProjectSelection, null,
                    "SelectedChip",
                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName.ToString(), "chipname",
                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChipOld.SelectedChipName.ToString());
            }
            else
            {
                // With recording suppressed, no undo entry is made for this chip change, and the
                // flag is re-armed for the next one.
                ViewModel.MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = true;
            }
            // This is a reference comparison of chip objects. Only a different object advances
            // SelectedChipOld and recomputes exposure parameters for kinetic, kinetic sizing,
            // titration and temperature assays; size assays are not part of this step.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip != ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChipOld)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChipOld = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedChip;
                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticAssayCollection)
                {
                    assay.SetExPoParametersForKinetics();
                }

                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                {
                    assay.SetExPoParametersForKineticSizing();
                }

                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                {
                    assay.SetExPoParametersForTitration();
                }

                foreach (var assay in ViewModel.MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
                {
                    assay.SetExPoParametersForMelting();
                }
            }
            // The final total time includes the exposure parameters just recomputed.
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Set at the very end, so on a later call the steps above that test IsProjectOpen run
            // even if it was false on this one.
            ViewModel.MainViewModel.VMProject.ProjectSelection.IsProjectOpen = true;
        }

        /// <summary>
        /// Keeps only the existing entries whose Type.Id is 8, then appends a new AssaySample for
        /// each temperature sample. Each new sample carries the name, the concentration multiplied
        /// by 1e-9, the molecular weight and the IsReference flag. Example: a concentration of 50
        /// is passed as 5e-8.
        /// </summary>
        private void UpdateSampleListForMelting(TemperatureAssay assay)
        {
            // The filter is fully enumerated by the constructor before the assignment, so it reads
            // the old list; the property then holds a new collection instance.
            assay.SampleList = new System.Collections.ObjectModel.ObservableCollection<AssaySample>(assay.SampleList.Where(x => x.Type.Id == 8));
            foreach (var sample in assay.SamplesInTemperature)
            {
                var newsample = AssaySample.CreateAssaySample(sample.Sample,
                    sample.ConcentrationEdit.Concentration * 1e-9,
                    sample.MolecularWeightSample,
                    3,
                    assay);
                // IsReference is copied after creation, so the new entry keeps the reference
                // marking of its source sample.
                newsample.IsReference = sample.IsReference;
                assay.SampleList.Add(newsample);
            }
        }

        /// <summary>
        /// Cycles the red LED mode Red → RedRef → Grey → Red. Any other value is left as it is, yet
        /// the total time is still recomputed and an undo entry is made with equal old and new
        /// values. The old mode is read first so the undo entry can restore it.
        /// </summary>
        private void RedLedColorChange(object sender, MouseButtonEventArgs e)
        {
            var mode = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode;
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode == "Red")
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode = "RedRef";
            }
            else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode == "RedRef")
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode = "Grey";
            }
            else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode == "Grey")
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode = "Red";
            }
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                ViewModel.MainViewModel.VMProject.ProjectSelection, null,
                "SelectRedLedMode", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectRedLedMode, "string", mode);
        }

        /// <summary>
        /// Cycles the green LED mode Green → GreenRef → Grey → Green, with the same recalculation
        /// and "string" undo entry as the red handler.
        /// </summary>
        private void GreenLedColorChange(object sender, MouseButtonEventArgs e)
        {
            var mode = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode;
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode == "Green")
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode = "GreenRef";
            }
            else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode == "GreenRef")
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode = "Grey";
            }
            else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode == "Grey")
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode = "Green";
            }
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                ViewModel.MainViewModel.VMProject.ProjectSelection, null,
                "SelectGreenLedMode", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectGreenLedMode,
                "string", mode);
        }

        /// <summary>
        /// Finds the container of BufferListBox's selected item, locates "NewBufferTextBox" inside
        /// its item template and focuses it. Non-empty text is then selected in full rather than
        /// having the caret placed at the end; empty text only receives focus.
        /// </summary>
        private void SetFocusInTextBoxAndSetCursorAtTheEndOfLine()
        {
            //Get the ListBoxItem instance that contains actual item
            var lbi = (ListBoxItem)BufferListBox.ItemContainerGenerator.ContainerFromItem(BufferListBox.SelectedItem);

            if (BufferListBox.ItemTemplate != null)
            {
                //Find the desired component in the item template
                var textBox = (TextBox)BufferListBox.ItemTemplate.FindName("NewBufferTextBox", FindVisualChild<ContentPresenter>(lbi));

                //Focus the TextBox
                Keyboard.Focus(textBox);

                if (textBox.Text.Length > 0)
                {
                    textBox.SelectionStart = 0;
                    textBox.SelectionLength = textBox.Text.Length;
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree below obj. Each child is tested, and then its own
        /// subtree is searched before the next sibling, so the first match in that order is
        /// returned. Example: if the first child's subtree holds a match, a matching second child
        /// is never reached. Returns null when no descendant has the type.
        /// </summary>
        public static TChildItem FindVisualChild<TChildItem>(DependencyObject obj)
            where TChildItem : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is TChildItem)
                {
                    return (TChildItem)child;
                }
                var childOfChild = FindVisualChild<TChildItem>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }

            return null;
        }

        /// <summary>
        /// A click on the main grid ends name editing for the project.
        /// </summary>
        private void MainGridClicked(object sender, MouseButtonEventArgs e)
        {
            ViewModel.MainViewModel.VMProject.ProjectSelection.IsNameEditable = false;
        }

        /// <summary>
        /// A left mouse press on the bound element turns name editing on.
        /// </summary>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.MainViewModel.VMProject.ProjectSelection.IsNameEditable = true;
        }

        /// <summary>
        /// Return ends name editing; other keys pass through unhandled.
        /// </summary>
        private void NewBufferTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.IsNameEditable = false;
            }
        }

        /// <summary>
        /// Runs on any visibility change of a buffer name box. It focuses the box and selects all
        /// of its text, so typing replaces the current name.
        /// </summary>
        private void NewBufferTextBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                Keyboard.Focus(textBox);

                if (textBox.Text.Length > 0)
                {
                    textBox.SelectionStart = 0;
                    textBox.SelectionLength = textBox.Text.Length;
                }
            }
        }

        /// <summary>
        /// Shows the stored buffer in the list. The indexes must match the list items (buffers B and
        /// A are not in the project's list). Other types, such as Custom, leave the selection
        /// unchanged.
        /// </summary>
        private void BufferListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;
            // A sender that is not a ListBox is ignored.
            if (listBox != null)
            {
                if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.X40.ToString())
                {
                    listBox.SelectedIndex = 0;
                }
                else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.BufferB.ToString())
                {
                    listBox.SelectedIndex = 1;
                }
                else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.BufferA.ToString())
                {
                    listBox.SelectedIndex = 2;
                }
                else if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.X140.ToString())
                {
                    // The project's buffer list is X40, X140, Custom, Custom (GetProjectContainer).
                    listBox.SelectedIndex = 1;
                }
            }

        }

        /// <summary>
        /// Stores the name and value that HelperForUndoRedo derives from the event, replacing any
        /// earlier value for that name. NewCustomThiolBufferTextBox_OnLostFocus later uses the
        /// stored value as the undo entry's old value.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
            {
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            }
            else
            {
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] = HelperForUndoRedo.GetOldValue(sender, e);
            }
        }

        /// <summary>
        /// Handles focus loss for both custom buffer name boxes, telling them apart by Name. If no
        /// earlier value was stored, "Custom" is used as the old value. The undo entry uses the
        /// "custom" or "customthiol" kind with the buffer's current Name as the new value, and the
        /// total time is recomputed afterwards.
        /// </summary>
        private void NewCustomThiolBufferTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The default is added only when the key is missing, so a value stored earlier by
            // GetOldValue or the buffer handler takes precedence.
            if (!_oldValues.ContainsKey((sender as TextBox).Name))
            {
                _oldValues.Add((sender as TextBox).Name, "Custom");
            }

            if ((sender as TextBox).Name == "NewCustomBufferTextBox")
            {
                ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(ViewModel.MainViewModel.VMProject.ProjectSelection,
                    null, "SelectedBuffer", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name, "custom", _oldValues[(sender as TextBox).Name]);
            }
            else if ((sender as TextBox).Name == "NewCustomThiolBufferTextBox")
            {
                ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(ViewModel.MainViewModel.VMProject.ProjectSelection,
                    null, "SelectedBuffer", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name, "customthiol", _oldValues[(sender as TextBox).Name]);
            }
            ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
    }

}
