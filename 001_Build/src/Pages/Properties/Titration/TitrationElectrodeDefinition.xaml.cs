/*
 * Code-behind for a user control that keeps the selected titration assay's ElectrodeNrSize list of
 * two-element int arrays in step with six electrode size buttons and a size-mode slider. Every
 * handler works on the same shared object,
 * MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, and returns at once while the
 * control is not visible. A button handler reads its button's Background to decide between adding
 * an {N, 0} entry for electrode N and removing that electrode's entries, then sets the matching
 * ElectrodeNSize property. The slider handlers seed entries for electrodes 2 and 4 when sizing is
 * on and the list is empty, and one more handler shows a fixed info dialog.
 */
#region

using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Build.Common.PropertyClasses.Project.Titration;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Presentation;

#endregion

namespace Build.Pages.Properties.Titration
{
    /// <summary>
    ///     Interaction logic for TitrationElectrodeDefinition.xaml
    /// </summary>
    public partial class TitrationElectrodeDefinition : UserControl
    {
        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="TitrationElectrodeDefinition" /> class.
        /// </summary>
        public TitrationElectrodeDefinition()
        {
            InitializeComponent();
        }

        #endregion
        /// <summary>
        /// Toggles electrode 1 in the size list, using the button's current Background as the only
        /// state it reads; a background that is neither white nor one of the three listed colours
        /// changes nothing.
        /// </summary>
        private void e1Size_OnClick(object sender, RoutedEventArgs e)
        {
            // While the control is hidden, clicks leave the assay untouched.
            if (!IsVisible) return;

            // All six button handlers and both slider handlers read and write this same assay
            // object, so a change here is seen by the others.
            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            // Brushes.White is a shared brush object, so comparing objects works here; the accent
            // colour check below builds a new SolidColorBrush, which is a different object, so it
            // compares the colour strings from ToString instead.
            if (Equals(E1SizeButton.Background, Brushes.White))
            {
                // The list entry and Electrode1Size receive two separate arrays with equal values,
                // so later writes to one do not show in the other.
                selected.ElectrodeNrSize.Add(new[] {1, 0});
                selected.Electrode1Size = new[] { 1, 0 };
            }else if (Equals(E1SizeButton.Background.ToString(),
                        new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                      Equals(E1SizeButton.Background, Brushes.Orange) ||
                      Equals(E1SizeButton.Background, Brushes.CornflowerBlue))
            {
                // With zero or one entries nothing is removed and Electrode1Size keeps its value,
                // so the last remaining entry cannot be cleared from this button. Example:
                // [{1,0},{2,0}] becomes [{2,0}], while [{1,0}] alone stays as it is.
                if (selected.ElectrodeNrSize.Count > 1)

                {
                    // Count is read again on every pass, so the loop bound shrinks as entries are
                    // removed.
                    for (int i = 0; i < selected.ElectrodeNrSize.Count; i++)
                    {
                        // Entries whose first element is 1 belong to electrode 1 and are removed
                        // by index.
                        if (selected.ElectrodeNrSize[i][0] == 1)
                            selected.ElectrodeNrSize.RemoveAt(i);

                        // This check runs on every pass, not only after a removal, so an entry {0,
                        // 1} is dropped once no entry with a nonzero first element still has 1 in
                        // its second element.
                        if (!selected.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 1))
                        {
                            if (selected.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 1))
                            {
                                // Removing inside a foreach over a List ends the enumeration with
                                // break right after the change, because moving on through a List
                                // after it has been modified throws.
                                foreach (var e1 in selected.ElectrodeNrSize)
                                {
                                    if (e1[0] == 0 && e1[1] == 1)
                                    {
                                        selected.ElectrodeNrSize.Remove(e1); 
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Resets the property to a fresh {0, 0} array once electrode 1's entries are
                    // gone.
                    selected.Electrode1Size = new int[2];
                }
            }
        }

        /// <summary>
        /// Same steps as the electrode 1 handler, with 2 as the electrode number in the added
        /// entry, the removal match and Electrode2Size.
        /// </summary>
        private void e2Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            // Adds {2, 0} to the list and gives Electrode2Size its own separate {2, 0} array.
            if (Equals(E2SizeButton.Background, Brushes.White))
            {
                selected.ElectrodeNrSize.Add(new[] { 2, 0 });
                selected.Electrode2Size = new[] { 2, 0 };
            }
            else if (Equals(E2SizeButton.Background.ToString(),
                        new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E2SizeButton.Background, Brushes.Orange) ||
                     Equals(E2SizeButton.Background, Brushes.CornflowerBlue))
            {
                // As for electrode 1, a list of one entry or none is left unchanged.
                if (selected.ElectrodeNrSize.Count > 1)

                {
                    for (int i = 0; i < selected.ElectrodeNrSize.Count; i++)
                    {
                        if (selected.ElectrodeNrSize[i][0] == 2)
                            selected.ElectrodeNrSize.RemoveAt(i);

                        // As in the electrode 1 handler, the marker {0, 2} is removed only when no
                        // measured electrode still uses 2 as its reference.
                        if (!selected.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 2))
                        {
                            if (selected.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 2))
                            {
                                foreach (var e1 in selected.ElectrodeNrSize)
                                {
                                    if (e1[0] == 0 && e1[1] == 2)
                                    {
                                        selected.ElectrodeNrSize.Remove(e1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Electrode2Size becomes {0, 0}; the slider handlers later write 2 back into
                    // its first element if they seed the list.
                    selected.Electrode2Size = new int[2];
                }
            }
        }

        /// <summary>
        /// Same steps as the electrode 1 handler, with 3 in place of 1.
        /// </summary>
        private void e3Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            if (Equals(E3SizeButton.Background, Brushes.White))
            {
                selected.ElectrodeNrSize.Add(new[] { 3, 0 });
                selected.Electrode3Size = new[] { 3, 0 };
            }
            else if (Equals(E3SizeButton.Background.ToString(),
                        new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E3SizeButton.Background, Brushes.Orange) ||
                     Equals(E3SizeButton.Background, Brushes.CornflowerBlue))
            {
                // With a single entry or none, neither the list nor Electrode3Size changes.
                if (selected.ElectrodeNrSize.Count > 1)

                {
                    for (int i = 0; i < selected.ElectrodeNrSize.Count; i++)
                    {
                        if (selected.ElectrodeNrSize[i][0] == 3)
                            selected.ElectrodeNrSize.RemoveAt(i);

                        // An entry {0, 3} is kept while any entry with a nonzero first element
                        // still has 3 in its second element.
                        if (!selected.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 3))
                        {
                            if (selected.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 3))
                            {
                                foreach (var e1 in selected.ElectrodeNrSize)
                                {
                                    if (e1[0] == 0 && e1[1] == 3)
                                    {
                                        selected.ElectrodeNrSize.Remove(e1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    selected.Electrode3Size = new int[2];
                }
            }
        }

        /// <summary>
        /// Same steps as the electrode 1 handler, with 4 in place of 1.
        /// </summary>
        private void e4Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            if (Equals(E4SizeButton.Background, Brushes.White))
            {
                selected.ElectrodeNrSize.Add(new[] { 4, 0 });
                selected.Electrode4Size = new[] { 4, 0 };
            }
            else if (Equals(E4SizeButton.Background.ToString(),
                        new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E4SizeButton.Background, Brushes.Orange) ||
                     Equals(E4SizeButton.Background, Brushes.CornflowerBlue))
            {
                // A list of one entry or none is left as it is.
                if (selected.ElectrodeNrSize.Count > 1)

                {
                    for (int i = 0; i < selected.ElectrodeNrSize.Count; i++)
                    {
                        if (selected.ElectrodeNrSize[i][0] == 4)
                            selected.ElectrodeNrSize.RemoveAt(i);

                        if (!selected.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 4))
                        {
                            if (selected.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 4))
                            {
                                foreach (var e1 in selected.ElectrodeNrSize)
                                {
                                    if (e1[0] == 0 && e1[1] == 4)
                                    {
                                        selected.ElectrodeNrSize.Remove(e1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Electrode4Size becomes {0, 0}; the slider handlers write 4 back into its
                    // first element when they seed the list.
                    selected.Electrode4Size = new int[2];
                }
            }
        }

        /// <summary>
        /// Same steps as the electrode 1 handler, with 5 in place of 1.
        /// </summary>
        private void e5Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            if (Equals(E5SizeButton.Background, Brushes.White))
            {
                selected.ElectrodeNrSize.Add(new[] { 5, 0 });
                selected.Electrode5Size = new[] { 5, 0 };
            }
            else if (Equals(E5SizeButton.Background.ToString(),
                        new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E5SizeButton.Background, Brushes.Orange) ||
                     Equals(E5SizeButton.Background, Brushes.CornflowerBlue))
            {
                // With one entry or none, nothing is removed.
                if (selected.ElectrodeNrSize.Count > 1)

                {
                    for (int i = 0; i < selected.ElectrodeNrSize.Count; i++)
                    {
                        if (selected.ElectrodeNrSize[i][0] == 5)
                            selected.ElectrodeNrSize.RemoveAt(i);

                        if (!selected.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 5))
                        {
                            if (selected.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 5))
                            {
                                foreach (var e1 in selected.ElectrodeNrSize)
                                {
                                    if (e1[0] == 0 && e1[1] == 5)
                                    {
                                        selected.ElectrodeNrSize.Remove(e1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    selected.Electrode5Size = new int[2];
                }
            }
        }

        /// <summary>
        /// Same steps as the electrode 1 handler, with 6 in place of 1.
        /// </summary>
        private void e6Size_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;

            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            if (Equals(E6SizeButton.Background, Brushes.White))
            {
                selected.ElectrodeNrSize.Add(new[] { 6, 0 });
                selected.Electrode6Size = new[] { 6, 0 };
            }
            else if (Equals(E6SizeButton.Background.ToString(),
                        new SolidColorBrush(AppearanceManager.Current.AccentColor).ToString()) ||
                     Equals(E6SizeButton.Background, Brushes.Orange) ||
                     Equals(E6SizeButton.Background, Brushes.CornflowerBlue))
            {
                // A list of one entry or none stays unchanged, as in the other handlers.
                if (selected.ElectrodeNrSize.Count > 1)

                {
                    for (int i = 0; i < selected.ElectrodeNrSize.Count; i++)
                    {
                        if (selected.ElectrodeNrSize[i][0] == 6)
                            selected.ElectrodeNrSize.RemoveAt(i);

                        if (!selected.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == 6))
                        {
                            if (selected.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 6))
                            {
                                foreach (var e1 in selected.ElectrodeNrSize)
                                {
                                    if (e1[0] == 0 && e1[1] == 6)
                                    {
                                        selected.ElectrodeNrSize.Remove(e1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Resets Electrode6Size to {0, 0} after electrode 6's entries have been
                    // removed.
                    selected.Electrode6Size = new int[2];
                }
            }
        }

        /// <summary>
        /// Shows the info text analysis modes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ShowInfoTextAnalysisModes(object sender, RoutedEventArgs e)
        {
            // Each piece ends with a newline so the dialog breaks lines there; the double newline
            // after the fifth piece starts a second paragraph.
            const string textp1 = "Equilibrium analysis means that an additional measurement is performed \n";
            const string textp2 = "on each of the selected spots after each analyte concentration. \n";
            const string textp3 = "These stopped flow measurements can be used for an equilibrium binding analysis\n";
            const string textp4 = "and also to discriminate specific from non-specific binding \n";
            const string textp5 = "if at least one reference spot is selected.\n\n";
            const string textp6 = "For a size analysis,the stopped flow measurements will be performed at 25°C \n";
            const string textp7 = "and it is required that the running buffer is X40 or X140.\n";
            const string textp8 = "Selecting several spots will increase the accuracy of the size analysis\n";
            const string textp9 = "but will also increase the measurement time.";

            const string caption = "Info";
            const string buttonLabel = "OK";

            // Joins the nine pieces in order and shows them in a modal ModernDialog with the
            // caption "Info" and a single OK button.
            ModernDialog.ShowMessage(textp1 + textp2 + textp3 + textp4 + textp5 + textp6 + textp7 + textp8 + textp9, caption, buttonLabel);
        }

        /// <summary>
        /// When the mouse button is released on the size-mode slider, seeds the size list with
        /// electrodes 2 and 4, but only if sizing is on, SelectedFPS is exactly "No" and the list
        /// is empty.
        /// </summary>
        private void SizeModeSlider_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;
            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            
            // The empty-list condition means an existing selection is never overwritten; the Clear
            // below therefore runs only on a list that is already empty.
            if (selected.IsSizing && selected.SelectedFPS == "No" && !selected.ElectrodeNrSize.Any())
            {
                selected.ElectrodeNrSize.Clear();
                // Writes into the existing Electrode2Size array, so a reset {0, 0} array becomes
                // {2, 0}; the property must hold an array of at least one element.
                selected.Electrode2Size[0] = 2;
                // The property's own array goes into the list, so list entry and property share
                // one array, unlike the button handlers, which store separate arrays.
                selected.ElectrodeNrSize.Add(selected.Electrode2Size);
                selected.Electrode4Size[0] = 4;
                selected.ElectrodeNrSize.Add(selected.Electrode4Size);
                // Reassigns the property with a new List holding the same arrays, so its setter
                // runs with a different list instance.
                selected.ElectrodeNrSize = new System.Collections.Generic.List<int[]>(selected.ElectrodeNrSize);
            }
        }

        /// <summary>
        /// Runs the same check and seeding as the mouse-up handler, but from an event with
        /// DragCompletedEventArgs, raised when a thumb drag ends.
        /// </summary>
        private void SizeModeSlider_OnDragLeave(object sender, DragCompletedEventArgs dragCompletedEventArgs)
        {
            if (!IsVisible) return;
            var selected = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            // The conditions match the mouse-up handler, so whichever of the two runs first seeds
            // the list and the other finds it non-empty and does nothing.
            if (selected.IsSizing && selected.SelectedFPS == "No" && !selected.ElectrodeNrSize.Any())
            {
                selected.ElectrodeNrSize.Clear();
                selected.Electrode2Size[0] = 2;
                selected.ElectrodeNrSize.Add(selected.Electrode2Size);
                selected.Electrode4Size[0] = 4;
                selected.ElectrodeNrSize.Add(selected.Electrode4Size);
                selected.ElectrodeNrSize = new System.Collections.Generic.List<int[]>(selected.ElectrodeNrSize);
            }
        }
    }
}
