/*
 * Handles the temperature-assay summary page: it turns clicks, drops, key presses and list changes
 * into edits of the assay selected in MainViewModel.VMProject.ProjectSelection, records undo
 * entries and reruns CmdGetTotalTime after most edits. Electrode choices are int pairs kept both
 * in six per-electrode properties and in the ElectrodeNr and ElectrodeNrSizing lists. In those
 * pairs [n, 0] marks electrode n as chosen, [0, r] marks r as a reference and [n, r] links n to r.
 * Undo needs an earlier snapshot: mouse-event handlers copy control values into _oldValues and
 * electrode lists into the two list fields, and the change handlers later pair those copies with
 * the new value. Sizing references are set by a right-button drag from one checkbox that ends in a
 * per-electrode drop handler, which calls SetReferenceElectrode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common;
using Build.Common.Enums;
using Build.Common.Converter;
using Build.Common.PropertyClasses.Project.Temperature;

using Build.ViewModel;

using FirstFloor.ModernUI.Windows.Controls;

using Telerik.Windows.Controls;

namespace Build.Pages.Properties.ThermalMelting
{
    /// <summary>
    /// Interaction logic for TemperatureSummary.xaml
    /// </summary>
    public partial class TemperatureSummary : UserControl
    {
        /// <summary>
        /// Old values for undo, keyed by the name HelperForUndoRedo.GetOldName returns for a
        /// control and overwritten on each capture by GetOldValue; a change handler that finds no
        /// key for its control records no undo entry.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// Copy of ElectrodeNr taken before a melting-electrode click, either by
        /// GetOldElectrodeValue or, while still null, at the start of electrodeMelting_OnClick; it
        /// becomes the old value of the Electrode undo entry.
        /// </summary>
        private List<int[]> _oldElectrodeValue;
        /// <summary>
        /// Copy of ElectrodeNrSizing used as the old value of ElectrodeSizing undo entries. Only
        /// GetOldElectrodeSizingValue sets it, and electrodeSize_OnClick and SetReferenceElectrode
        /// filter it with Where, so that capture has to run before them: Where on a null list
        /// throws ArgumentNullException.
        /// </summary>
        private List<int[]> _oldElectrodeSizingValue;
        /// <summary>
        /// Set by electrodeSize_OnClick when the click starts with no non-zero sizing pair, then
        /// read and cleared by UpdateIsSizing, which restores IsSizing from IsSizingOld.
        /// </summary>
        private bool _isFirstSelectedElectrode;

        #region public definitions
        /// <summary>
        /// Returns ConvertTemperatureToStringWithUnit.ValidationRegex unchanged, so code reading
        /// this property and that converter share one pattern.
        /// </summary>
        public string ValidationRegexForStartEndTemperature => ConvertTemperatureToStringWithUnit.ValidationRegex;
        #endregion

        /// <summary>
        /// InitializeComponent runs first so the named controls the handlers use, such as
        /// FocusTextBox and ListOfSelectedSamples, exist; the electrode snapshots stay null until a
        /// capture or the first melting click fills them.
        /// </summary>
        public TemperatureSummary()
        {
            InitializeComponent();
            _oldValues = new Dictionary<string, string>();
            _isFirstSelectedElectrode = false;
        }

        /// <summary>
        /// Applies a melting-electrode checkbox click to the selected assay. Checking replaces the
        /// whole ElectrodeNr list with [n, 0], so one melting electrode is left; unchecking removes
        /// n and any reference marker nothing else points to; the last listed electrode cannot be
        /// unchecked. Clicks while the page is hidden are ignored. Afterwards the list is cleaned
        /// of [0, 0] pairs, the undo entry is written and the total time recomputed.
        /// </summary>
        private void electrodeMelting_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            var checkBox = sender as CheckBox;
            if (checkBox == null) return;

            // First throws InvalidOperationException when no temperature assay has the selected
            // assay's name; the match is by Name only.
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null) return;
            // With no hover snapshot, the list as it stands is copied; the click has already
            // changed the checkbox but not the list, so this is the state before the click.
            if (_oldElectrodeValue == null)
                _oldElectrodeValue = new List<int[]>(assay.ElectrodeNr);

            var electrode = new int[2];
            // IsChecked is cast to bool, so the checkbox must not be three-state with a null
            // value. Example: with ElectrodeNr [[3, 0]], unchecking electrode 3 sets Electrode3
            // back to [3, 0] and returns before the list, undo and total time change.
            if (!(bool)checkBox.IsChecked && assay.ElectrodeNr.Count == 1)
            {
                if (checkBox.Name.Contains("1")) assay.Electrode1 = new[] { 1, 0 };
                else if (checkBox.Name.Contains("2")) assay.Electrode2 = new[] { 2, 0 };
                else if (checkBox.Name.Contains("3")) assay.Electrode3 = new[] { 3, 0 };
                else if (checkBox.Name.Contains("4")) assay.Electrode4 = new[] { 4, 0 };
                else if (checkBox.Name.Contains("5")) assay.Electrode5 = new[] { 5, 0 };
                else if (checkBox.Name.Contains("6")) assay.Electrode6 = new[] { 6, 0 };
                return;
            }

            // The electrode number is the first of the digits 1 to 6, tested in that order, that
            // occurs in the checkbox name; a name with none of them counts as electrode 1.
            var electrodeNr = 1;

            if (checkBox.Name.Contains("1")) electrodeNr = 1;
            else if (checkBox.Name.Contains("2")) electrodeNr = 2;
            else if (checkBox.Name.Contains("3")) electrodeNr = 3;
            else if (checkBox.Name.Contains("4")) electrodeNr = 4;
            else if (checkBox.Name.Contains("5")) electrodeNr = 5;
            else if (checkBox.Name.Contains("6")) electrodeNr = 6;

            // Checking with a non-empty list makes this the only melting electrode:
            // DeselectAllElectrodes zeroes all six properties and also reruns CmdGetTotalTime,
            // then the list is cleared and [n, 0] is added.
            if ((bool)checkBox.IsChecked && assay.ElectrodeNr.Any())
            {
                DeselectAllElectrodes();
                assay.ElectrodeNr.Clear();
                assay.ElectrodeNr.Add(new[] { electrodeNr, 0 });
                electrode = new[] { electrodeNr, 0 };
            }
            else
            {
                // Removes the unchecked electrode, then one [0, n] marker unless another pair
                // still links to n in its second slot. Example: [[2, 0], [0, 2]] with electrode 2
                // unchecked: index 0 removes [2, 0], no [x, 2] with x non-zero remains, so [0, 2]
                // is removed too and the list ends empty.
                for (var i = 0; i < assay.ElectrodeNr.Count; i++)
                {
                    if (assay.ElectrodeNr[i][0] == electrodeNr) assay.ElectrodeNr.RemoveAt(i);
                    var oneError = assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == electrodeNr);
                    if (oneError) continue;
                    var infoError = assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == electrodeNr);
                    if (!infoError) continue;
                    // Only one matching marker is removed, and the break right after Remove leaves
                    // the foreach before its enumerator would see the changed list and throw.
                    foreach (var j in assay.ElectrodeNr)
                        if (j[0] == 0 && j[1] == electrodeNr)
                        {
                            assay.ElectrodeNr.Remove(j);
                            break;
                        }
                }
                // The unchecked electrode's property becomes [0, 0].
                electrode = new int[2];
            }

            // Writes the pair to the Electrode property chosen by the same digit test that gave
            // electrodeNr.
            if (checkBox.Name.Contains("1")) assay.Electrode1 = electrode;
            else if (checkBox.Name.Contains("2")) assay.Electrode2 = electrode;
            else if (checkBox.Name.Contains("3")) assay.Electrode3 = electrode;
            else if (checkBox.Name.Contains("4")) assay.Electrode4 = electrode;
            else if (checkBox.Name.Contains("5")) assay.Electrode5 = electrode;
            else if (checkBox.Name.Contains("6")) assay.Electrode6 = electrode;

            // Assigning a new list instance goes through the property setter, which the in-place
            // Add, Remove and Clear above do not.
            assay.ElectrodeNr = new List<int[]>(assay.ElectrodeNr);
            // Pairs of [0, 0] are dropped from the stored list and from the snapshot alike, so the
            // undo entry compares lists without them.
            assay.ElectrodeNr = new List<int[]>(assay.ElectrodeNr.Where(x => x[0] != 0 || x[1] != 0));
            _oldElectrodeValue = new List<int[]>(_oldElectrodeValue.Where(x => x[0] != 0 || x[1] != 0));
            // Recorded before the total time is recomputed. _oldElectrodeValue is filled by
            // GetOldElectrodeValue, or from the list at the start of this click.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Electrode", assay.ElectrodeNr, "listarrayint", _oldElectrodeValue);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Sets all six melting electrode properties to [0, 0] on the assay matched by name and
        /// reruns CmdGetTotalTime; it leaves ElectrodeNr alone, so the caller clears the list
        /// itself.
        /// </summary>
        private void DeselectAllElectrodes()
        {
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            assay.Electrode1 = new int[] { 0, 0 };
            assay.Electrode2 = new int[] { 0, 0 };
            assay.Electrode3 = new int[] { 0, 0 };
            assay.Electrode4 = new int[] { 0, 0 };
            assay.Electrode5 = new int[] { 0, 0 };
            assay.Electrode6 = new int[] { 0, 0 };
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Maps a vial type to a fixed RGB color; a value with no case below stays white (255, 255,
        /// 255).
        /// </summary>
        public System.Windows.Media.Color TypeToColor(VialType vialType)
        {
            System.Windows.Media.Color colors = System.Windows.Media.Color.FromRgb(255, 255, 255);

            switch (vialType)
            {
                case VialType.Buffer:
                    colors = System.Windows.Media.Color.FromRgb(243, 117, 3);
                    break;
                case VialType.Reference:
                    colors = System.Windows.Media.Color.FromRgb(215, 55, 60);
                    break;
                case VialType.Sample:
                    colors = System.Windows.Media.Color.FromRgb(0, 159, 227);
                    break;
                case VialType.Wash:
                    colors = System.Windows.Media.Color.FromRgb(112, 173, 71);
                    break;
                case VialType.Instrument:
                    colors = System.Windows.Media.Color.FromRgb(0, 0, 0);
                    break;
                case VialType.LigandMix:
                    colors = System.Windows.Media.Color.FromRgb(0, 83, 138);
                    break;
                case VialType.TitrantMix:
                    colors = System.Windows.Media.Color.FromRgb(255, 255, 0);
                    break;
                case VialType.Unknown:
                    colors = System.Windows.Media.Color.FromRgb(128, 62, 117);
                    break;
            }

            return colors;
        }

        /// <summary>
        /// Keeps IsSizing in step with the sizing selection. When no non-zero pair is left,
        /// IsSizing is saved in IsSizingOld and cleared; when the click was the first selection,
        /// IsSizingOld is written back. Example: IsSizing true and the last sizing electrode
        /// unchecked gives IsSizingOld true, IsSizing false; checking one again sets the flag, the
        /// first block is skipped, and IsSizing returns to true.
        /// </summary>
        private void UpdateIsSizing()
        {
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (!assay.ElectrodeNrSizing.Any(x => x[0] != 0 || x[1] != 0))
            {
                assay.IsSizingOld = assay.IsSizing;
                assay.IsSizing = false;
            }

            // The flag is cleared here, so it restores IsSizing at most once per first selection.
            if (_isFirstSelectedElectrode)
            {
                assay.IsSizing = assay.IsSizingOld;
                _isFirstSelectedElectrode = false;
            }

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Applies a sizing-electrode checkbox click. Unlike the melting handler, checking keeps
        /// the other sizing electrodes and unchecking the last one is allowed; UpdateIsSizing then
        /// adjusts IsSizing. Order matters: the first-selection flag is taken before the list
        /// changes, UpdateIsSizing runs on the changed list, and here the time is recomputed before
        /// the undo entry is written.
        /// </summary>
        private void electrodeSize_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            var checkBox = sender as CheckBox;
            if (checkBox == null) return;

            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null) return;

            // Tested before the list changes, so it tells whether the list held only [0, 0] pairs
            // or nothing when the click came.
            if (!(assay.ElectrodeNrSizing.Any(x => x[0] != 0 || x[1] != 0)))
                _isFirstSelectedElectrode = true;

            var electrodeNr = 1;
            var electrode = new int[2];

            // Same digit test as in electrodeMelting_OnClick, with electrode 1 as the default.
            if (checkBox.Name.Contains("1")) electrodeNr = 1;
            else if (checkBox.Name.Contains("2")) electrodeNr = 2;
            else if (checkBox.Name.Contains("3")) electrodeNr = 3;
            else if (checkBox.Name.Contains("4")) electrodeNr = 4;
            else if (checkBox.Name.Contains("5")) electrodeNr = 5;
            else if (checkBox.Name.Contains("6")) electrodeNr = 6;

            // Checking appends [n, 0] at the end of the list; other selected sizing electrodes
            // stay as they are.
            if ((bool)checkBox.IsChecked)
            {
                assay.ElectrodeNrSizing.Add(new[] { electrodeNr, 0 });
                electrode = new[] { electrodeNr, 0 };
            }
            else
            {
                // Same removal as in the melting handler: pairs for n go, then one [0, n] marker
                // is dropped if no other pair links to n.
                for (var i = 0; i < assay.ElectrodeNrSizing.Count; i++)
                {
                    if (assay.ElectrodeNrSizing[i][0] == electrodeNr) assay.ElectrodeNrSizing.RemoveAt(i);
                    var oneError = assay.ElectrodeNrSizing.Any(x => x[0] != 0 && x[1] == electrodeNr);
                    if (oneError) continue;
                    var infoError = assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == electrodeNr);
                    if (!infoError) continue;
                    foreach (var j in assay.ElectrodeNrSizing)
                        if (j[0] == 0 && j[1] == electrodeNr)
                        {
                            assay.ElectrodeNrSizing.Remove(j);
                            break;
                        }
                }
                electrode = new int[2];
            }

            if (checkBox.Name.Contains("1")) assay.Electrode1Sizing = electrode;
            else if (checkBox.Name.Contains("2")) assay.Electrode2Sizing = electrode;
            else if (checkBox.Name.Contains("3")) assay.Electrode3Sizing = electrode;
            else if (checkBox.Name.Contains("4")) assay.Electrode4Sizing = electrode;
            else if (checkBox.Name.Contains("5")) assay.Electrode5Sizing = electrode;
            else if (checkBox.Name.Contains("6")) assay.Electrode6Sizing = electrode;

            // A new list instance is assigned before UpdateIsSizing reads the list; the [0, 0]
            // filter comes afterwards, and UpdateIsSizing's test ignores such pairs anyway.
            assay.ElectrodeNrSizing = new List<int[]>(assay.ElectrodeNrSizing);
            UpdateIsSizing();
            assay.ElectrodeNrSizing = new List<int[]>(assay.ElectrodeNrSizing.Where(x => x[0] != 0 || x[1] != 0));
            _oldElectrodeSizingValue = new List<int[]>(_oldElectrodeSizingValue.Where(x => x[0] != 0 || x[1] != 0));

            // IsPerformAsSizingActive is true only when the selected chip has Sizing set and the
            // selected buffer is named exactly X40; the string comparison is case-sensitive.
            assay.IsPerformAsSizingActive = MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing && MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name == "X40";

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ElectrodeSizing", assay.ElectrodeNrSizing, "listarrayint", _oldElectrodeSizingValue);
        }

        /// <summary>
        /// Starts a move drag when the pointer moves with the right button held, carrying the
        /// checkbox Content as the data; DoDragDrop returns only once the drop ends. The drop
        /// handlers read the data as a string and take its first character as the electrode number,
        /// so Content has to be a string beginning with that digit.
        /// </summary>
        private void ElectrodeSizing_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var checkbox = sender as CheckBox;
                if (checkbox == null) return;
                var dragData = new DataObject(checkbox.Content);
                DragDrop.DoDragDrop(checkbox, dragData, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Turns electrode r into a reference: its sizing property becomes [0, r], a [0, r] marker
        /// is added if the list has none, and the first pair whose first value is r, its own
        /// selection, is removed. Example: after 3 is dropped onto electrode 1, [[1, 3], [3, 0]]
        /// becomes [[1, 3], [0, 3]]. A number outside 1 to 6 matches no case, so only the
        /// filtering, undo and time steps run.
        /// </summary>
        private void SetReferenceElectrode(TemperatureAssay assay, int referenceElectrode)
        {
            switch (referenceElectrode)
            {
                case 1:
                    // The added marker is the same array object as Electrode1Sizing, not a copy;
                    // the same holds in each case below.
                    assay.Electrode1Sizing = new[] { 0, 1 };
                    if (!assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 1))
                        assay.ElectrodeNrSizing.Add(assay.Electrode1Sizing);
                    // Breaking right after Remove ends the foreach before its enumerator sees the
                    // changed list.
                    foreach (var i in assay.ElectrodeNrSizing)
                        if (i[0] == 1)
                        {
                            assay.ElectrodeNrSizing.Remove(i);
                            break;
                        }
                    break;
                case 2:
                    assay.Electrode2Sizing = new[] { 0, 2 };
                    if (!assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 2))
                        assay.ElectrodeNrSizing.Add(assay.Electrode2Sizing);
                    foreach (var i in assay.ElectrodeNrSizing)
                        if (i[0] == 2)
                        {
                            assay.ElectrodeNrSizing.Remove(i);
                            break;
                        }
                    break;
                case 3:
                    assay.Electrode3Sizing = new[] { 0, 3 };
                    if (!assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 3))
                        assay.ElectrodeNrSizing.Add(assay.Electrode3Sizing);
                    foreach (var i in assay.ElectrodeNrSizing)
                        if (i[0] == 3)
                        {
                            assay.ElectrodeNrSizing.Remove(i);
                            break;
                        }
                    break;
                case 4:
                    assay.Electrode4Sizing = new[] { 0, 4 };
                    if (!assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 4))
                        assay.ElectrodeNrSizing.Add(assay.Electrode4Sizing);
                    foreach (var i in assay.ElectrodeNrSizing)
                        if (i[0] == 4)
                        {
                            assay.ElectrodeNrSizing.Remove(i);
                            break;
                        }
                    break;
                case 5:
                    assay.Electrode5Sizing = new[] { 0, 5 };
                    if (!assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 5))
                        assay.ElectrodeNrSizing.Add(assay.Electrode5Sizing);
                    foreach (var i in assay.ElectrodeNrSizing)
                        if (i[0] == 5)
                        {
                            assay.ElectrodeNrSizing.Remove(i);
                            break;
                        }
                    break;
                case 6:
                    assay.Electrode6Sizing = new[] { 0, 6 };
                    if (!assay.ElectrodeNrSizing.Any(x => x[0] == 0 && x[1] == 6))
                        assay.ElectrodeNrSizing.Add(assay.Electrode6Sizing);
                    foreach (var i in assay.ElectrodeNrSizing)
                        if (i[0] == 6)
                        {
                            assay.ElectrodeNrSizing.Remove(i);
                            break;
                        }
                    break;
            }

            // The drop handler edits the list before calling here, so this undo entry spans the
            // whole drop, from the earlier snapshot to the final list.
            assay.ElectrodeNrSizing = new List<int[]>(assay.ElectrodeNrSizing.Where(x => x[0] != 0 || x[1] != 0));
            _oldElectrodeSizingValue = new List<int[]>(_oldElectrodeSizingValue.Where(x => x[0] != 0 || x[1] != 0));
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ElectrodeSizing", assay.ElectrodeNrSizing, "listarrayint", _oldElectrodeSizingValue);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Links electrode 1 to the dragged electrode r as its reference. The drop is ignored if r
        /// is 1, if r already has a reference of its own, or if electrode 1 already serves as a
        /// reference. Otherwise any [1, x] pair becomes [1, r], or [1, r] is appended,
        /// Electrode1Sizing follows, and SetReferenceElectrode turns r into the marker [0, r].
        /// </summary>
        private void E1Sizing_OnDrop(object sender, DragEventArgs e)
        {
            // Only the first character of the dragged text is parsed. Content "3" gives 3. A
            // payload that is no string or does not start with a digit, such as a file or text
            // dropped from another application, is ignored.
            var electrodeNr = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(electrodeNr) || electrodeNr[0] < '0' || electrodeNr[0] > '9') return;

            // Convert.ToInt16 on one digit character gives a number from 0 to 9.
            var refElectrode = Convert.ToInt16(electrodeNr[0].ToString());
            var addElectrode = false;

            if (refElectrode == 1) return;

            // Returns when r itself is linked to a reference, so a linked electrode cannot be used
            // as a reference.
            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0)) return;

            // Goes on only when no pair has 1 in its second slot, so an electrode serving as a
            // reference cannot be linked to another.
            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 1))
            {
                // An existing entry for electrode 1 is replaced by a new pair, so earlier
                // snapshots of the list keep the old pair.
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 1)
                    {
                        // The loop does not break, so every [1, x] pair is rewritten; addElectrode
                        // records that at least one was found.
                        addElectrode = true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i] = new[] { 1, refElectrode };
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1Sizing = new[] { 1, refElectrode };
                    }
                // With no pair for electrode 1 yet, [1, r] is appended, so dropping onto an
                // unselected electrode selects it as well.
                if (!addElectrode)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] { 1, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode1Sizing = new[] { 1, refElectrode };
                }

                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                // The final list is sent through the setter as a new instance;
                // SetReferenceElectrode has already recomputed the time, so it is recomputed twice
                // per drop.
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps as E1Sizing_OnDrop with electrode 2 as the target. Example: list [[2, 0], [5,
        /// 0]] and 5 dropped here: 5 has no reference and nothing points at 2, so [2, 0] becomes
        /// [2, 5], then SetReferenceElectrode adds [0, 5] and removes [5, 0], leaving [[2, 5], [0,
        /// 5]].
        /// </summary>
        private void E2Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var electrodeNr = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(electrodeNr) || electrodeNr[0] < '0' || electrodeNr[0] > '9') return;

            var refElectrode = Convert.ToInt16(electrodeNr[0].ToString());
            var addElectrode = false;

            // Dropping electrode 2 onto itself changes nothing.
            if (refElectrode == 2) return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0)) return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 2))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 2)
                    {
                        addElectrode = true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i] = new[] { 2, refElectrode };
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2Sizing = new[] { 2, refElectrode };
                    }

                if (!addElectrode)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] { 2, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode2Sizing = new[] { 2, refElectrode };
                }
                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps for electrode 3. When 3 is not yet listed the pair is appended: list [[1, 0]]
        /// and 1 dropped here gives [[1, 0], [3, 1]], and SetReferenceElectrode then adds [0, 1]
        /// and removes [1, 0], leaving [[3, 1], [0, 1]].
        /// </summary>
        private void E3Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var electrodeNr = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(electrodeNr) || electrodeNr[0] < '0' || electrodeNr[0] > '9') return;
            var refElectrode = Convert.ToInt16(electrodeNr[0].ToString());
            var addElectrode = false;
            if (refElectrode == 3) return;
            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0)) return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 3))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 3)
                    {
                        addElectrode = true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i] = new[] { 3, refElectrode };
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3Sizing = new[] { 3, refElectrode };
                    }

                if (!addElectrode)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] { 3, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode3Sizing = new[] { 3, refElectrode };
                }
                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps for electrode 4. The All test blocks the drop when 4 already serves as a
        /// reference: with [[2, 4], [0, 4]] the pair [2, 4] has 4 in its second slot, so nothing
        /// changes.
        /// </summary>
        private void E4Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var electrodeNr = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(electrodeNr) || electrodeNr[0] < '0' || electrodeNr[0] > '9') return;
            var refElectrode = Convert.ToInt16(electrodeNr[0].ToString());
            var addElectrode = false;
            if (refElectrode == 4) return;
            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0)) return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 4))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 4)
                    {
                        addElectrode = true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i] = new[] { 4, refElectrode };
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4Sizing = new[] { 4, refElectrode };
                    }
                if (!addElectrode)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] { 4, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode4Sizing = new[] { 4, refElectrode };
                }
                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps for electrode 5. The Any test blocks a dragged electrode that already has a
        /// reference: with [[2, 3], [0, 3]], dragging 2 here finds [2, 3] and returns.
        /// </summary>
        private void E5Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var electrodeNr = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(electrodeNr) || electrodeNr[0] < '0' || electrodeNr[0] > '9') return;
            var refElectrode = Convert.ToInt16(electrodeNr[0].ToString());
            var addElectrode = false;
            if (refElectrode == 5) return;
            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0)) return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 5))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 5)
                    {
                        addElectrode = true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i] = new[] { 5, refElectrode };
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5Sizing = new[] { 5, refElectrode };
                    }
                if (!addElectrode)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] { 5, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode5Sizing = new[] { 5, refElectrode };
                }
                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps for electrode 6. If 6 is already linked, say as [6, 2], dropping 4 here
        /// rewrites that pair to [6, 4] and SetReferenceElectrode makes 4 a reference.
        /// </summary>
        private void E6Sizing_OnDrop(object sender, DragEventArgs e)
        {
            var electrodeNr = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(electrodeNr) || electrodeNr[0] < '0' || electrodeNr[0] > '9') return;
            var refElectrode = Convert.ToInt16(electrodeNr[0].ToString());
            var addElectrode = false;
            if (refElectrode == 6) return;
            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Any(x => x[0] == refElectrode && x[1] != 0)) return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.All(x => x[1] != 6))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Count; i++)
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i][0] == 6)
                    {
                        addElectrode = true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing[i] = new[] { 6, refElectrode };
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6Sizing = new[] { 6, refElectrode };
                    }
                if (!addElectrode)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing.Add(new[] { 6, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.Electrode6Sizing = new[] { 6, refElectrode };
                }

                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Moves on to the autosampler only from the Properties tab and for assays whose Type is
        /// not Consistency; CmdGoToAutosampler runs only if CanExecute allows it for the project's
        /// AssayCollection.
        /// </summary>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == "Properties" && MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != FileType.Consistency)
            {
                if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(MainViewModel.VMProject.ProjectSelection.AssayCollection))
                    MainViewModel.VMProject.CmdGoToAutosampler.Execute(MainViewModel.VMProject.ProjectSelection.AssayCollection);
                // pop-up if there are not enough autosampler places available
                if (!MainViewModel.VMProject.ProjectSelection.ShouldSaveScript)
                {
                    // ShouldSaveScript is read whether or not the command ran, so a false value
                    // left from an earlier run also shows this message.
                    const string message = "Not enough available autosampler positions. Please reduce number of samples.";
                    const string title = "Info";
                    const string buttonText = "OK";
                    ModernDialog.ShowMessage(message, title, buttonText);
                }

            }
        }

        /// <summary>
        /// Shows a fixed information text about the cNL concentration; nothing in the assay
        /// changes.
        /// </summary>
        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {
            const string message = "It is recommended to use a cNL concentration of 500 nM.\nWhen working with lower cNL concentrations, the hybridization time \nis automatically increased to guarantee a completely functionalized surface.\n\nIf you're not sure about your cNL concentration or if your cNL is an RNA, select 100 nM.";
            const string title = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(message, title, buttonText);
        }

        /// <summary>
        /// Recomputes the total time on every ramp-speed selection change; the undo entry for the
        /// ramp speed is written when the drop-down closes, not here.
        /// </summary>
        private void RampSpeedComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var currentAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// With the toggle already checked, the press is marked handled so the button gets no click
        /// and stays checked. The total time is recomputed either way.
        /// </summary>
        private void NoFpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true)
                e.Handled = true;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// The text comes from the selected assay's MeasurementTypeInfoMessage, so it follows that
        /// assay rather than being fixed here.
        /// </summary>
        private void ShowInfoTextFPS(object sender, RoutedEventArgs e)
        {
            ModernDialog.ShowMessage(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MeasurementTypeInfoMessage(), "Info", "OK");
        }

        /// <summary>
        /// Same guard as the NoFps toggle: a press on the checked toggle is swallowed, so clicking
        /// it again cannot switch it off.
        /// </summary>
        private void FpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true)
                e.Handled = true;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// The toggles set the measurement mode through their binding; the excitation power and
        /// the time follow it, as they do for the measurement drop-down.
        /// </summary>
        private void FpsToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Click only arrives when the preview handler left the press unhandled, which is when
            // this toggle was unchecked.
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SetExPoParametersForMelting();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Builds the stopped-flow help text from the project selection's ElectrodeNotation and
        /// BufferOrList, so the wording follows those values; title and button text are fixed.
        /// </summary>
        private void ShowInfoTextAnalysisModes(object sender, RoutedEventArgs e)
        {
            var projectSelection = MainViewModel.VMProject.ProjectSelection;
            var message = "Stopped flow is an optional measurement for a Melting assay. It is performed\nbefore and after Melting to detect melting of the nanolevers. This requires\nselection of at least one target and one control " + projectSelection.ElectrodeNotation + ".\n\nDuring a stopped flow measurement no flow is applied above selected " + projectSelection.ElectrodeNotation + "s.\nThe " + projectSelection.ElectrodeNotation + "s are measured successively, each for 20 seconds.\n\nStopped flow can optionally be performed as a Sizing at 25°C in a " + projectSelection.BufferOrList + " buffer.\nThis option requires " + projectSelection.BufferOrList + " to be set as running buffer.\n\nSelecting additional " + projectSelection.ElectrodeNotation + "s increases the measurement time, but enhances the\naccuracy of the results.";
            const string title = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(message, title, buttonText);
        }

        /// <summary>
        /// Adds a sample through CmdAddSampleTemperature when CanExecute allows it. The undo entry
        /// takes the last row and index Count - 1, so it relies on the command appending the new
        /// sample at the end of SamplesInTemperature. The total time is recomputed even when
        /// nothing was added.
        /// </summary>
        private void AddSample(object sender, RoutedEventArgs e)
        {
            var currentAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
            if (MainViewModel.VMProject.CmdAddSampleTemperature.CanExecute(MainViewModel.VMProject.ProjectSelection.SelectedAssay))
            {
                MainViewModel.VMProject.CmdAddSampleTemperature.Execute(MainViewModel.VMProject.ProjectSelection.SelectedAssay);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeSampleInCollection(MainViewModel.VMProject.ProjectSelection, "AddSample", currentAssay.SamplesInTemperature.Last(), currentAssay, null, currentAssay.SamplesInTemperature.Count - 1);
            }

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Inserts a reference row at the top of SamplesInTemperature with sample number 0,
        /// concentration type High and the chip's DefaultcNL; there is no CanExecute check, so each
        /// click adds another such row.
        /// </summary>
        private void AddReferenceButton_OnClick(object sender, RoutedEventArgs e)
        {
            var currentAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
            // The chips GpArX, GpCXL and MPArX use 500, all others 200.
            currentAssay.SamplesInTemperature.Insert(0, new SampleSize()
            {
                Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultcNL,
                Concentration = MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.GpArX || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.GpCXL || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPArX ? 500 : 200,
                SampleNr = 0,
                ConcentrationType = "High",
                IsReference = true,
            });
            // The reference's molecular weight is fixed at 20.
            currentAssay.SamplesInTemperature.First().MolecularWeightSample = 20;

            // The script's samples are made again from the rows, so the reference comes first there
            // too, as the page's other edits and the undo make them. Undo is recorded only for the
            // SamplesInTemperature entry.
            HelperForFillVialsSize.UpdateTemperatureSampleList(currentAssay);

            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeSampleInCollection(MainViewModel.VMProject.ProjectSelection, "AddSample", currentAssay.SamplesInTemperature.First(), currentAssay, null, 0);

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Clearing SelectedItem keeps rows from staying selected; the assignment raises
        /// SelectionChanged once more, and the nested call finds nothing selected, so no further
        /// change follows.
        /// </summary>
        private void ListOfSelectedSamples_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListOfSelectedSamples.SelectedItem = null;
        }

        /// <summary>
        /// Normalises a start or end temperature after an edit, told apart by control name.
        /// Non-empty text is parsed through TemperatureData, and an undo entry is recorded as
        /// LowTemperature or HighTemperature. Empty text resets the start to 25 °C or the end to 70
        /// °C in both the control and the assay. e.Source is cast to RadMaskedTextInput, so any
        /// event passed in must come from one.
        /// </summary>
        private void TemperatureTextBox_OnValueChanged(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            if (!String.IsNullOrEmpty(((RadMaskedTextInput)e.Source).Text))
            {
                var tempWithUnit = new TemperatureData { TemperatureWithUnit = ((RadMaskedTextInput)e.Source).Text };
                // A non-zero reading is written back in its TemperatureWithUnit form; a reading of
                // 0 leaves the typed text as it is.
                if (tempWithUnit.Temperature != 0)
                    ((RadMaskedTextInput)e.Source).Text = tempWithUnit.TemperatureWithUnit;

                if (((RadMaskedTextInput)e.Source).Name == "StartTemperatureRadMaskedTextInput")
                {
                    // _oldValues is keyed by control name and filled on MouseEnter. If the pointer
                    // never entered the input, no undo entry is recorded.
                    if (_oldValues.ContainsKey(((RadMaskedTextInput)e.Source).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "LowTemperature", tempWithUnit.TemperatureWithUnit, "string", _oldValues[((RadMaskedTextInput)e.Source).Name]);
                }
                else if (((RadMaskedTextInput)e.Source).Name == "EndTemperatureRadMaskedTextInput")
                {
                    if (_oldValues.ContainsKey(((RadMaskedTextInput)e.Source).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "HighTemperature", tempWithUnit.TemperatureWithUnit, "string", _oldValues[((RadMaskedTextInput)e.Source).Name]);
                }
                // On this path CmdGetTotalTime runs here and once more at the end of the method.
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
            else
            {
                var currentAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
                if (((RadMaskedTextInput)e.Source).Name == "StartTemperatureRadMaskedTextInput")
                {
                    ((RadMaskedTextInput)e.Source).Text = "25 °C";
                    // The undo entry in this branch uses LowTemperature.ToString(), so its new
                    // value is a bare number such as 25, while the branch above records text with
                    // its unit.
                    currentAssay.LowTemperature = 25;
                    if (_oldValues.ContainsKey(((RadMaskedTextInput)e.Source).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "LowTemperature", currentAssay.LowTemperature.ToString(), "string", _oldValues[((RadMaskedTextInput)e.Source).Name]);
                }
                else if (((RadMaskedTextInput)e.Source).Name == "EndTemperatureRadMaskedTextInput")
                {
                    ((RadMaskedTextInput)e.Source).Text = "70 °C";
                    // Same reset for the end temperature: 70 in the assay, 70 °C in the field.
                    currentAssay.HighTemperature = 70;
                    if (_oldValues.ContainsKey(((RadMaskedTextInput)e.Source).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "HighTemperature", currentAssay.HighTemperature.ToString(), "string", _oldValues[((RadMaskedTextInput)e.Source).Name]);
                }
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Enter ends the edit: focus goes to FocusTextBox, then the value handler runs with this
        /// key event, whose Source has to be the temperature input for the cast there.
        /// </summary>
        private void TemperatureTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FocusTextBox.Focus();
                TemperatureTextBox_OnValueChanged(sender, e);
            }
        }

        /// <summary>
        /// Commits the melting buffer name: an empty name becomes Melting Buffer, and the first
        /// SampleList entry with Type.Id 8 is renamed to match. Nothing happens when no temperature
        /// assay is selected. The undo entry takes the control's Text as the new value.
        /// </summary>
        private void MeltingBufferLostFocus(object sender, RoutedEventArgs e)
        {
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
            if (assay != null)
            {
                if (string.IsNullOrEmpty(assay.MeltingBuffer))
                {
                    assay.MeltingBuffer = "Melting Buffer";
                }

                var bufferName = assay.SampleList.FirstOrDefault(x => x.Type.Id == 8);
                if (bufferName != null)
                    bufferName.Name = assay.MeltingBuffer;

                // The undo key comes from the sender's name, so the entry is written only when the
                // MouseEnter snapshot exists for MeltingBufferTextBox.
                if (_oldValues.ContainsKey(((RadMaskedTextInput)e.Source).Name))
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "MeltingBuffer", ((RadMaskedTextInput)e.Source).Text, "string", _oldValues[((RadMaskedTextInput)e.Source).Name]);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Captures the combo box's value on pointer entry, ahead of the drop-down-closed handlers
        /// that use it as the undo old value.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Adds or overwrites the entry for the control's name, so each capture replaces the last
        /// one and the undo old value is the value at the latest capture. GetOldName is called
        /// again for each access, so it has to give the same name for the same sender.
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
        /// Copies the list but shares its pairs; the copy still works as a snapshot because the
        /// handlers here add, remove or replace pairs rather than edit one in place.
        /// </summary>
        private void GetOldElectrodeValue(object sender, MouseEventArgs e)
        {
            _oldElectrodeValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNr);
        }

        /// <summary>
        /// The only place that sets _oldElectrodeSizingValue; the sizing click and
        /// SetReferenceElectrode depend on it having run.
        /// </summary>
        private void GetOldElectrodeSizingValue(object sender, MouseEventArgs e)
        {
            _oldElectrodeSizingValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.ElectrodeNrSizing);
        }

        /// <summary>
        /// IsSizing is read as the value after the click: turning sizing on forces LowTemperature
        /// to 25, then the parameters and time are refreshed. The undo old value is the negation of
        /// the new one, since a click flips the bool.
        /// </summary>
        private void SizeModeCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.IsSizing)
                MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.LowTemperature = 25;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SetExPoParametersForMelting();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, "IsSizing", MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.IsSizing.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.IsSizing).ToString());
        }

        /// <summary>
        /// Same pattern for IsDynamicMode: parameters and time first, then an undo entry whose old
        /// value is the negation of the current one.
        /// </summary>
        private void DynamicModeCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SetExPoParametersForMelting();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, "IsDynamicMode", MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.IsDynamicMode.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.IsDynamicMode).ToString());
        }

        /// <summary>
        /// Recomputes the time, then records SelectedRampSpeed as an int undo entry against the
        /// temperature assay when a value was captured for this combo box.
        /// </summary>
        private void RampSpeedComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, "SelectedRampSpeed", MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedRampSpeed.ToString(), "int", _oldValues[((RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Uses FirstOrDefault, so a missing assay ends the handler quietly, unlike the First
        /// lookups in the electrode handlers; SetExPoParametersForMelting runs before the time is
        /// recomputed.
        /// </summary>
        private void MeasurementComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (assay == null)
            {
                return;
            }

            assay.SetExPoParametersForMelting();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Undo is recorded against the temperature assay with type "bool", which the undo
            // command reads as the measurement mode's name, when the old value was captured.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay, "SelectedMeasurement", ((RadComboBox)sender).Text, "bool", _oldValues[((RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Picking StoppedFlow switches IsDynamicMode on; other modes leave it as it is.
        /// </summary>
        private void MeasurementComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null)
            {
                return;
            }
            if (assay.SelectedMeasurement == MeasurementMode.StoppedFlow)
                assay.IsDynamicMode = true;
        }

        /// <summary>
        /// ShowDialog blocks until the advanced window closes; this page reads nothing back from
        /// it.
        /// </summary>
        private void AdvancedButton_OnClick(object sender, RoutedEventArgs e)
        {
            var newWindow = new TemperatureAdvancedPopup();
            newWindow.ShowDialog();
        }

        /// <summary>
        /// Captures a masked input's value for the temperature and buffer handlers, which look it
        /// up by the control's name.
        /// </summary>
        private void RadMaskedTextInput_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Enter ends the buffer edit the same way as the temperature inputs: focus moves to
        /// FocusTextBox and the lost-focus handler runs with this key event.
        /// </summary>
        private void MeltingBufferKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FocusTextBox.Focus();
                MeltingBufferLostFocus(sender, e);
            }
        }
    }
}
