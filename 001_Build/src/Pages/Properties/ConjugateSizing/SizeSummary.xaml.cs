/*
 * WPF code-behind that edits the size assay selected in MainViewModel.VMProject.ProjectSelection:
 * measured and reference electrodes, the kit, samples and navigation to the autosampler.
 * ElectrodeNr keeps the electrode choice as int pairs. {n, 0} is electrode n measured alone, {n,
 * r} is electrode n measured against reference electrode r, and {0, r} marks r as a reference. The
 * properties Electrode1 to Electrode6 hold the pair for their own electrode. Checkbox clicks add
 * or drop measured electrodes, and a right-button drag from one electrode onto another runs the
 * matching E*_OnDrop handler and then SetReferenceElectrode, which turns the dragged electrode
 * into a reference. Undo entries compare against snapshots taken before the change:
 * _oldElectrodeValue for electrodes and _oldValues, keyed by control name, for the kit combo box.
 * Most handlers that change the assay end by running CmdGetTotalTime so the run time follows the
 * edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.ConjugateSizing
{
    public partial class SizeSummary
    {
        /// <summary>
        /// Pre-edit string values keyed by control name. GetOldValue fills them on mouse enter and
        /// KitComboBox_OnDropDownOpened fills them when a drop-down opens.
        /// KitComboBox_OnDropDownClosed reads the entry under its own Name as the undo "before"
        /// value, so that key has to exist before the drop-down closes.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// Deep copy of ElectrodeNr used as the undo "before" value for electrode edits.
        /// electrodeSize_OnClick replaces it with a fresh copy after each recorded change.
        /// SetReferenceElectrode only filters it and leaves it otherwise as it was.
        /// </summary>
        private List<int[]> _oldElectrodeValue;
        public SizeSummary()
        {
            // Both fields are created before InitializeComponent builds the XAML tree and attaches
            // its handlers.
            _oldElectrodeValue = new List<int[]>();
            _oldValues = new Dictionary<string, string>();
            InitializeComponent();
        }

        /// <summary>
        /// Toggles electrode n on the selected size assay, then mirrors the result into the
        /// matching ElectrodeN property, recomputes the time and records undo. Checking adds {n,
        /// 0}. Unchecking removes n's entry and also drops a {0, n} marker once no measured entry
        /// still refers to n. Example: with {{1,0},{2,0}}, checking the box for 3 gives
        /// {{1,0},{2,0},{3,0}} and Electrode3 = {3,0}. Unchecking it again removes {3,0} and sets
        /// Electrode3 = {0,0}.
        /// </summary>
        private void electrodeSize_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            var checkbox = sender as CheckBox;
            if (checkbox == null)
                return;

            // Without a selected size assay there is nothing to edit, and the checkbox keeps
            // whatever state the click gave it.
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            if (assay == null)
                return;

            if (!checkbox.IsChecked.Value)
            {
                // Unchecking is refused when only one measured electrode entry is left (a {0, r}
                // reference entry does not count), so the assay always keeps one measured
                // electrode. The box reads the assay's spot again through its one-way binding,
                // which a local IsChecked would replace.
                if (assay.ElectrodeNr.Count(x => x[0] != 0) == 1)
                {
                    checkbox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateTarget();
                    return;
                }
            }

            // electrodeNr stays 1 when the checkbox name holds none of the digits 1 to 6. isVial
            // starts as {0,0}, which is the value ElectrodeN receives on uncheck.
            var electrodeNr = 1;
            var isVial = new[] { 0, 0 };

            // The electrode number comes from the checkbox's Name. A name containing several
            // digits takes the first match in the order 1 to 6, so any name with a "1" maps to
            // electrode 1.
            if (checkbox.Name.Contains("1"))
                electrodeNr = 1;
            else if (checkbox.Name.Contains("2"))
                electrodeNr = 2;
            else if (checkbox.Name.Contains("3"))
                electrodeNr = 3;
            else if (checkbox.Name.Contains("4"))
                electrodeNr = 4;
            else if (checkbox.Name.Contains("5"))
                electrodeNr = 5;
            else if (checkbox.Name.Contains("6"))
                electrodeNr = 6;

            // IsChecked already holds the state after the click, so true means the box has just
            // been checked.
            if (checkbox.IsChecked != null && checkbox.IsChecked.Value)
            {
                // A newly checked electrode always enters as measured without a reference. Giving
                // it a reference takes a later drop onto it.
                assay.ElectrodeNr.Add(new[] { electrodeNr, 0 });
                isVial = new[] { electrodeNr, 0 };
            }
            else
            {
                // Each pass removes an entry whose first value is n. It then looks for a {0, n}
                // marker that no measured entry {k, n} with k not 0 still uses, and removes one
                // such marker.
                for (var i = 0; i < assay.ElectrodeNr.Count; i++)
                {
                    if (assay.ElectrodeNr[i][0] == electrodeNr)
                        assay.ElectrodeNr.RemoveAt(i);

                    if (assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == electrodeNr))
                        continue;

                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == electrodeNr))
                        continue;

                    // Only the first matching marker is removed. The break leaves the foreach
                    // before the enumerator moves on, because moving on after a Remove on the same
                    // List throws.
                    foreach (var t in assay.ElectrodeNr.Where(t => t[0] == 0 && t[1] == electrodeNr))
                    {
                        assay.ElectrodeNr.Remove(t);
                        break;
                    }
                }
            }

            // Uses the same name-to-number order as above, so the property written is the one for
            // the electrode that was just added or removed.
            if (checkbox.Name.Contains("1"))
                assay.Electrode1 = isVial;
            else if (checkbox.Name.Contains("2"))
                assay.Electrode2 = isVial;
            else if (checkbox.Name.Contains("3"))
                assay.Electrode3 = isVial;
            else if (checkbox.Name.Contains("4"))
                assay.Electrode4 = isVial;
            else if (checkbox.Name.Contains("5"))
                assay.Electrode5 = isVial;
            else if (checkbox.Name.Contains("6"))
                assay.Electrode6 = isVial;

            // Drops every {0,0} pair from the assay list and from the snapshot, so neither side of
            // the undo entry carries empty pairs. The assay receives a new list instance.
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Where(x => x[0] != 0 || x[1] != 0));
            _oldElectrodeValue = new List<int[]>(_oldElectrodeValue.Where(x => x[0] != 0 || x[1] != 0));

            // The total time is recomputed from the new electrode list before the undo entry is
            // written.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // Records the new list together with the snapshot taken in GetOldElectrodeValue when
            // the mouse entered the checkbox, or after the previous click.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Electrode", MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr, "listarrayint", _oldElectrodeValue);
            // The state just recorded becomes the baseline for the next click without waiting for
            // another mouse enter. Each pair is cloned, so later in-place edits to the assay's
            // arrays do not reach it.
            _oldElectrodeValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Select(x => (int[])x.Clone()));
        }

        /// <summary>
        /// Starts a drag only while the right button is held. The checkbox's Content becomes the
        /// payload, and the drop handlers read it as text whose first digit names the reference
        /// electrode. DoDragDrop does not return until the drop completes or is cancelled.
        /// </summary>
        private void Electrode_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton != MouseButtonState.Pressed) return;

            var item = sender as CheckBox;
            if (item == null)
                return;

            var dragdropData = new DataObject(item.Content);
            DragDrop.DoDragDrop(item, dragdropData, DragDropEffects.Move);
        }

        /// <summary>
        /// Makes electrode r a reference. Electrode r is set to {0, r}, a {0, r} marker is added
        /// unless one exists, and the first entry whose first value is r (its measured entry) is
        /// removed, so r is no longer measured itself. A number outside 1 to 6 matches no case and
        /// only the shared tail runs. The tail filters {0,0} pairs, recomputes the time and records
        /// undo against _oldElectrodeValue without taking a new snapshot.
        /// </summary>
        private void SetReferenceElectrode(Assay assay, int referenceElectrode)
        {
            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (referenceElectrode)
            {
                case 1:

                    assay.Electrode1 = new[] { 0, 1 };
                   
                    // The marker added is the array Electrode1 returns, so the list and the
                    // property may hold the same pair.
                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 1))
                        assay.ElectrodeNr.Add(assay.Electrode1);

                    // Removing inside the foreach works only because the break exits before the
                    // enumerator moves again. Just one measured entry for electrode 1 is removed.
                    foreach (var electrodeNr in assay.ElectrodeNr)
                    {
                        if (electrodeNr[0] == 1)
                        {
                            assay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }

                    break;
                // Cases 2 to 6 repeat case 1, each with its own electrode number and its own
                // ElectrodeN property.
                case 2:
                    assay.Electrode2 = new[] { 0, 2 };
                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 2))
                        assay.ElectrodeNr.Add(assay.Electrode2);

                    foreach (var electrodeNr in assay.ElectrodeNr)
                    {
                        if (electrodeNr[0] == 2)
                        {
                            assay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }
                    break;
                case 3:

                    assay.Electrode3 = new[] { 0, 3 };
                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 3))
                        assay.ElectrodeNr.Add(assay.Electrode3);

                    foreach (var electrodeNr in assay.ElectrodeNr)
                    {
                        if (electrodeNr[0] == 3)
                        {
                            assay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }
                    break;
                case 4:
                    assay.Electrode4 = new[] { 0, 4 };
                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 4))
                        assay.ElectrodeNr.Add(assay.Electrode4);

                    foreach (var electrodeNr in assay.ElectrodeNr)
                    {
                        if (electrodeNr[0] == 4)
                        {
                            assay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }
                    break;
                case 5:
                    assay.Electrode5 = new[] { 0, 5 };
                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 5))
                        assay.ElectrodeNr.Add(assay.Electrode5);

                    foreach (var electrodeNr in assay.ElectrodeNr)
                    {
                        if (electrodeNr[0] == 5)
                        {
                            assay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }
                    break;
                case 6:
                    assay.Electrode6 = new[] { 0, 6 };
                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 6))
                        assay.ElectrodeNr.Add(assay.Electrode6);

                    foreach (var electrodeNr in assay.ElectrodeNr)
                    {
                        if (electrodeNr[0] == 6)
                        {
                            assay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }
                    break;
            }

            // Same cleanup as in electrodeSize_OnClick: {0,0} pairs are dropped from both lists
            // before they go into the undo entry.
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Where(x => x[0] != 0 || x[1] != 0));
            _oldElectrodeValue = new List<int[]>(_oldElectrodeValue.Where(x => x[0] != 0 || x[1] != 0));

            // The time is recomputed here, and the drop handler that called this method recomputes
            // it again after replacing the list.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // The "before" side is whatever GetOldElectrodeValue or the last checkbox click left
            // in _oldElectrodeValue.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Electrode", MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr, "listarrayint", _oldElectrodeValue);
        }

        /// <summary>
        /// Sets electrode 1 to be measured against the dropped electrode r. It stops when r is 1 or
        /// when r is already measured against a reference. It acts only if no pair has 1 in its
        /// second place, meaning 1 is neither a reference nor the reference of another electrode.
        /// Example: {{1,0},{2,0},{3,0}} with 3 dropped becomes {{1,3},{2,0},{0,3}}, with Electrode1
        /// = {1,3} and Electrode3 = {0,3}.
        /// </summary>
        private void E1_OnDrop(object sender, DragEventArgs e)
        {
            // Only the first character of the payload is used. Content "3" gives '3', which
            // Convert.ToInt16 turns into 3. A payload that is no string or does not start with a
            // digit, such as a file or text dropped from another application, is ignored.
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var number = dragText[0];
            var refElectrode = Convert.ToInt16(number.ToString());
            var icancel = false;

            // This guard keeps an electrode from being its own reference and keeps an electrode
            // that already has a reference from becoming one.
            if (refElectrode == 1 || MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
                return;

            // When electrode 1 is already a reference or already used as one, the drop changes
            // nothing and the time is not recomputed.
            if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 1))
            {
                // The pair is changed in place, so any list holding the same array sees the new
                // reference. The undo snapshot is kept apart because GetOldElectrodeValue clones
                // its arrays.
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; i++)
                {
                    if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][0] != 1)
                        continue;

                    icancel = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][1] = refElectrode;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode1 = new[] { 1, refElectrode };
                }

                // If electrode 1 had no entry because its box was unchecked, the drop adds it as
                // measured against r.
                if (!icancel)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 1, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode1 = new[] { 1, refElectrode };
                }

                // Turns r into a reference, recomputes the time and writes the undo entry. The
                // lines after it run once that is done.
                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                // Assigns a new list instance that holds the same pair arrays.
                MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);

                //Update TotalTime
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with electrode 2 as the target and Electrode2 as the mirrored
        /// property.
        /// </summary>
        private void E2_OnDrop(object sender, DragEventArgs e)
        {
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var number = dragText[0];
            var refElectrode = Convert.ToInt16(number.ToString());
            var icancel = false;

            // Refuses 2 itself and any electrode that is already measured against a reference.
            if (refElectrode == 2 || MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
                return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 2))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; i++)
                {
                    if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][0] != 2)
                        continue;

                    icancel = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][1] = refElectrode;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode2 = new[] { 2, refElectrode };
                }

                if (!icancel)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 2, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode2 = new[] { 2, refElectrode };
                }

                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);

                //Update TotalTime
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with electrode 3 as the target and Electrode3 as the mirrored
        /// property.
        /// </summary>
        private void E3_OnDrop(object sender, DragEventArgs e)
        {
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var number = dragText[0];
            var refElectrode = Convert.ToInt16(number.ToString());
            var icancel = false;

            // Refuses 3 itself and any electrode that is already measured against a reference.
            if (refElectrode == 3 || MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
                return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 3))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; i++)
                {
                    if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][0] != 3)
                        continue;

                    icancel = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][1] = refElectrode;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode3 = new[] { 3, refElectrode };
                }

                if (!icancel)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 3, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode3 = new[] { 3, refElectrode };
                }

                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);

                //Update TotalTime
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with electrode 4 as the target and Electrode4 as the mirrored
        /// property.
        /// </summary>
        private void E4_OnDrop(object sender, DragEventArgs e)
        {
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var number = dragText[0];
            var refElectrode = Convert.ToInt16(number.ToString());
            var icancel = false;

            // Refuses 4 itself and any electrode that is already measured against a reference.
            if (refElectrode == 4 || MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
                return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 4))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; i++)
                {
                    if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][0] != 4)
                        continue;

                    icancel = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][1] = refElectrode;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode4 = new[] { 4, refElectrode };
                }

                if (!icancel)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 4, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode4 = new[] { 4, refElectrode };
                }

                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);

                //Update TotalTime
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with electrode 5 as the target and Electrode5 as the mirrored
        /// property.
        /// </summary>
        private void E5_OnDrop(object sender, DragEventArgs e)
        {
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var number = dragText[0];
            var refElectrode = Convert.ToInt16(number.ToString());
            var icancel = false;

            // Refuses 5 itself and any electrode that is already measured against a reference.
            if (refElectrode == 5 || MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
                return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 5))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; i++)
                {
                    if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][0] != 5)
                        continue;

                    icancel = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][1] = refElectrode;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode5 = new[] { 5, refElectrode };
                }
                if (!icancel)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 5, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode5 = new[] { 5, refElectrode };
                }

                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);

                //Update TotalTime
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with electrode 6 as the target and Electrode6 as the mirrored
        /// property.
        /// </summary>
        private void E6_OnDrop(object sender, DragEventArgs e)
        {
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var number = dragText[0];
            var refElectrode = Convert.ToInt16(number.ToString());
            var icancel = false;

            // Refuses 6 itself and any electrode that is already measured against a reference.
            if (refElectrode == 6 || MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
                return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 6))
            {
                for (var i = 0; i < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; i++)
                {
                    if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][0] != 6)
                        continue;

                    icancel = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[i][1] = refElectrode;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode6 = new[] { 6, refElectrode };
                }
                if (!icancel)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 6, refElectrode });
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode6 = new[] { 6, refElectrode };
                }

                SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);

                //Update TotalTime
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Applies the kit chosen in the drop-down. In order, it updates the vials, refills them,
        /// rebuilds the concentration collections against the global running buffer, recomputes the
        /// time and writes an undo entry. It runs on every close, so an entry is written even when
        /// the kit did not change. The "before" value is read from _oldValues under this combo
        /// box's Name. The dictionary indexer throws KeyNotFoundException if no entry exists, and
        /// the cast throws if the sender is not a RadComboBox.
        /// </summary>
        private void KitComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // While the page is hidden nothing is applied. This matches the opened handler, which
            // then also skips storing the old value.
            if (!IsVisible)
                return;

            var project = MainViewModel.VMProject.ProjectSelection;

            // The vial table follows the kit, as on the general information page. It renames each
            // sample together with its vial, so it runs before CmdFillVialsSize, which renames the
            // sample alone.
            HelperForFillVialsSize.UpdateVialsAfterSelectedKitChanged(project.SelectedAssay, project.SelectedSizeAssay, project.IsAutosampler48, project);
            //Fill vials 
            MainViewModel.VMProject.CmdFillVialsSize.Execute(null);
            //update all concentrations
            HelperForConcentrationCollections.UpdateConcentrationCollections(project, Build.Common.PropertyClasses.Project.ScriptClasses.Parameters.GlobalParameters.RunningBuffer);
            //Update TotalTime
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            //Undo Redo
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedKit", project.SelectedSizeAssay.SelectedKit, "string", _oldValues[((RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Tries to move to the autosampler only on the Properties tab and only for an assay that
        /// is not of the Concentration type. The time is recomputed in every case.
        /// </summary>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == "Properties" && MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != FileType.Concentration)
            {
                //Go To Autosampler
                if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(MainViewModel.VMProject.ProjectSelection.AssayCollection))
                    MainViewModel.VMProject.CmdGoToAutosampler.Execute(MainViewModel.VMProject.ProjectSelection.AssayCollection);

                // ShouldSaveScript is read after the command has run or been refused. When it is
                // false, the user is told there are not enough autosampler positions.
                if (!MainViewModel.VMProject.ProjectSelection.ShouldSaveScript)
                {
                    var message = "Not enough available autosampler positions. Please reduce number of samples.";
                    const string caption = "Info";
                    const string buttonText = "OK";
                    ModernDialog.ShowMessage(message, caption, buttonText);
                }
            }

            //Update TotalTime
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Adds a sample through CmdAddSampleSize and records undo only when CanExecute allows it.
        /// The time is recomputed either way.
        /// </summary>
        private void AddSample(object sender, RoutedEventArgs e)
        {
            // The assay is taken before the command runs, so the undo entry names the size assay
            // that was selected at the click.
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;

            //Add a Sample
            if (MainViewModel.VMProject.CmdAddSampleSize.CanExecute(MainViewModel.VMProject.ProjectSelection.SelectedAssay))
            {
                // The undo entry treats the last sample in SamplesInSize, at index Count - 1, as
                // the one just added.
                MainViewModel.VMProject.CmdAddSampleSize.Execute(MainViewModel.VMProject.ProjectSelection.SelectedAssay);

                //Undo redo
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeSampleInCollection(MainViewModel.VMProject.ProjectSelection, "AddSample", assay.SamplesInSize.Last(), assay, null, assay.SamplesInSize.Count - 1);
            }

            //Update the time
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Shows a fixed hint about the cNL concentration and changes no state.
        /// </summary>
        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {
            var message = "It is recommended to use a cNL concentration of 500 nM.\nWhen working with lower cNL concentrations, the hybridization time \nis automatically increased to guarantee a completely functionalized surface.\n\nIf you're not sure about your cNL concentration or if your cNL is an RNA, select 100 nM.";
            const string caption = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(message, caption, buttonText);
        }

        /// <summary>
        /// Any selection is cleared at once, so the list never keeps a selected item. The
        /// SelectionChanged raised by this reset leaves the already empty selection unchanged.
        /// </summary>
        private void ListOfSelectedSamples_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListOfSelectedSamples.SelectedItem = null;
        }

        /// <summary>
        /// Shows a fixed hint on choosing between the two capture types and changes no state.
        /// </summary>
        private void ShowInfoTextCapture(object sender, RoutedEventArgs e)
        {
            var message = "Select \"Covalent\" if your Ligand is a nucleic acid (e.g. DNA or RNA) or covalently attached to a cNL.\n\nSelect \"NTA\" if your Ligand is a His-tagged protein.";
            const string caption = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(message, caption, buttonText);
        }

        /// <summary>
        /// Takes the combo box's current value before the user can change it, so a later undo entry
        /// has a "before" value.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Builds the hint from the project's buffer text and its electrode notation, so the
        /// wording follows the current project.
        /// </summary>
        private void ShowInfoTextAnalysisModes(object sender, RoutedEventArgs e)
        {
            var project = MainViewModel.VMProject.ProjectSelection;
            var message = "Stopped flow is the main measurement for a Sizing assay. It is performed\nat 25°C in a " +
             project.BufferOrList + " buffer.\n\nDuring a stopped flow measurement no flow is applied above selected " +
             project.ElectrodeNotation + "s.\nThe " + project.ElectrodeNotation + "s are measured successively, each for 20 seconds.\n\nSelecting additional " + project.ElectrodeNotation + "s increases the measurement time, but enhances the\naccuracy of the results.";

            const string caption = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(message, caption, buttonText);
        }

        /// <summary>
        /// Before the kit list opens, this stores the current kit for undo and rebuilds
        /// KitCollection for the selected chip. A kit the chip does not offer is replaced by the
        /// first one offered. The assay is found by matching the selected assay's Name, and First
        /// throws InvalidOperationException when no size assay matches.
        /// </summary>
        private void KitComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;

            //hide kit have
            var assay = MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // The kit is stored before the list is rebuilt and SelectedKit is possibly reset, so
            // the undo entry written on close holds the kit that was set when the drop-down
            // opened.
            _oldValues[((RadComboBox)sender).Name] = assay.SelectedKit;
            // ReSharper disable once ConvertIfStatementToConditional
            if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.Sample_A ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.Sample_B)
            {
                // Chips Sample_A and Sample_B offer only Conjugate Hybridization.
                assay.KitCollection = new System.Collections.ObjectModel.ObservableCollection<string> { "Conjugate Hybridization" };
            }
            else
            {
                // Every other chip also offers Capture: His-tag.
                assay.KitCollection = new System.Collections.ObjectModel.ObservableCollection<string> { "Conjugate Hybridization", "Capture: His-tag" };
            }

            // Falls back to the first kit offered. For Sample_A or Sample_B that is always
            // Conjugate Hybridization.
            if(assay.KitCollection.All(x => x != assay.SelectedKit))
                assay.SelectedKit = assay.KitCollection.First();
        }

        /// <summary>
        /// Inserts or overwrites the value HelperForUndoRedo reads from the sender, under the name
        /// it reports, so each control keeps only its latest pre-edit value.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            else
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] = HelperForUndoRedo.GetOldValue(sender, e);
        }

        /// <summary>
        /// Takes the undo snapshot on MouseEnter, before any click. The list and the pair arrays
        /// inside it are copied, so in-place changes to the assay do not reach the snapshot.
        /// </summary>
        private void GetOldElectrodeValue(object sender, MouseEventArgs e)
        {
            _oldElectrodeValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Select(x => (int[])x.Clone()));
        }

        /// <summary>
        /// ShowDialog blocks until the popup closes. Nothing is read back from it here and the time
        /// is not recomputed.
        /// </summary>
        private void AdvancedButton_OnClick(object sender, RoutedEventArgs e)
        {
            var advancedPopup = new SizeAdvancedPopup();
            advancedPopup.ShowDialog();
        }
    }
}
