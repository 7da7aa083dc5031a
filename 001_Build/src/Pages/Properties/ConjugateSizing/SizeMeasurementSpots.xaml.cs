/*
 * Code-behind for a control with six electrode buttons that sets which electrodes of the selected
 * size assay are measured and which act as references. Every handler works on
 * MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay. Its ElectrodeNr list holds int
 * pairs: {n, 0} means electrode n is measured alone, {n, r} means n is measured against reference
 * r, and {0, r} marks r as a reference. The Electrode1 to Electrode6 properties hold each
 * electrode's current pair. A click toggles an electrode according to the button's current
 * background and then recomputes the total time. A right-button drag carries one button's content
 * onto another, whose drop handler stores the target as measured against the dragged electrode and
 * calls SetReferenceElectrode to make that electrode a reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.ViewModel;
using FirstFloor.ModernUI.Presentation;

namespace Build.Pages.Properties.ConjugateSizing
{
    /// <summary>
    /// Interaktionslogik für SizeMeasurementSpots.xaml
    /// </summary>
    public partial class SizeMeasurementSpots : UserControl
    {
        /// <summary>
        /// InitializeComponent must run before any handler fires, because it loads the XAML and
        /// assigns the named element fields that the handlers read.
        /// </summary>
        public SizeMeasurementSpots()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Toggles electrode 1. A white background means it is not in the selection, so it is
        /// added. Accent, orange or cornflower blue means it is already in use in some role, so it
        /// is removed; a reference stays while a measured electrode still uses it. Any other
        /// background changes nothing in the assay, but the run time is still recalculated.
        /// </summary>
        private void e1_OnClick(object sender, RoutedEventArgs e)
        {
            // A size assay must be selected before a click. With none, the first access to
            // ElectrodeNr below throws.
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            // Object.Equals compares the brush objects by reference here. This branch therefore
            // matches only when the Background is the shared Brushes.White instance itself, not
            // merely another brush of the same colour.
            if (Equals(e1.Background, Brushes.White))
            {
                // No check for an existing entry for 1 is made. This branch relies on the
                // background alone.
                assay.ElectrodeNr.Add(new[] { 1, 0 });
                // The property gets its own array instance, separate from the list entry, so an
                // in-place edit of one pair does not change the other.
                assay.Electrode1 = new[] { 1, 0 };
            }
            else if (Equals(e1.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                Equals(e1.Background, Brushes.Orange) || Equals(e1.Background, Brushes.CornflowerBlue))
            {
                // Removal happens only while more than one measured entry exists, as on the
                // summary, so the last measured electrode cannot be cleared by a click. The {0, r}
                // reference markers and the {0, 0} placeholders of a new assay do not count.
                if (assay.ElectrodeNr.Count(x => x[0] != 0) > 1)
                {
                    // Count is read again on each pass, so the loop stays within bounds while
                    // entries are removed.
                    for (int index = 0; index < assay.ElectrodeNr.Count; index++)
                    {
                        // This matches {1, 0} and any {1, r} with a reference r. The {0, 1} marker
                        // has 0 in the first slot and is not touched here.
                        if (assay.ElectrodeNr[index][0] == 1)
                        {
                            assay.ElectrodeNr.RemoveAt(index);
                        }
                        // This test only asks whether 1 itself is still a reference. Example: with
                        // {1, 3}, {0, 3}, {2, 0}, removing {1, 3} leaves {0, 3} in place, because
                        // the marker of the reference that 1 used is not removed by this handler.
                        if (!assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 1))
                        {
                            if (assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 1))
                                foreach (var electrode in assay.ElectrodeNr)
                                {
                                    if (electrode[0] == 0 && electrode[1] == 1)
                                    {
                                        // Arrays compare by identity, so Remove takes out exactly
                                        // this list entry.
                                        assay.ElectrodeNr.Remove(electrode);
                                        // The break is needed because List<T>'s enumerator throws
                                        // InvalidOperationException on the next step after the
                                        // list has been changed.
                                        break;
                                    }
                                }
                        }
                    }
                    // The per-electrode property follows the list: {0, 1} while 1 is still a
                    // reference, otherwise {0, 0}, the default value of a new int[2].
                    assay.Electrode1 = assay.ElectrodeNr.FirstOrDefault(x => x[0] == 0 && x[1] == 1) ?? new int[2];
                }

            }
            // This runs on every click, including clicks on a button whose background matched
            // neither branch. The time is computed as the summary's spot boxes compute it, through
            // the project's total time, which also renews the samples that the rack is filled from.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }


        private void e2_OnClick(object sender, RoutedEventArgs e)
        {
            // Same flow as e1_OnClick, with 2 in place of 1 and Electrode2 as the mirrored
            // property.
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            if (Equals(e2.Background, Brushes.White))
            {
                // The 2 in the first slot is what the removal branch and E2_OnDrop search for
                // later.
                assay.ElectrodeNr.Add(new[] { 2, 0 });
                assay.Electrode2 = new[] { 2, 0 };
            }
            else if (Equals(e2.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                Equals(e2.Background, Brushes.Orange) || Equals(e2.Background, Brushes.CornflowerBlue))
            {
                // Entries with a non-zero first slot are counted, with or without a reference.
                // Example: {2, 4}, {0, 4} gives 1, so clicking 2 leaves the assay unchanged. {2,
                // 0}, {5, 0} gives 2, so {2, 0} is removed.
                if (assay.ElectrodeNr.Count(x => x[0] != 0) > 1)
                {
                    for (int index = 0; index < assay.ElectrodeNr.Count; index++)
                    {
                        // A measured pair such as {2, 4} is removed whole. The reference 4 keeps
                        // its {0, 4} marker.
                        if (assay.ElectrodeNr[index][0] == 2)
                        {
                            assay.ElectrodeNr.RemoveAt(index);
                        }
                        // When no measured electrode still uses 2 as its reference, the {0, 2}
                        // marker is dropped as well, as in e1_OnClick.
                        if (!assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 2))
                        {
                            if (assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 2))
                                foreach (var electrode in assay.ElectrodeNr)
                                {
                                    if (electrode[0] == 0 && electrode[1] == 2)
                                    {
                                        // The first marker found is removed. A second {0, 2} would
                                        // stay, but SetReferenceElectrode adds a marker only when
                                        // none exists.
                                        assay.ElectrodeNr.Remove(electrode);
                                        break;
                                    }
                                }
                        }
                    }
                    // Electrode2 goes back to {0, 0}, or stays {0, 2} while 2 is still a reference.
                    assay.Electrode2 = assay.ElectrodeNr.FirstOrDefault(x => x[0] == 0 && x[1] == 2) ?? new int[2];
                }

            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        private void e3_OnClick(object sender, RoutedEventArgs e)
        {
            // Same flow as e1_OnClick, applied to electrode 3 and Electrode3.
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            if (Equals(e3.Background, Brushes.White))
            {
                // New entries are appended, so the list keeps the order in which electrodes were
                // chosen. Nothing here sorts it.
                assay.ElectrodeNr.Add(new[] { 3, 0 });
                assay.Electrode3 = new[] { 3, 0 };
            }
            else if (Equals(e3.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                Equals(e3.Background, Brushes.Orange) || Equals(e3.Background, Brushes.CornflowerBlue))
            {
                // For a button shown in a reference role, such as 3 with {0, 3}, the loop below
                // removes no measured entry. The marker stays while any {n, 3} remains.
                if (assay.ElectrodeNr.Count(x => x[0] != 0) > 1)
                {
                    for (int index = 0; index < assay.ElectrodeNr.Count; index++)
                    {
                        if (assay.ElectrodeNr[index][0] == 3)
                        {
                            assay.ElectrodeNr.RemoveAt(index);
                        }
                        // When no measured electrode still uses 3 as its reference, the {0, 3}
                        // marker is dropped as well.
                        if (!assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 3))
                        {
                            if (assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 3))
                                foreach (var electrode in assay.ElectrodeNr)
                                {
                                    if (electrode[0] == 0 && electrode[1] == 3)
                                    {
                                        assay.ElectrodeNr.Remove(electrode);
                                        break;
                                    }
                                }
                        }
                    }
                    // While {0, 3} is still in the list, FirstOrDefault returns that entry itself,
                    // so Electrode3 and the list share one array. Otherwise Electrode3 gets a
                    // fresh {0, 0}.
                    assay.Electrode3 = assay.ElectrodeNr.FirstOrDefault(x => x[0] == 0 && x[1] == 3) ?? new int[2];
                }

            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Same flow as e1_OnClick, applied to electrode 4 and Electrode4.
        /// </summary>
        private void e4_OnClick(object sender, RoutedEventArgs e)
        {
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            // The accent check in the following else-if compares strings. A SolidColorBrush built
            // on each click is a new object that never equals the Background by reference, while
            // ToString gives the colour in the same #AARRGGBB form for both.
            if (Equals(e4.Background, Brushes.White))
            {
                assay.ElectrodeNr.Add(new[] { 4, 0 });
                assay.Electrode4 = new[] { 4, 0 };
            }
            else if (Equals(e4.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                Equals(e4.Background, Brushes.Orange) || Equals(e4.Background, Brushes.CornflowerBlue))
            {
                // Example: {4, 0}, {1, 4}, {0, 4} counts 2 measured entries. Clicking 4 removes
                // {4, 0} and keeps {0, 4}, since {1, 4} still uses 4.
                if (assay.ElectrodeNr.Count(x => x[0] != 0) > 1)
                {
                    for (int index = 0; index < assay.ElectrodeNr.Count; index++)
                    {
                        if (assay.ElectrodeNr[index][0] == 4)
                        {
                            assay.ElectrodeNr.RemoveAt(index);
                        }
                        // When no measured electrode still uses 4 as its reference, the {0, 4}
                        // marker is dropped as well.
                        if (!assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 4))
                        {
                            if (assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 4))
                                foreach (var electrode in assay.ElectrodeNr)
                                {
                                    if (electrode[0] == 0 && electrode[1] == 4)
                                    {
                                        assay.ElectrodeNr.Remove(electrode);
                                        break;
                                    }
                                }
                        }
                    }
                    // Electrode4 is set even when no entry was removed, so it always ends up
                    // matching the list.
                    assay.Electrode4 = assay.ElectrodeNr.FirstOrDefault(x => x[0] == 0 && x[1] == 4) ?? new int[2];
                }

            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Same flow as e1_OnClick, applied to electrode 5 and Electrode5.
        /// </summary>
        private void e5_OnClick(object sender, RoutedEventArgs e)
        {
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            if (Equals(e5.Background, Brushes.White))
            {
                assay.ElectrodeNr.Add(new[] { 5, 0 });
                assay.Electrode5 = new[] { 5, 0 };
            }
            else if (Equals(e5.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                Equals(e5.Background, Brushes.Orange) || Equals(e5.Background, Brushes.CornflowerBlue))
            {
                // Example: {5, 0} alone counts 1, so the only measured electrode stays selected
                // and only the time is recomputed.
                if (assay.ElectrodeNr.Count(x => x[0] != 0) > 1)
                {
                    for (int index = 0; index < assay.ElectrodeNr.Count; index++)
                    {
                        if (assay.ElectrodeNr[index][0] == 5)
                        {
                            assay.ElectrodeNr.RemoveAt(index);
                        }
                        // When no measured electrode still uses 5 as its reference, the {0, 5}
                        // marker is dropped as well.
                        if (!assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 5))
                        {
                            // The outer Any only skips the foreach when no {0, 5} exists. The
                            // foreach repeats the same test to find the entry.
                            if (assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 5))
                                foreach (var electrode in assay.ElectrodeNr)
                                {
                                    if (electrode[0] == 0 && electrode[1] == 5)
                                    {
                                        assay.ElectrodeNr.Remove(electrode);
                                        break;
                                    }
                                }
                        }
                    }
                    assay.Electrode5 = assay.ElectrodeNr.FirstOrDefault(x => x[0] == 0 && x[1] == 5) ?? new int[2];
                }

            }

            // The time is recomputed from the assay state as it stands after the changes above.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Same flow as e1_OnClick, applied to electrode 6 and Electrode6.
        /// </summary>
        private void e6_OnClick(object sender, RoutedEventArgs e)
        {
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            if (Equals(e6.Background, Brushes.White))
            {
                assay.ElectrodeNr.Add(new[] { 6, 0 });
                assay.Electrode6 = new[] { 6, 0 };
            }
            else if (Equals(e6.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                Equals(e6.Background, Brushes.Orange) || Equals(e6.Background, Brushes.CornflowerBlue))
            {
                // The test counts reference markers out, so two {0, r} markers with one measured
                // entry still count as 1.
                if (assay.ElectrodeNr.Count(x => x[0] != 0) > 1)
                {
                    for (int index = 0; index < assay.ElectrodeNr.Count; index++)
                    {
                        if (assay.ElectrodeNr[index][0] == 6)
                        {
                            assay.ElectrodeNr.RemoveAt(index);
                        }
                        // When no measured electrode still uses 6 as its reference, the {0, 6}
                        // marker is dropped as well.
                        if (!assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 6))
                        {
                            if (assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 6))
                                foreach (var electrode in assay.ElectrodeNr)
                                {
                                    if (electrode[0] == 0 && electrode[1] == 6)
                                    {
                                        assay.ElectrodeNr.Remove(electrode);
                                        break;
                                    }
                                }
                        }
                    }
                    // {0, 0} here matches the default of new int[2], which e1_OnClick also
                    // assigns.
                    assay.Electrode6 = assay.ElectrodeNr.FirstOrDefault(x => x[0] == 0 && x[1] == 6) ?? new int[2];
                }

            }

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }


        /// <summary>
        /// Starts a drag of the button's Content while the right mouse button is held. Each drop
        /// handler reads the first character of that content as the reference electrode's number.
        /// DoDragDrop runs a modal loop and returns only when the drag ends.
        /// </summary>
        private void Electrode_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // A sender that is not a Button starts no drag.
                var btn = sender as Button;
                if (btn == null) return;

                // DataObject files the content under a format taken from its type. Only string
                // content can be read back by GetData(typeof(string)) in the drop handlers.
                var data = new DataObject(btn.Content);

                DragDrop.DoDragDrop(btn, data, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Makes electrode r a reference. Its property becomes {0, r}, a {0, r} marker is appended
        /// unless one exists, and the first entry with r in the first slot, such as {r, 0}, is
        /// removed. Example for r = 3 with {1, 3}, {3, 0}: the marker is appended, then {3, 0} is
        /// removed, leaving {1, 3}, {0, 3}. A value outside 1 to 6 matches no case and changes
        /// nothing.
        /// </summary>
        private void SetReferenceElectrode(Assay assay, int referenceElectrode)
        {
            switch (referenceElectrode)
            {
                case 1:
                    // If no marker exists yet, this same array is added to the list below, so the
                    // property and the list then share it.
                    assay.Electrode1 = new[] { 0, 1 };

                    // This prevents a second marker when 1 already serves as a reference. Example:
                    // with {2, 1}, {0, 1}, dropping 1 onto 3 adds {3, 1} but no further {0, 1}.
                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 1))
                    {
                        assay.ElectrodeNr.Add(assay.Electrode1);
                    }
                    foreach (var electrode in assay.ElectrodeNr)
                    {
                        // The drop guards rule out a pair {1, r} with r non-zero, so this normally
                        // finds {1, 0}. The {0, 1} marker starts with 0 and is never matched.
                        if (electrode[0] == 1)
                        {
                            assay.ElectrodeNr.Remove(electrode);
                            // The break stops the foreach right after the list changes, before its
                            // enumerator can object.
                            break;
                        }
                    }
                    break;

                // Cases 2 to 6 repeat case 1 with their own number and property.
                case 2:
                    assay.Electrode2 = new[] { 0, 2 };

                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 2))
                    {
                        assay.ElectrodeNr.Add(assay.Electrode2);
                    }
                    foreach (var electrode in assay.ElectrodeNr)
                    {
                        if (electrode[0] == 2)
                        {
                            assay.ElectrodeNr.Remove(electrode);
                            break;
                        }
                    }
                    break;

                case 3:
                    assay.Electrode3 = new[] { 0, 3 };

                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 3))
                    {
                        assay.ElectrodeNr.Add(assay.Electrode3);
                    }
                    foreach (var electrode in assay.ElectrodeNr)
                    {
                        if (electrode[0] == 3)
                        {
                            assay.ElectrodeNr.Remove(electrode);
                            break;
                        }
                    }
                    break;

                case 4:
                    assay.Electrode4 = new[] { 0, 4 };

                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 4))
                    {
                        assay.ElectrodeNr.Add(assay.Electrode4);
                    }
                    foreach (var electrode in assay.ElectrodeNr)
                    {
                        if (electrode[0] == 4)
                        {
                            assay.ElectrodeNr.Remove(electrode);
                            break;
                        }
                    }
                    break;

                case 5:
                    assay.Electrode5 = new[] { 0, 5 };

                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 5))
                    {
                        assay.ElectrodeNr.Add(assay.Electrode5);
                    }
                    foreach (var electrode in assay.ElectrodeNr)
                    {
                        if (electrode[0] == 5)
                        {
                            assay.ElectrodeNr.Remove(electrode);
                            break;
                        }
                    }
                    break;

                case 6:
                    assay.Electrode6 = new[] { 0, 6 };

                    if (!assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 6))
                    {
                        assay.ElectrodeNr.Add(assay.Electrode6);
                    }
                    foreach (var electrode in assay.ElectrodeNr)
                    {
                        if (electrode[0] == 6)
                        {
                            assay.ElectrodeNr.Remove(electrode);
                            break;
                        }
                    }
                    break;
            }
        }

        #region DragDrop

        /// <summary>
        /// Handles a drop onto electrode 1. The dragged electrode r becomes the reference that 1 is
        /// measured against, stored as {1, r} plus a {0, r} marker. Unlike the click handlers, this
        /// handler does not run CmdGetTotalTime.
        /// </summary>
        private void E1_OnDrop(object sender, DragEventArgs e)
        {

            // This takes the first character of the drag text. A payload that is not a string, is
            // empty or does not start with a digit, such as a file or text dropped from another
            // application, is ignored before any change is made.
            string dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            char c = dragText[0];
            // Digits parse to their face value, for example '3' gives 3.
            short refElectrode = Convert.ToInt16(char.ToString(c));
            // custom records whether 1 already had an entry that was edited in place. A new entry
            // is appended only when none existed.
            bool custom = false;

            // An electrode cannot reference itself, and r must not be measured against a reference
            // of its own, meaning no {r, x} with x non-zero. Example: with {2, 4} present,
            // dropping 2 onto 1 does nothing. A '0' passes only when no {0, x} marker with x
            // non-zero exists.
            if ((refElectrode != 1) && !MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
            {
                // 1 must not already be a reference. Both a measured {n, 1} and the {0, 1} marker
                // hold 1 in the second slot, so either one blocks the drop.
                if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 1))
                {

                    for (int index = 0; index < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; index++)
                    {
                        // Every entry for 1 is updated, not only the first.
                        if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][0] == 1)
                        {
                            custom = true;
                            // The array inside the list is edited in place, so {1, 0} becomes {1,
                            // r} at the same position. Electrode1 then gets a separate array with
                            // the same pair.
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode1 = new[] { 1, refElectrode };
                        }
                    }

                    if (!custom)
                    {

                        // 1 had no entry yet, so {1, r} is appended. A drop therefore also selects
                        // 1.
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 1, refElectrode });
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode1 = new[] { 1, refElectrode };
                    }
                    // This must run after 1's pair is stored. Example: with {3, 0}, dropping 3
                    // onto 1 appends {1, 3}, then SetReferenceElectrode adds {0, 3} and removes
                    // {3, 0}, leaving {1, 3}, {0, 3}.
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                    // A new List holding the same arrays is assigned, so the ElectrodeNr setter
                    // runs. The Add, Remove and in-place edits above never go through that setter.
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);
                }
            }


        }

        /// <summary>
        /// Same steps as E1_OnDrop, with 2 as the measured target and Electrode2 updated.
        /// </summary>
        private void E2_OnDrop(object sender, DragEventArgs e)
        {

            string dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            char c = dragText[0];
            short refElectrode = Convert.ToInt16(char.ToString(c));
            bool custom = false;

            // Example: with {1, 3}, {0, 3}, dropping 3 onto 2 passes, since no {3, x} exists. The
            // result is {1, 3}, {0, 3}, {2, 3}, with 3 shared as reference by 1 and 2, and no
            // second marker.
            if (refElectrode != 2 && !MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 2))
                {

                    for (int index = 0; index < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; index++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][0] == 2)
                        {
                            custom = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode2 = new[] { 2, refElectrode };
                        }
                    }

                    if (!custom)
                    {
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 2, refElectrode });
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode2 = new[] { 2, refElectrode };
                    }
                    // Electrode3 receives a new {0, 3} even when the existing marker is kept, so
                    // it is then not the same array as the list's marker.
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);
                }
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with 3 as the measured target and Electrode3 updated.
        /// </summary>
        private void E3_OnDrop(object sender, DragEventArgs e)
        {

            string dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            char c = dragText[0];
            short refElectrode = Convert.ToInt16(char.ToString(c));

            bool custom = false;

            if (refElectrode != 3 && !MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 3))
                {

                    for (int index = 0; index < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; index++)
                    {
                        // Example: with {3, 0}, {5, 0}, dropping 5 onto 3 edits the entry to {3,
                        // 5}. SetReferenceElectrode then appends {0, 5} and removes {5, 0},
                        // leaving {3, 5}, {0, 5}.
                        if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][0] == 3)
                        {

                            custom = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode3 = new[] { 3, refElectrode };
                        }
                    }

                    // This is reached only when 3 had no entry. Both paths leave exactly one new
                    // or edited pair for 3.
                    if (!custom)
                    {

                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 3, refElectrode });
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode3 = new[] { 3, refElectrode };
                    }

                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);
                }
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with 4 as the measured target and Electrode4 updated.
        /// </summary>
        private void E4_OnDrop(object sender, DragEventArgs e)
        {

            string dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            char c = dragText[0];
            short refElectrode = Convert.ToInt16(char.ToString(c));
            bool custom = false;

            // Example: with {2, 1} in the list, dropping 2 onto 4 is refused here, because 2 is
            // already measured against 1.
            if (refElectrode != 4 && !MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
            {
                // Example: with {0, 4} or {6, 4} present, no electrode can be dropped onto 4.
                if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 4))
                {

                    for (int index = 0; index < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; index++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][0] == 4)
                        {
                            custom = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode4 = new[] { 4, refElectrode };
                        }
                    }

                    if (!custom)
                    {

                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 4, refElectrode });
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode4 = new[] { 4, refElectrode };
                    }

                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);
                }
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with 5 as the measured target and Electrode5 updated.
        /// </summary>
        private void E5_OnDrop(object sender, DragEventArgs e)
        {

            string dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            char c = dragText[0];
            // A '7' gives 7, which passes the guards when no entry starts with 7. Then {5, 7} is
            // stored, but SetReferenceElectrode adds no marker because it has no case for 7.
            short refElectrode = Convert.ToInt16(char.ToString(c));
            bool custom = false;

            if (refElectrode != 5 && !MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 5))
                {

                    for (int index = 0; index < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; index++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][0] == 5)
                        {
                            custom = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode5 = new[] { 5, refElectrode };
                        }
                    }

                    if (!custom)
                    {

                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 5, refElectrode });
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode5 = new[] { 5, refElectrode };
                    }
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                    // The copy is taken after every change above, so the setter receives the final
                    // state of the list.
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);
                }
            }
        }

        /// <summary>
        /// Same steps as E1_OnDrop, with 6 as the measured target and Electrode6 updated.
        /// </summary>
        private void E6_OnDrop(object sender, DragEventArgs e)
        {

            string dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            char c = dragText[0];
            short refElectrode = Convert.ToInt16(char.ToString(c));
            bool custom = false;

            // A button dragged onto itself, 6 onto 6, is refused by the first test.
            if (refElectrode != 6 && !MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Any(x => x[0] == refElectrode && x[1] != 0))
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.All(x => x[1] != 6))
                {

                    for (int index = 0; index < MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Count; index++)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][0] == 6)
                        {
                            custom = true;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr[index][1] = refElectrode;
                            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode6 = new[] { 6, refElectrode };
                        }
                    }

                    if (!custom)
                    {

                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr.Add(new[] { 6, refElectrode });
                        MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.Electrode6 = new[] { 6, refElectrode };
                    }
                    // r's own measured entry, for example {2, 0} when 2 is dropped, is removed
                    // inside this call. The electrode then keeps only its reference role.
                    SetReferenceElectrode(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay, refElectrode);
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.ElectrodeNr);
                }
            }

        }
        #endregion
        #region Assay-Color
        /// <summary>
        /// Maps a vial type to an RGB colour. Color.FromRgb sets alpha to 255, so every result is
        /// opaque.
        /// </summary>
        public Color TypeToColor(VialType vialType)
        {
            // A VialType value without a case below keeps this starting colour.
            Color colorReturn = Color.FromRgb(255, 255, 255);
            switch (vialType)
            {
                case VialType.Conjugate:
                    colorReturn = Color.FromRgb(243, 117, 3);
                    break;
                case VialType.Sample:
                    colorReturn = Color.FromRgb(215, 55, 60);
                    break;
                case VialType.Sizing:
                    colorReturn = Color.FromRgb(0, 159, 227);
                    break;
                case VialType.Pos:
                    colorReturn = Color.FromRgb(112, 173, 71);
                    break;
                case VialType.Neg:
                    colorReturn = Color.FromRgb(0, 0, 0);
                    break;
                case VialType.Other:
                    colorReturn = Color.FromRgb(0, 83, 138);
                    break;
                case VialType.FreeDye:
                    colorReturn = Color.FromRgb(255, 255, 0);
                    break;
                case VialType.NTC:
                    colorReturn = Color.FromRgb(128, 62, 117);
                    break;
            }
            return colorReturn;
        }
        #endregion

    }
}
