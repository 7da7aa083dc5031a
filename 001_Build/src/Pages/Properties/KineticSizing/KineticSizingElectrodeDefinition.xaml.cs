/*
 * Turns clicks and drags on six electrode buttons into selection pairs on the currently selected
 * kinetic sizing assay. There are three independent sets: association (ElectrodeNr with
 * Electrode1..Electrode6), dissociation (ElectrodeNrDiss with Electrode1Diss..Electrode6Diss on
 * DissociationKineticAssay) and sizing (ElectrodeNrSize with Electrode1Size..Electrode6Size). Each
 * pair is an int[2] of {spot, reference}: {n, 0} is spot n alone, {n, r} is spot n referenced to
 * spot r, and {0, r} marks r as a reference spot. A click handler reads the button's Background to
 * decide between adding and removing, edits the list, writes the matching per-spot property and
 * then refreshes derived state, which ends in a ligand time plot or run time recalculation. Every
 * event handler except the three that show info dialogs returns at once while the control is not
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.ViewModel;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingElectrodeDefinition.xaml
    /// </summary>
    public partial class KineticSizingElectrodeDefinition
    {
        private bool _busy;

        /// <summary>
        /// Initialize control.
        /// </summary>
        public KineticSizingElectrodeDefinition()
        {
            InitializeComponent();
            _busy = false;
        }

        /// <summary>
        /// Resets the six association properties to {0, 0}, each with its own new array so no two
        /// properties share one. The ElectrodeNr list is not touched, so callers clear it
        /// themselves, and the dissociation and sizing properties keep their values.
        /// </summary>
        private void DeselectAllElectrodes()
        {
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            selectedKineticSizingAssay.Electrode1 = new[] { 0, 0 };
            selectedKineticSizingAssay.Electrode2 = new[] { 0, 0 };
            selectedKineticSizingAssay.Electrode3 = new[] { 0, 0 };
            selectedKineticSizingAssay.Electrode4 = new[] { 0, 0 };
            selectedKineticSizingAssay.Electrode5 = new[] { 0, 0 };
            selectedKineticSizingAssay.Electrode6 = new[] { 0, 0 };
        }

        /// <summary>
        /// Association selection allows only one spot. A click on a white (unselected) button
        /// replaces whatever was chosen with spot 1 alone. A click on a selected button removes
        /// spot 1 only while the list holds more than one entry, so the last remaining entry cannot
        /// be cleared this way. A Background that matches none of the four tested brushes leaves
        /// everything unchanged, and this handler triggers no plot or run time recalculation.
        /// </summary>
        private void e1_OnClick(object sender, RoutedEventArgs e)
        {
            // Events that arrive while the control is hidden change nothing in the assay.
            if (!IsVisible) return;

            // Read afresh on each click rather than cached, so the handler edits whichever assay
            // is selected at that moment.
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // White is the unselected look. In the next test the accent colour is compared as
            // ToString() text, so a separately created brush with the accent colour still matches.
            // Orange and CornflowerBlue are also treated as selected.
            if (Equals(e1.Background, Brushes.White))
            {
                // DeselectAllElectrodes runs before the list is cleared and refilled. After this
                // branch the list is exactly [{1, 0}] and Electrode1 is the only non-zero
                // association property.
                DeselectAllElectrodes();
                selectedKineticSizingAssay.ElectrodeNr.Clear();
                selectedKineticSizingAssay.ElectrodeNr.Add(new[] { 1, 0 });
                selectedKineticSizingAssay.Electrode1 = new[] { 1, 0 };
            }
            else if (Equals(e1.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(e1.Background, Brushes.Orange) || Equals(e1.Background, Brushes.CornflowerBlue))
            {
                // With a single entry the click is ignored completely: the list stays as it is and
                // Electrode1 keeps its previous value.
                if (selectedKineticSizingAssay.ElectrodeNr.Count > 1)
                {
                    // Count is read again on each pass, so removals shrink the bound. Example:
                    // [{1, 0}, {3, 0}] → at i = 0 {1, 0} is removed, leaving [{3, 0}]; no entry
                    // refers to 1 and no {0, 1} marker exists, so the pass continues; i = 1 is not
                    // below Count 1, so the loop ends.
                    for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNr.Count; i++)
                    {
                        // Only slot 0 is compared, so an entry {1, r} is removed whatever its
                        // reference.
                        if (selectedKineticSizingAssay.ElectrodeNr[i][0] == 1)
                            selectedKineticSizingAssay.ElectrodeNr.RemoveAt(i);

                        // While some measured spot still names 1 as its reference, the {0, 1}
                        // marker stays. Example: with [{2, 1}, {0, 1}, {3, 0}] every pass stops
                        // here, and only Electrode1 is reset after the loop.
                        if (selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 1))
                            continue;
                        // Without a {0, 1} marker there is nothing more to remove in this pass.
                        if (!selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 1))
                            continue;

                        // The loop breaks right after the Remove, because a List<T> enumerator
                        // throws InvalidOperationException once it is advanced after the list has
                        // changed.
                        foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNr)
                        {
                            if (electrodeNr[0] != 0 || electrodeNr[1] != 1)
                                continue;

                            selectedKineticSizingAssay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }

                    // The reset sits inside the Count > 1 branch, so it happens only when the
                    // click was not ignored.
                    selectedKineticSizingAssay.Electrode1 = new[] { 0, 0 };
                }
            }
        }

        /// <summary>
        /// Same rule as e1_OnClick, for spot 2. A white button makes [{2, 0}] the whole association
        /// list, and a selected button is removed only while other entries remain.
        /// </summary>
        private void e2_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // This branch also clears spots 1 and 3 to 6, through DeselectAllElectrodes and Clear,
            // before spot 2 is added.
            if (Equals(e2.Background, Brushes.White))
            {
                DeselectAllElectrodes();
                selectedKineticSizingAssay.ElectrodeNr.Clear();
                selectedKineticSizingAssay.ElectrodeNr.Add(new[] { 2, 0 });
                selectedKineticSizingAssay.Electrode2 = new[] { 2, 0 };
            }
            else if (Equals(e2.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(e2.Background, Brushes.Orange) || Equals(e2.Background, Brushes.CornflowerBlue))
            {
                if (selectedKineticSizingAssay.ElectrodeNr.Count > 1)
                {
                    // Example: [{2, 4}, {0, 4}] → at i = 0 {2, 4} is removed, leaving [{0, 4}]; no
                    // {0, 2} marker exists, and the loop ends at i = 1. The {0, 4} marker stays,
                    // because only markers for the clicked spot 2 are examined.
                    for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNr.Count; i++)
                    {
                        if (selectedKineticSizingAssay.ElectrodeNr[i][0] == 2)
                            selectedKineticSizingAssay.ElectrodeNr.RemoveAt(i);

                        // Only references to spot 2 protect a marker here; markers of other spots
                        // are never touched by this handler.
                        if (selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 2))
                            continue;
                        if (!selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 2))
                            continue;

                        foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNr)
                        {
                            if (electrodeNr[0] != 0 || electrodeNr[1] != 2)
                                continue;

                            selectedKineticSizingAssay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }

                    // Written after the loop, so the list edits are done before the property
                    // changes.
                    selectedKineticSizingAssay.Electrode2 = new[] { 0, 0 };
                }
            }
        }

        /// <summary>
        /// Same single-spot rule as e1_OnClick, for spot 3.
        /// </summary>
        private void e3_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(e3.Background, Brushes.White))
            {
                DeselectAllElectrodes();
                selectedKineticSizingAssay.ElectrodeNr.Clear();
                selectedKineticSizingAssay.ElectrodeNr.Add(new[] { 3, 0 });
                selectedKineticSizingAssay.Electrode3 = new[] { 3, 0 };
            }
            else if (Equals(e3.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(e3.Background, Brushes.Orange) || Equals(e3.Background, Brushes.CornflowerBlue))
            {
                if (selectedKineticSizingAssay.ElectrodeNr.Count > 1)
                {
                    // Example: [{3, 0}, {0, 3}, {5, 0}] → at i = 0 {3, 0} is removed, giving [{0,
                    // 3}, {5, 0}]; nothing refers to 3 and a {0, 3} marker exists, so the foreach
                    // removes it, leaving [{5, 0}]; i = 1 then ends the loop.
                    for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNr.Count; i++)
                    {
                        if (selectedKineticSizingAssay.ElectrodeNr[i][0] == 3)
                            selectedKineticSizingAssay.ElectrodeNr.RemoveAt(i);

                        if (selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 3))
                            continue;
                        if (!selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 3))
                            continue;

                        // Only the first {0, 3} marker is removed in a pass; the break ends the
                        // foreach.
                        foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNr)
                        {
                            if (electrodeNr[0] != 0 || electrodeNr[1] != 3)
                                continue;

                            selectedKineticSizingAssay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }

                    // Electrode3 ends as {0, 0} even when a {0, 3} marker survived because another
                    // spot still refers to 3.
                    selectedKineticSizingAssay.Electrode3 = new[] { 0, 0 };
                }
            }
        }

        /// <summary>
        /// Same single-spot rule as e1_OnClick, for spot 4.
        /// </summary>
        private void e4_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(e4.Background, Brushes.White))
            {
                DeselectAllElectrodes();
                selectedKineticSizingAssay.ElectrodeNr.Clear();
                selectedKineticSizingAssay.ElectrodeNr.Add(new[] { 4, 0 });
                selectedKineticSizingAssay.Electrode4 = new[] { 4, 0 };
            }
            else if (Equals(e4.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(e4.Background, Brushes.Orange) || Equals(e4.Background, Brushes.CornflowerBlue))
            {
                // Example: with [{4, 0}] as the only entry, the Count test fails, the list stays
                // [{4, 0}] and Electrode4 keeps {4, 0}.
                if (selectedKineticSizingAssay.ElectrodeNr.Count > 1)
                {
                    for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNr.Count; i++)
                    {
                        if (selectedKineticSizingAssay.ElectrodeNr[i][0] == 4)
                            selectedKineticSizingAssay.ElectrodeNr.RemoveAt(i);

                        if (selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 4))
                            continue;
                        if (!selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 4))
                            continue;

                        // Reached only when nothing still refers to spot 4 and a {0, 4} marker
                        // exists.
                        foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNr)
                        {
                            if (electrodeNr[0] != 0 || electrodeNr[1] != 4)
                                continue;

                            selectedKineticSizingAssay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }

                    selectedKineticSizingAssay.Electrode4 = new[] { 0, 0 };
                }
            }
        }

        /// <summary>
        /// Same single-spot rule as e1_OnClick, for spot 5.
        /// </summary>
        private void e5_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // The test compares against the Brushes.White object itself, not against a colour
            // string like the accent test below.
            if (Equals(e5.Background, Brushes.White))
            {
                DeselectAllElectrodes();
                selectedKineticSizingAssay.ElectrodeNr.Clear();
                selectedKineticSizingAssay.ElectrodeNr.Add(new[] { 5, 0 });
                selectedKineticSizingAssay.Electrode5 = new[] { 5, 0 };
            }
            else if (Equals(e5.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(e5.Background, Brushes.Orange) || Equals(e5.Background, Brushes.CornflowerBlue))
            {
                if (selectedKineticSizingAssay.ElectrodeNr.Count > 1)
                {
                    for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNr.Count; i++)
                    {
                        if (selectedKineticSizingAssay.ElectrodeNr[i][0] == 5)
                            selectedKineticSizingAssay.ElectrodeNr.RemoveAt(i);

                        // Entries with slot 0 equal to 0 are markers, so this check counts only
                        // measured spots that refer to 5.
                        if (selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 5))
                            continue;
                        if (!selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 5))
                            continue;

                        foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNr)
                        {
                            if (electrodeNr[0] != 0 || electrodeNr[1] != 5)
                                continue;

                            selectedKineticSizingAssay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }

                    selectedKineticSizingAssay.Electrode5 = new[] { 0, 0 };
                }
            }
        }

        /// <summary>
        /// Same single-spot rule as e1_OnClick, for spot 6.
        /// </summary>
        private void e6_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(e6.Background, Brushes.White))
            {
                DeselectAllElectrodes();
                selectedKineticSizingAssay.ElectrodeNr.Clear();
                selectedKineticSizingAssay.ElectrodeNr.Add(new[] { 6, 0 });
                selectedKineticSizingAssay.Electrode6 = new[] { 6, 0 };
            }
            else if (Equals(e6.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(e6.Background, Brushes.Orange) || Equals(e6.Background, Brushes.CornflowerBlue))
            {
                // The guard counts every entry, markers included, so [{6, 0}, {0, 2}] already
                // counts as two entries and spot 6 can be removed.
                if (selectedKineticSizingAssay.ElectrodeNr.Count > 1)
                {
                    for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNr.Count; i++)
                    {
                        if (selectedKineticSizingAssay.ElectrodeNr[i][0] == 6)
                            selectedKineticSizingAssay.ElectrodeNr.RemoveAt(i);
                        if (selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == 6))
                            continue;
                        if (!selectedKineticSizingAssay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == 6))
                            continue;

                        foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNr)
                        {
                            if (electrodeNr[0] != 0 || electrodeNr[1] != 6)
                                continue;

                            selectedKineticSizingAssay.ElectrodeNr.Remove(electrodeNr);
                            break;
                        }
                    }

                    selectedKineticSizingAssay.Electrode6 = new[] { 0, 0 };
                }
            }
        }

        /// <summary>
        /// Marks the dissociation assay as association-only when all six ...Diss properties have 0
        /// in slot 0. A spot that appears only as a {0, r} reference marker therefore counts as
        /// unselected. Example: Electrode2Diss = {2, 3} and Electrode3Diss = {0, 3} with the rest
        /// {0, 0} gives false; with only Electrode3Diss = {0, 3} set, the result is true. All six
        /// arrays must be non-null with at least one element.
        /// </summary>
        private void UpdateIsAssocOnly()
        {
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;

            if (selectedKineticSizingAssay.Electrode1Diss[0] == 0 && selectedKineticSizingAssay.Electrode2Diss[0] == 0 &&
                selectedKineticSizingAssay.Electrode3Diss[0] == 0 && selectedKineticSizingAssay.Electrode4Diss[0] == 0 &&
                selectedKineticSizingAssay.Electrode5Diss[0] == 0 && selectedKineticSizingAssay.Electrode6Diss[0] == 0)
                selectedKineticSizingAssay.IsAssociationOnly = true;
            else selectedKineticSizingAssay.IsAssociationOnly = false;

            // Runs after the flag is written, whichever value it got; the recalculation returns
            // early while the control is hidden.
            RecalculateLigandsTimePlots();
        }

        /// <summary>
        /// Only ever clears IsSizing, and only when ElectrodeNrSize is empty; a non-empty list
        /// leaves the flag as it was, and nothing here sets it to true. The ligand time plots are
        /// recalculated in both cases.
        /// </summary>
        private void UpdateIsSizing()
        {
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (selectedKineticSizingAssay.ElectrodeNrSize.Count == 0)
                selectedKineticSizingAssay.IsSizing = false;

            RecalculateLigandsTimePlots();
        }

        /// <summary>
        /// Maps IsAssociationOnly to AssociationDissociation (true → 0, false → 1) and then uses
        /// one of two calculators. With IsAuto the project's CmdCalculateLigandsTimePlotsSizing
        /// command runs with the assay as its parameter. Otherwise the static helper is called with
        /// the project's IsAutosampler48 selection.
        /// </summary>
        private void RecalculateLigandsTimePlots()
        {
            if (!IsVisible) return;

            // The flag is read from SelectedKineticSizingAssay itself, while UpdateIsAssocOnly
            // writes it on that assay's DissociationKineticAssay.
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // Written before either calculator runs, so the assay they receive already carries the
            // current mode.
            if (selectedKineticSizingAssay.IsAssociationOnly)
                selectedKineticSizingAssay.AssociationDissociation = 0;
            else selectedKineticSizingAssay.AssociationDissociation = 1;

            if (selectedKineticSizingAssay.IsAuto)
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(selectedKineticSizingAssay);
            else HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(selectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
        }

        /// <summary>
        /// Dissociation selection allows several spots. A click on a white button appends {1, 0}
        /// and leaves other entries alone. A selected button is removed by the same loop as in
        /// e1_OnClick but with no Count &gt; 1 guard, so the list may become empty.
        /// UpdateIsAssocOnly runs after either branch, and also when the Background matched none of
        /// the tested brushes.
        /// </summary>
        private void e1Diss_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            // DissociationKineticAssay is the object whose ...Diss properties are also used by
            // UpdateIsAssocOnly, the drop handlers and SetElectrodeAsReferenceDiss.
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;

            if (Equals(E1DissButton.Background, Brushes.White))
            {
                // No check for an existing spot-1 entry is made here; the white Background is
                // taken to mean that none exists.
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 1, 0 });
                selectedKineticSizingAssay.Electrode1Diss = new[] { 1, 0 };
            }
            else if (Equals(E1DissButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E1DissButton.Background, Brushes.Orange) || Equals(E1DissButton.Background, Brushes.CornflowerBlue))
            {
                // Example: [{1, 0}] → at i = 0 the entry is removed and the list is empty, so the
                // loop ends. Electrode1Diss becomes {0, 0}, and if the other five are also
                // unselected, UpdateIsAssocOnly sets IsAssociationOnly to true.
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] == 1)
                        selectedKineticSizingAssay.ElectrodeNrDiss.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] != 0 && x[1] == 1))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 1))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrDiss)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 1)
                            continue;

                        // The loop breaks right after this removal, because a List<T> enumerator
                        // throws once the list has changed.
                        selectedKineticSizingAssay.ElectrodeNrDiss.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode1Diss = new[] { 0, 0 };
            }

            // Called after every visible click, so the association-only flag and the plots follow
            // each selection change.
            UpdateIsAssocOnly();
        }

        /// <summary>
        /// Same multi-spot toggle as e1Diss_OnClick, for spot 2.
        /// </summary>
        private void e2Diss_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;

            if (Equals(E2DissButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 2, 0 });
                selectedKineticSizingAssay.Electrode2Diss = new[] { 2, 0 };
            }
            else if (Equals(E2DissButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E2DissButton.Background, Brushes.Orange) || Equals(E2DissButton.Background, Brushes.CornflowerBlue))
            {
                // Example: [{4, 2}, {0, 2}] with spot 2 clicked → no entry has 2 in slot 0, and
                // {4, 2} still refers to 2, so every pass continues. The list is unchanged, while
                // Electrode2Diss is still reset to {0, 0} below.
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] == 2)
                        selectedKineticSizingAssay.ElectrodeNrDiss.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] != 0 && x[1] == 2))
                        continue;

                    // The marker for spot 2 is removed only once no measured spot refers to 2.
                    if (!selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 2))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrDiss)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 2)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrDiss.Remove(electrodeNr);
                        break;
                    }
                }

                // Set even when the loop removed nothing, so the property and list can differ, as
                // in the example above.
                selectedKineticSizingAssay.Electrode2Diss = new[] { 0, 0 };
            }
            UpdateIsAssocOnly();
        }

        /// <summary>
        /// Same multi-spot toggle as e1Diss_OnClick, for spot 3.
        /// </summary>
        private void e3Diss_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;

            if (Equals(E3DissButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 3, 0 });
                selectedKineticSizingAssay.Electrode3Diss = new[] { 3, 0 };
            }
            else if (Equals(E3DissButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E3DissButton.Background, Brushes.Orange) || Equals(E3DissButton.Background, Brushes.CornflowerBlue))
            {
                // Example: [{0, 3}, {5, 0}] with spot 3 clicked → at i = 0 nothing refers to 3 and
                // a {0, 3} marker exists, so the foreach removes it, leaving [{5, 0}]; i = 1 ends
                // the loop.
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] == 3)
                        selectedKineticSizingAssay.ElectrodeNrDiss.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] != 0 && x[1] == 3))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 3))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrDiss)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 3)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrDiss.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode3Diss = new[] { 0, 0 };
            }
            UpdateIsAssocOnly();
        }

        /// <summary>
        /// Same multi-spot toggle as e1Diss_OnClick, for spot 4.
        /// </summary>
        private void e4Diss_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;

            // Adding does not touch other spots, so [{2, 0}] becomes [{2, 0}, {4, 0}].
            if (Equals(E4DissButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 4, 0 });
                selectedKineticSizingAssay.Electrode4Diss = new[] { 4, 0 };
            }
            else if (Equals(E4DissButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E4DissButton.Background, Brushes.Orange) || Equals(E4DissButton.Background, Brushes.CornflowerBlue))
            {
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] == 4)
                        selectedKineticSizingAssay.ElectrodeNrDiss.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] != 0 && x[1] == 4))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 4))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrDiss)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 4)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrDiss.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode4Diss = new[] { 0, 0 };
            }
            UpdateIsAssocOnly();
        }

        /// <summary>
        /// Same multi-spot toggle as e1Diss_OnClick, for spot 5.
        /// </summary>
        private void e5Diss_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;

            if (Equals(E5DissButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 5, 0 });
                selectedKineticSizingAssay.Electrode5Diss = new[] { 5, 0 };
            }
            else if (Equals(E5DissButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E5DissButton.Background, Brushes.Orange) || Equals(E5DissButton.Background, Brushes.CornflowerBlue))
            {
                // Unlike the association handlers, there is no minimum entry count, so the last
                // dissociation spot can be removed.
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] == 5)
                        selectedKineticSizingAssay.ElectrodeNrDiss.RemoveAt(i);
                    if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] != 0 && x[1] == 5))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 5))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrDiss)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 5)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrDiss.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode5Diss = new[] { 0, 0 };
            }
            UpdateIsAssocOnly();
        }

        /// <summary>
        /// Same multi-spot toggle as e1Diss_OnClick, for spot 6.
        /// </summary>
        private void e6Diss_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;

            if (Equals(E6DissButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 6, 0 });
                selectedKineticSizingAssay.Electrode6Diss = new[] { 6, 0 };
            }
            else if (Equals(E6DissButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E6DissButton.Background, Brushes.Orange) || Equals(E6DissButton.Background, Brushes.CornflowerBlue))
            {
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] == 6)
                        selectedKineticSizingAssay.ElectrodeNrDiss.RemoveAt(i);
                    if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] != 0 && x[1] == 6))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 6))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrDiss)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 6)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrDiss.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode6Diss = new[] { 0, 0 };
            }
            // IsAssociationOnly is derived from the six ...Diss properties, not from the list, so
            // the property writes above are what it sees.
            UpdateIsAssocOnly();
        }

        /// <summary>
        /// Starts a drag from a dissociation button while the right mouse button is held, carrying
        /// the button's Content as the data. DoDragDrop does not return until the drop has
        /// finished. The drop handlers read the payload as a string and take its first character as
        /// the reference spot, so a drop has an effect only when Content is text that starts with a
        /// digit.
        /// </summary>
        private void Electrode_OnMouseMoveDiss(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;
            if (e.RightButton != MouseButtonState.Pressed) return;

            // Any sender other than a Button is ignored.
            var button = sender as Button;
            if (button == null)
                return;

            var data = new DataObject(button.Content);
            DragDrop.DoDragDrop(button, data, DragDropEffects.Move);
        }

        /// <summary>
        /// Dropping spot R onto spot 1 makes 1 a measured spot referenced to R, and makes R a
        /// reference spot. Three cases are refused: R equal to 1; R already measured against a
        /// reference of its own; and spot 1 already serving as a reference (an entry with 1 in slot
        /// 1). UpdateIsAssocOnly is not called here, so the association-only flag and the plots are
        /// not refreshed by a drop.
        /// </summary>
        private void E1Diss_OnDrop(object sender, DragEventArgs e)
        {
            if (!IsVisible) return;
            // Only the first character is parsed, which is enough while spot numbers run 1 to 6.
            // A payload that is no string or does not start with a digit, such as a file or text
            // dropped from another application, is ignored.
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9') return;
            var s = dragText[0];
            // Convert.ToInt16 gives a short, which widens to int in the comparisons and in the
            // new[] { 1, refElectrode } arrays.
            var refElectrode = Convert.ToInt16(s.ToString());
            var entryFound = false;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;
            if (refElectrode == 1)
                return;
            // A spot that is itself referenced, such as {R, x} with x not 0, cannot become a
            // reference, which keeps references one level deep.
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == refElectrode && x[1] != 0))
                return;
            // Spot 1 may not be given a reference while another spot uses it as its reference.
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[1] == 1))
                return;

            // Slot 1 is written into the existing array, so any holder of that same array object
            // sees the new reference. Every entry for spot 1 is updated, not just the first.
            for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
            {
                if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] != 1)
                    continue;

                entryFound = true;
                selectedKineticSizingAssay.ElectrodeNrDiss[i][1] = refElectrode;
                selectedKineticSizingAssay.Electrode1Diss = new[] { 1, refElectrode };
            }

            // With no entry for spot 1, the spot is added already referenced, so dropping onto an
            // unselected spot also selects it.
            if (!entryFound)
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 1, refElectrode });
                selectedKineticSizingAssay.Electrode1Diss = new[] { 1, refElectrode };
            }

            // Example: [{1, 0}, {3, 0}] with R = 3 → {1, 0} becomes {1, 3};
            // SetElectrodeAsReferenceDiss(3) then sets Electrode3Diss to {0, 3}, appends {0, 3}
            // and removes {3, 0}, giving [{1, 3}, {0, 3}].
            SetElectrodeAsReferenceDiss(selectedKineticSizingAssay, refElectrode);
            // Assigning a new List instance runs the ElectrodeNrDiss setter, which the in-place
            // Add, Remove and element writes above do not.
            selectedKineticSizingAssay.ElectrodeNrDiss = new List<int[]>(selectedKineticSizingAssay.ElectrodeNrDiss);
        }

        /// <summary>
        /// Same rules as E1Diss_OnDrop, with spot 2 as the target.
        /// </summary>
        private void E2Diss_OnDrop(object sender, DragEventArgs e)
        {
            if (!IsVisible) return;
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9') return;
            var s = dragText[0];
            var refElectrode = Convert.ToInt16(s.ToString());
            var entryFound = false;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;
            if (refElectrode == 2)
                return;
            // Example: with [{2, 0}, {3, 2}], dropping 3 onto 2 is refused here, because spot 3
            // already has reference 2. The next check would also refuse it, since 2 is in use as a
            // reference.
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == refElectrode && x[1] != 0))
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[1] == 2))
                return;

            for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
            {
                if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] != 2)
                    continue;

                entryFound = true;
                selectedKineticSizingAssay.ElectrodeNrDiss[i][1] = refElectrode;
                selectedKineticSizingAssay.Electrode2Diss = new[] { 2, refElectrode };
            }

            if (!entryFound)
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 2, refElectrode });
                selectedKineticSizingAssay.Electrode2Diss = new[] { 2, refElectrode };
            }

            // The reference spot is converted after spot 2's entry is set, so R's own measurement
            // entry is removed only once the drop has been accepted.
            SetElectrodeAsReferenceDiss(selectedKineticSizingAssay, refElectrode);
            selectedKineticSizingAssay.ElectrodeNrDiss = new List<int[]>(selectedKineticSizingAssay.ElectrodeNrDiss);
        }

        /// <summary>
        /// Same rules as E1Diss_OnDrop, with spot 3 as the target.
        /// </summary>
        private void E3Diss_OnDrop(object sender, DragEventArgs e)
        {
            if (!IsVisible) return;
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9') return;
            var s = dragText[0];
            var refElectrode = Convert.ToInt16(s.ToString());
            var entryFound = false;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;
            if (refElectrode == 3)
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == refElectrode && x[1] != 0))
                return;
            // Example: with [{0, 3}, {5, 3}], dropping 4 onto 3 passes the previous check but
            // stops here, because spot 5 uses 3 as its reference.
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[1] == 3))
                return;

            for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
            {
                if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] != 3)
                    continue;

                entryFound = true;
                selectedKineticSizingAssay.ElectrodeNrDiss[i][1] = refElectrode;
                selectedKineticSizingAssay.Electrode3Diss = new[] { 3, refElectrode };
            }

            if (!entryFound)
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 3, refElectrode });
                selectedKineticSizingAssay.Electrode3Diss = new[] { 3, refElectrode };
            }

            // A spot that already was a reference keeps its single {0, R} marker, because
            // SetElectrodeAsReferenceDiss adds one only if none exists.
            SetElectrodeAsReferenceDiss(selectedKineticSizingAssay, refElectrode);
            selectedKineticSizingAssay.ElectrodeNrDiss = new List<int[]>(selectedKineticSizingAssay.ElectrodeNrDiss);
        }

        /// <summary>
        /// Same rules as E1Diss_OnDrop, with spot 4 as the target.
        /// </summary>
        private void E4Diss_OnDrop(object sender, DragEventArgs e)
        {
            if (!IsVisible) return;
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9') return;
            var s = dragText[0];
            var refElectrode = Convert.ToInt16(s.ToString());
            var entryFound = false;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;
            if (refElectrode == 4)
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == refElectrode && x[1] != 0))
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[1] == 4))
                return;

            for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
            {
                if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] != 4)
                    continue;
                entryFound = true;
                selectedKineticSizingAssay.ElectrodeNrDiss[i][1] = refElectrode;
                selectedKineticSizingAssay.Electrode4Diss = new[] { 4, refElectrode };
            }

            // Example: with an empty list, dropping 6 onto 4 adds {4, 6};
            // SetElectrodeAsReferenceDiss(6) appends {0, 6} and finds no {6, x} to remove, giving
            // [{4, 6}, {0, 6}].
            if (!entryFound)
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 4, refElectrode });
                selectedKineticSizingAssay.Electrode4Diss = new[] { 4, refElectrode };
            }

            SetElectrodeAsReferenceDiss(selectedKineticSizingAssay, refElectrode);
            selectedKineticSizingAssay.ElectrodeNrDiss = new List<int[]>(selectedKineticSizingAssay.ElectrodeNrDiss);
        }

        /// <summary>
        /// Same rules as E1Diss_OnDrop, with spot 5 as the target.
        /// </summary>
        private void E5Diss_OnDrop(object sender, DragEventArgs e)
        {
            if (!IsVisible) return;
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9') return;
            var s = dragText[0];
            var refElectrode = Convert.ToInt16(s.ToString());
            var entryFound = false;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;
            if (refElectrode == 5)
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == refElectrode && x[1] != 0))
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[1] == 5))
                return;

            // Example: with [{5, 2}, {0, 2}], dropping 3 onto 5 turns {5, 2} into {5, 3} and then
            // appends {0, 3}, giving [{5, 3}, {0, 2}, {0, 3}]; the older {0, 2} marker is left in
            // place by this handler.
            for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
            {
                if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] != 5)
                    continue;

                entryFound = true;
                selectedKineticSizingAssay.ElectrodeNrDiss[i][1] = refElectrode;
                selectedKineticSizingAssay.Electrode5Diss = new[] { 5, refElectrode };
            }

            if (!entryFound)
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 5, refElectrode });
                selectedKineticSizingAssay.Electrode5Diss = new[] { 5, refElectrode };
            }

            SetElectrodeAsReferenceDiss(selectedKineticSizingAssay, refElectrode);
            selectedKineticSizingAssay.ElectrodeNrDiss = new List<int[]>(selectedKineticSizingAssay.ElectrodeNrDiss);
        }

        /// <summary>
        /// Same rules as E1Diss_OnDrop, with spot 6 as the target.
        /// </summary>
        private void E6Diss_OnDrop(object sender, DragEventArgs e)
        {
            if (!IsVisible) return;
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9') return;
            var s = dragText[0];
            var refElectrode = Convert.ToInt16(s.ToString());
            var entryFound = false;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissociationKineticAssay;
            if (refElectrode == 6)
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[0] == refElectrode && x[1] != 0))
                return;
            if (selectedKineticSizingAssay.ElectrodeNrDiss.Any(x => x[1] == 6))
                return;

            for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrDiss.Count; i++)
            {
                if (selectedKineticSizingAssay.ElectrodeNrDiss[i][0] != 6)
                    continue;
                entryFound = true;
                selectedKineticSizingAssay.ElectrodeNrDiss[i][1] = refElectrode;
                selectedKineticSizingAssay.Electrode6Diss = new[] { 6, refElectrode };
            }

            if (!entryFound)
            {
                selectedKineticSizingAssay.ElectrodeNrDiss.Add(new[] { 6, refElectrode });
                selectedKineticSizingAssay.Electrode6Diss = new[] { 6, refElectrode };
            }

            // Called with the parsed value as it is; the switch inside has a case only for spots 1
            // to 6.
            SetElectrodeAsReferenceDiss(selectedKineticSizingAssay, refElectrode);
            selectedKineticSizingAssay.ElectrodeNrDiss = new List<int[]>(selectedKineticSizingAssay.ElectrodeNrDiss);
        }

        /// <summary>
        /// Sizing selection works like dissociation selection (several spots, and the last can be
        /// removed), but on ElectrodeNrSize and the ...Size properties of
        /// SelectedKineticSizingAssay itself. Afterwards UpdateIsSizing may switch sizing off and
        /// recalculates the plots, and the run time is recomputed for the selected chip. Both
        /// happen after every visible click, whichever branch ran.
        /// </summary>
        private void e1Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(E1SizeButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrSize.Add(new[] { 1, 0 });
                selectedKineticSizingAssay.Electrode1Size = new[] { 1, 0 };
            }
            else if (Equals(E1SizeButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E1SizeButton.Background, Brushes.Orange) || Equals(E1SizeButton.Background, Brushes.CornflowerBlue))
            {
                // Example: [{1, 0}] → the entry is removed and the list is empty, so
                // UpdateIsSizing below sets IsSizing to false.
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrSize[i][0] == 1)
                        selectedKineticSizingAssay.ElectrodeNrSize.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 1))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 1))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrSize)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 1)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrSize.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode1Size = new[] { 0, 0 };
            }

            // Runs before the run time call, so GetRunTimeKinetics receives the assay with
            // IsSizing already updated.
            UpdateIsSizing();

            var chip = MainViewModel.VMProject.ProjectSelection.SelectedChip;
            // The chip and the whole project selection are passed along with the assay, so the run
            // time depends on more than the assay's own settings.
            HelperForRunTime.GetRunTimeKinetics(selectedKineticSizingAssay, chip, MainViewModel.VMProject.ProjectSelection);
        }

        /// <summary>
        /// Same multi-spot toggle as e1Size_OnClick, for spot 2.
        /// </summary>
        private void e2Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // Adding never changes IsSizing; UpdateIsSizing only clears it when the list is empty.
            if (Equals(E2SizeButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrSize.Add(new[] { 2, 0 });
                selectedKineticSizingAssay.Electrode2Size = new[] { 2, 0 };
            }
            else if (Equals(E2SizeButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E2SizeButton.Background, Brushes.Orange) || Equals(E2SizeButton.Background, Brushes.CornflowerBlue))
            {
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrSize[i][0] == 2)
                        selectedKineticSizingAssay.ElectrodeNrSize.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 2))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 2))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrSize)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 2)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrSize.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode2Size = new[] { 0, 0 };
            }

            UpdateIsSizing();

            var chip = MainViewModel.VMProject.ProjectSelection.SelectedChip;
            HelperForRunTime.GetRunTimeKinetics(selectedKineticSizingAssay, chip, MainViewModel.VMProject.ProjectSelection);
        }

        /// <summary>
        /// Same multi-spot toggle as e1Size_OnClick, for spot 3.
        /// </summary>
        private void e3Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(E3SizeButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrSize.Add(new[] { 3, 0 });
                selectedKineticSizingAssay.Electrode3Size = new[] { 3, 0 };
            }
            else if (Equals(E3SizeButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E3SizeButton.Background, Brushes.Orange) || Equals(E3SizeButton.Background, Brushes.CornflowerBlue))
            {
                // Example: [{2, 0}, {3, 0}] with spot 3 clicked → at i = 0 the entry is spot 2 and
                // nothing refers to 3; at i = 1 {3, 0} is removed, leaving [{2, 0}], so IsSizing
                // is kept.
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrSize[i][0] == 3)
                        selectedKineticSizingAssay.ElectrodeNrSize.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 3))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 3))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrSize)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 3)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrSize.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode3Size = new[] { 0, 0 };
            }

            UpdateIsSizing();

            var chip = MainViewModel.VMProject.ProjectSelection.SelectedChip;
            HelperForRunTime.GetRunTimeKinetics(selectedKineticSizingAssay, chip, MainViewModel.VMProject.ProjectSelection);
        }

        /// <summary>
        /// Same multi-spot toggle as e1Size_OnClick, for spot 4.
        /// </summary>
        private void e4Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(E4SizeButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrSize.Add(new[] { 4, 0 });
                selectedKineticSizingAssay.Electrode4Size = new[] { 4, 0 };
            }
            else if (Equals(E4SizeButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E4SizeButton.Background, Brushes.Orange) || Equals(E4SizeButton.Background, Brushes.CornflowerBlue))
            {
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrSize[i][0] == 4)
                        selectedKineticSizingAssay.ElectrodeNrSize.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 4))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 4))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrSize)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 4)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrSize.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode4Size = new[] { 0, 0 };
            }

            // Also recalculates the ligand time plots through UpdateIsSizing before the run time
            // is recomputed.
            UpdateIsSizing();

            var chip = MainViewModel.VMProject.ProjectSelection.SelectedChip;
            HelperForRunTime.GetRunTimeKinetics(selectedKineticSizingAssay, chip, MainViewModel.VMProject.ProjectSelection);
        }

        /// <summary>
        /// Same multi-spot toggle as e1Size_OnClick, for spot 5.
        /// </summary>
        private void e5Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(E5SizeButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrSize.Add(new[] { 5, 0 });
                selectedKineticSizingAssay.Electrode5Size = new[] { 5, 0 };
            }
            else if (Equals(E5SizeButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E5SizeButton.Background, Brushes.Orange) || Equals(E5SizeButton.Background, Brushes.CornflowerBlue))
            {
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrSize[i][0] == 5)
                        selectedKineticSizingAssay.ElectrodeNrSize.RemoveAt(i);

                    if (selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 5))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 5))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrSize)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 5)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrSize.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode5Size = new[] { 0, 0 };
            }

            UpdateIsSizing();

            var chip = MainViewModel.VMProject.ProjectSelection.SelectedChip;
            HelperForRunTime.GetRunTimeKinetics(selectedKineticSizingAssay, chip, MainViewModel.VMProject.ProjectSelection);
        }

        /// <summary>
        /// Same multi-spot toggle as e1Size_OnClick, for spot 6.
        /// </summary>
        private void e6Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (Equals(E6SizeButton.Background, Brushes.White))
            {
                selectedKineticSizingAssay.ElectrodeNrSize.Add(new[] { 6, 0 });
                selectedKineticSizingAssay.Electrode6Size = new[] { 6, 0 };
            }
            else if (Equals(E6SizeButton.Background.ToString(), new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E6SizeButton.Background, Brushes.Orange) || Equals(E6SizeButton.Background, Brushes.CornflowerBlue))
            {
                for (var i = 0; i < selectedKineticSizingAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedKineticSizingAssay.ElectrodeNrSize[i][0] == 6)
                        selectedKineticSizingAssay.ElectrodeNrSize.RemoveAt(i);
                    if (selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 6))
                        continue;
                    if (!selectedKineticSizingAssay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 6))
                        continue;

                    foreach (var electrodeNr in selectedKineticSizingAssay.ElectrodeNrSize)
                    {
                        if (electrodeNr[0] != 0 || electrodeNr[1] != 6)
                            continue;

                        selectedKineticSizingAssay.ElectrodeNrSize.Remove(electrodeNr);
                        break;
                    }
                }

                selectedKineticSizingAssay.Electrode6Size = new[] { 0, 0 };
            }

            UpdateIsSizing();

            var chip = MainViewModel.VMProject.ProjectSelection.SelectedChip;
            HelperForRunTime.GetRunTimeKinetics(selectedKineticSizingAssay, chip, MainViewModel.VMProject.ProjectSelection);
        }

        /// <summary>
        /// Turns spot R into a reference. The ...Diss property for R becomes {0, R}, a {0, R}
        /// marker is appended unless one already exists, and the first entry whose slot 0 is R (R's
        /// own measurement entry) is removed. Only the first matching entry is removed. A
        /// referenceElectrode outside 1 to 6 matches no case and changes nothing.
        /// </summary>
        private void SetElectrodeAsReferenceDiss(KineticSizingAssay assay, int referenceElectrode)
        {
            switch (referenceElectrode)
            {
                case 1:
                    assay.Electrode1Diss = new[] { 0, 1 };

                    // The Any check keeps the list from getting a second {0, 1} marker when spot 1
                    // is already a reference.
                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 1))
                        assay.ElectrodeNrDiss.Add(assay.Electrode1Diss);

                    // The loop breaks right after the Remove, because a List<T> enumerator throws
                    // once the list has changed.
                    foreach (var assayRef in assay.ElectrodeNrDiss)
                    {
                        if (assayRef[0] != 1)
                            continue;

                        assay.ElectrodeNrDiss.Remove(assayRef);
                        break;
                    }

                    break;
                // Same three steps for spot 2: set the property, add the marker if missing, drop
                // the first {2, x} entry.
                case 2:
                    assay.Electrode2Diss = new[] { 0, 2 };

                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 2))
                        assay.ElectrodeNrDiss.Add(assay.Electrode2Diss);

                    foreach (var assayRef in assay.ElectrodeNrDiss)
                    {
                        if (assayRef[0] != 2)
                            continue;

                        assay.ElectrodeNrDiss.Remove(assayRef);
                        break;
                    }

                    break;
                // Same three steps for spot 3.
                case 3:
                    assay.Electrode3Diss = new[] { 0, 3 };

                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 3))
                        assay.ElectrodeNrDiss.Add(assay.Electrode3Diss);

                    foreach (var assayRef in assay.ElectrodeNrDiss)
                    {
                        if (assayRef[0] != 3)
                            continue;

                        assay.ElectrodeNrDiss.Remove(assayRef);
                        break;
                    }

                    break;
                // Same three steps for spot 4.
                case 4:
                    assay.Electrode4Diss = new[] { 0, 4 };

                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 4))
                        assay.ElectrodeNrDiss.Add(assay.Electrode4Diss);

                    foreach (var assayRef in assay.ElectrodeNrDiss)
                    {
                        if (assayRef[0] != 4)
                            continue;

                        assay.ElectrodeNrDiss.Remove(assayRef);
                        break;
                    }

                    break;
                // Same three steps for spot 5.
                case 5:
                    assay.Electrode5Diss = new[] { 0, 5 };

                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 5))
                        assay.ElectrodeNrDiss.Add(assay.Electrode5Diss);

                    foreach (var assayRef in assay.ElectrodeNrDiss)
                    {
                        if (assayRef[0] != 5)
                            continue;

                        assay.ElectrodeNrDiss.Remove(assayRef);
                        break;
                    }

                    break;
                // Same three steps for spot 6.
                case 6:
                    assay.Electrode6Diss = new[] { 0, 6 };

                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 6))
                        assay.ElectrodeNrDiss.Add(assay.Electrode6Diss);

                    foreach (var assayRef in assay.ElectrodeNrDiss)
                    {
                        if (assayRef[0] != 6)
                            continue;

                        assay.ElectrodeNrDiss.Remove(assayRef);
                        break;
                    }

                    break;
            }
        }
        
        /// <summary>
        /// Shows a fixed note on selecting several dissociation spots in a modal ModernDialog with
        /// one OK button. It changes no state and, unlike the selection handlers, has no visibility
        /// check.
        /// </summary>
        private void ShowInfoDissocElectrodes(object sender, RoutedEventArgs e)
        {
            const string message = "If you select more than one electrode, the marked electrodes \nwill be measured consecutively for 5 seconds each. Only use \n" +
                                   "this setting if the dissociation time is more than 30 minutes.";
            const string title = "Info";
            const string okBtn = "OK";

            ModernDialog.ShowMessage(message, title, okBtn);
        }

        /// <summary>
        /// Shows a fixed explanation of the two regeneration modes in a modal dialog; no state is
        /// read or changed.
        /// </summary>
        private void ShowInfoTextRegenerationModes(object sender, RoutedEventArgs e)
        {
            const string message = "Regeneration between injections means that analyte\n" +
                                   "and ligand are removed of the surface by a pH 13\n"+
                                    "solution and the surface is loaded with fresh ligand\n" +
                                    "prior to each anlyte injection.\n\n" +
                                    "No regeneration between injections means that the\n" +
                                    "analyte is injected with increasing concentrations\n" +
                                    "without removal of analyte and ligand. Less ligand is\n" +
                                    "needed.";
            const string title = "Info";
            const string okBtn = "OK";

            ModernDialog.ShowMessage(message, title, okBtn);
        }

        /// <summary>
        /// Recomputes run time when the regeneration mode changes, but only when the generic
        /// selected assay exists and is a kinetic sizing file. The kinetic sizing object is found
        /// by Name in KineticSizingAssayCollection rather than taken from
        /// SelectedKineticSizingAssay. First throws InvalidOperationException when no entry has
        /// that name, and with duplicate names the first one wins.
        /// </summary>
        private void RegenerationModeSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsVisible)
                return;

            var selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            if (selectedAssay != null && selectedAssay.Type == FileType.KineticSizingFile)
            {
                var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == selectedAssay.Name);
                HelperForRunTime.GetRunTimeKinetics(selectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);

                // For a "Sandwich Format" kit the run time of the assay directly before it in
                // AssayCollection is also recomputed. That works only if the previous assay is a
                // kinetic sizing assay.
                if (selectedAssay.Type == FileType.KineticSizingFile && MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == selectedAssay.Name).SelectedKit == "Sandwich Format")
                {
                    // Position in AssayCollection, not in KineticSizingAssayCollection, decides
                    // which assay counts as the previous one; that assay is then matched back to
                    // its kinetic sizing entry by Name.
                    var assayIndex = MainViewModel.VMProject.ProjectSelection.AssayCollection.IndexOf(selectedAssay);
                    var previousAssay = MainViewModel.VMProject.ProjectSelection.AssayCollection[assayIndex - 1];
                    
                    if (previousAssay.Type == FileType.KineticSizingFile)
                    {
                        var previousSelectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == previousAssay.Name);
                        HelperForRunTime.GetRunTimeKinetics(previousSelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                    }
                }
            }
        }
        
        /// <summary>
        /// When sizing is on, SelectedFPS is "No" and no sizing spot is chosen, spots 2 and 4 are
        /// set as the default. Only slot 0 of Electrode2Size and Electrode4Size is written in
        /// place, so slot 1 keeps its value, and those same array objects are added to the list, so
        /// a list entry and its property share one array. Example: with both properties at {0, 0},
        /// the list becomes [{2, 0}, {4, 0}].
        /// </summary>
        private void SizeModeSlider_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;

            var ksa = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            // The empty-list test means existing sizing spots are never replaced by the defaults.
            if (ksa.IsSizing && ksa.SelectedFPS == "No" && !ksa.ElectrodeNrSize.Any())
            {
                ksa.ElectrodeNrSize.Clear();
                ksa.Electrode2Size[0] = 2;
                ksa.ElectrodeNrSize.Add(ksa.Electrode2Size);
                ksa.Electrode4Size[0] = 4;
                ksa.ElectrodeNrSize.Add(ksa.Electrode4Size);
                // A new list instance goes through the ElectrodeNrSize setter; the Add calls above
                // only edited the old list. No run time recalculation follows here.
                ksa.ElectrodeNrSize = new List<int[]>(ksa.ElectrodeNrSize);
            }
        }

        /// <summary>
        /// Same default seeding as SizeModeSlider_OnMouseLeftButtonUp; its signature takes
        /// DragCompletedEventArgs, the argument type raised when a thumb drag ends.
        /// </summary>
        private void SizeModeSlider_OnDragLeave(object sender, DragCompletedEventArgs dragCompletedEventArgs)
        {
            if (!IsVisible) return;

            var ksa = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            if (ksa.IsSizing && ksa.SelectedFPS == "No" && !ksa.ElectrodeNrSize.Any())
            {
                ksa.ElectrodeNrSize.Clear();
                ksa.Electrode2Size[0] = 2;
                ksa.ElectrodeNrSize.Add(ksa.Electrode2Size);
                ksa.Electrode4Size[0] = 4;
                ksa.ElectrodeNrSize.Add(ksa.Electrode4Size);
                ksa.ElectrodeNrSize = new List<int[]>(ksa.ElectrodeNrSize);
            }
        }

        /// <summary>
        /// Shows a fixed explanation of stopped flow measurements and size analysis in a modal
        /// dialog; nothing is read or changed.
        /// </summary>
        private void ShowInfoTextAnalysisModes(object sender, RoutedEventArgs e)
        {
            const string message = "Stopped flow measurements are additional measurements that are performed \nafter each analyte concentration on each of the selected spots.\n" +
                                   "They can be used for an equilibrium binding analysis (titration curve) and\nalso for discrimination of specific from non-specific binding if at least\n" +
                                   "one reference spot is selected.\n\n" +
                                   "For a size analysis,the stopped flow measurements will be performed at 25°C\nand it is required that the running buffer is X40 or X140.\n"+
                                   "Selecting several spots will increase the accuracy of the size analysis but\nwill also increase the measurement time.";
            const string title = "Info";
            const string okBtn = "OK";

            ModernDialog.ShowMessage(message, title, okBtn);
        }

        /// <summary>
        /// After the dissociation mode changes, the ligand time plots are recalculated from the
        /// current IsAssociationOnly. Then IsUsed is set to false on every vial parameter of the
        /// generic selected assay, which must not be null here.
        /// </summary>
        private void DissociationModeSlider_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;

            // Runs before the IsUsed reset. Whether the plots come from the command or the helper
            // depends on IsAuto.
            RecalculateLigandsTimePlots();

            foreach (var item in MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters)
                item.IsUsed = false;
        }
    }
}
