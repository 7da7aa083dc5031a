/*
 * Removes the selected vial-parameter row from the selected assay and undoes its marks on the
 * autosampler rack. Execute reads all its state through the static
 * MainViewModel.VMProject.ProjectSelection, so the command needs no constructor arguments. It
 * passes each listed position of either the 48-position or the 96-position dictionary to
 * DeleteVialTableItem, which clears or reduces the vials that match the selected row. It then
 * replaces that dictionary with a copy, removes the row from VialParameters and recomputes the
 * assay's totals from the rows that remain. The clearing must come before the removal, because the
 * matching compares against SelectedVialParameters.
 */
namespace Build.ViewModel.Commands.Project
{
    using Build.Common.Enums;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Has no fields, so each run depends only on the selection state current at that moment.
    /// </summary>
    public class CmdDeleteVialItem : ICommand
    {
        /// <summary>
        /// Always enabled, because Execute itself checks that a vial row is selected and does
        /// nothing when none is.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// If a key lookup throws partway through, the vials already processed stay changed while
        /// the row and the totals are left as they were.
        /// </summary>
        public void Execute(object parameter)
        {
            // Without a selected row there is nothing to match or remove, so the whole method is
            // skipped.
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedVialParameters != null)
            {
                // The flag picks the rack layout. The 48-position keys use upper-case letters, the
                // 96-position dictionary uses lower-case letters, and each branch touches only its
                // own dictionary.
                if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    // Each indexer lookup requires its key to exist, and a missing position throws
                    // KeyNotFoundException. Rows A to C run over columns 1 to 10, giving 30
                    // positions.
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["A10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["B10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["C10"]);

                    // Rows D to F start at column 5, with 6 positions each and 18 in all, which
                    // together with the 30 above covers 48 positions.
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["D5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["D6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["D7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["D8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["D9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["D10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["E5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["E6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["E7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["E8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["E9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["E10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["F5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["F6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["F7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["F8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["F9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData["F10"]);

                    // Setting the property to a new dictionary with the same keys and values gives
                    // it a new reference. Code that reacts to the property being set, or that
                    // compares references, therefore sees a change after the in-place edits above.
                    MainViewModel.VMProject.ProjectSelection.VialsData =
                        new Dictionary<string, Build.Common.PropertyClasses.Project.VialData>(
                            MainViewModel.VMProject.ProjectSelection.VialsData);
                }
                else if (!MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    // Column 15 is checked for rows a to f and columns 14 and 13 for rows a to c.
                    // Columns 12 down to 1 are checked for all rows a to h. That makes 6 + 3 + 3 +
                    // 96 = 108 lookups, and each one must find its key.
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a15"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b15"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c15"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d15"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e15"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f15"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a14"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b14"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c14"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a13"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b13"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c13"]);

                    // From column 12 down to column 1, every column covers rows a to h, with eight
                    // lookups each.
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a12"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b12"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c12"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d12"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e12"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f12"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g12"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h12"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a11"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b11"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c11"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d11"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e11"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f11"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g11"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h11"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g10"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h10"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g9"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h9"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g8"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h8"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g7"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h7"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g6"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h6"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g5"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h5"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g4"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h4"]);

                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g3"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h3"]);
                    
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g2"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h2"]);
                    
                    // Each call changes only the vial it is given, so the order of these calls
                    // does not change the result.
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["a1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["b1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["c1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["d1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["e1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["f1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["g1"]);
                    DeleteVialTableItem(MainViewModel.VMProject.ProjectSelection.VialsData96["h1"]);

                    // The same reference swap as in the 48-position branch, applied to the
                    // 96-position dictionary.
                    MainViewModel.VMProject.ProjectSelection.VialsData96 =
                        new Dictionary<string, Build.Common.PropertyClasses.Project.VialData>(
                            MainViewModel.VMProject.ProjectSelection.VialsData96);
                }

                // The row is removed only after the rack is updated, because DeleteVialTableItem
                // reads sample, type, concentration and volume from SelectedVialParameters.
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters.Remove(
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedVialParameters);

                // The totals are strings. Resetting them to "0" gives the running sums below a
                // zero start and leaves them at "0" when no rows remain.
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.AosTotal = "0";
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.MassTotal = "0";
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotal = "0";
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation = "0";
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation = "0";

                var allVials = MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters;
                // The count is read once, since the loop neither adds nor removes rows.
                var vialParametersItemsLength = allVials.Count;
                // Each pass adds one row's association time, dissociation time, Aos and Mass to
                // the four running totals.
                for (int i = 0; i < vialParametersItemsLength; i++)
                {
                    // The running total is stored as text and parsed back on each pass, so the "0"
                    // format rounds at every step. For example, association times 10.4 and 10.4
                    // first give "10" and then 20.4, written "20". Time values are parsed with the
                    // current culture and written with the invariant culture.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation =
                        (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation) +
                         Convert.ToDouble(allVials[i].TimeAssociation)).ToString("0", CultureInfo.InvariantCulture);
                    // Dissociation times follow the same rule: they are parsed with the current
                    // culture, rounded to a whole number at each step and written with the
                    // invariant culture.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation =
                        (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation) +
                         Convert.ToDouble(allVials[i].TimeDissociation)).ToString("0", CultureInfo.InvariantCulture);
                    // Aos is parsed and written with the invariant culture and kept in scientific
                    // notation with one decimal. For example, a running total of "1.5E-06" plus a
                    // row of "2.26E-06" gives 3.76E-06, written as "3.8E-06".
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.AosTotal =
                        (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AosTotal, CultureInfo.InvariantCulture) +
                         Convert.ToDouble(allVials[i].Aos, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                    // Mass uses the same invariant parsing and one-decimal scientific format as
                    // Aos, and its running total is rounded at each step in the same way.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.MassTotal =
                        (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MassTotal, CultureInfo.InvariantCulture) +
                         Convert.ToDouble(allVials[i].Mass, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                }
                // TimeTotal is computed once, after the loop, from the two already rounded sums.
                // For example, association "120" and dissociation "300" give "420".
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotal =
                    (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalAssociation) +
                     Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.TimeTotalDissociation)).ToString("0",
                         CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Undoes the selected row's mark on one rack vial. A vial matches only when its sample,
        /// type and concentration all equal those of SelectedVialParameters. Any other vial is left
        /// untouched, which is why Execute can pass every position. The branch taken depends on how
        /// many assay names the vial lists.
        /// </summary>
        private void DeleteVialTableItem(Build.Common.PropertyClasses.Project.VialData vialData)
        {
            // Sample and concentration are compared as text, so "1.0" and "1" count as different
            // concentrations.
            if (vialData.ParametersList.Sample == MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedVialParameters.Sample
                && vialData.ParametersList.SelectedType == MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedVialParameters.SelectedType
                && vialData.ParametersList.Concentration
                == MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedVialParameters.Concentration)
            {
                // When the vial lists a single assay, that assay is taken to be the selected one
                // and the vial is reset to an empty, unassigned state. A count of zero goes to the
                // other branch.
                if (vialData.ParametersList.AssaysList.Count == 1)
                {
                    vialData.BorderColor = Brushes.Black;
                    // VialType.None has no case in TypeToColor, so the vial gets the default
                    // colour set at the top of that method.
                    vialData.Color = new SolidColorBrush(TypeToColor(VialType.None));
                    vialData.Tooltip = "";
                    vialData.ParametersList.Sample = "";
                    vialData.ParametersList.Concentration = "";
                    vialData.ParametersList.Volume = "0";
                    vialData.ParametersList.SelectedType = VialType.None;
                    // The name is removed after the fields are cleared, which empties the list
                    // when its one entry is this assay's name.
                    vialData.ParametersList.AssaysList.Remove(MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
                    // Both branches set the same black border and 0.7 opacity, whether or not
                    // other assays still use the vial.
                    vialData.ParametersList.Opacity = 0.7;
                }
                else
                {
                    // Other assays still use the vial, so it keeps its sample, type, concentration
                    // and colour, and only this assay's share is taken away.
                    vialData.BorderColor = Brushes.Black;
                    vialData.ParametersList.Opacity = 0.7;
                    // Volumes are parsed and written with the current culture. For example, a vial
                    // volume of "150" minus the selected row's "50" leaves "100".
                    vialData.ParametersList.Volume =
                        (Convert.ToDouble(vialData.ParametersList.Volume) -
                         Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedVialParameters.Volume)).ToString();
                    // Only this assay's name leaves the list, and the names of the other assays
                    // stay in it.
                    vialData.ParametersList.AssaysList.Remove(MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
                    // The tooltip is rebuilt from the updated volume, for example "Sample:
                    // S1\nConcentration: 5\nVolume: 100\nType: Buffer", with the type written as
                    // the enum member's name.
                    vialData.Tooltip = "Sample: " + vialData.ParametersList.Sample + "\n" + "Concentration: " +
                                       vialData.ParametersList.Concentration + "\n" + "Volume: " + vialData.ParametersList.Volume + "\n" +
                                       "Type: " + vialData.ParametersList.SelectedType;
                }
            }
        }

        /// <summary>
        /// Maps a vial type to its display colour. Each listed type has its own fixed RGB value,
        /// while None and any unlisted value keep the default set first. The reset branch above
        /// calls it with VialType.None.
        /// </summary>
        public Color TypeToColor(VialType vialType)
        {
            var brushColor = Color.FromRgb(255, 255, 255);
            switch (vialType)
            {
                case VialType.Standard:
                    brushColor = Color.FromRgb(243, 117, 3);
                    break;
                case VialType.Buffer:
                    brushColor = Color.FromRgb(215, 55, 60);
                    break;
                case VialType.Injection:
                    brushColor = Color.FromRgb(0, 159, 227);
                    break;
                case VialType.Regeneration:
                    brushColor = Color.FromRgb(112, 173, 71);
                    break;
                case VialType.Ligand:
                    brushColor = Color.FromRgb(0, 0, 0);
                    break;
                case VialType.Dilution:
                    brushColor = Color.FromRgb(0, 83, 138);
                    break;
                case VialType.Wash:
                    brushColor = Color.FromRgb(255, 255, 0);
                    break;
                case VialType.User:
                    brushColor = Color.FromRgb(128, 62, 117);
                    break;
            }

            // The result is a Color value, so callers wrap it in a SolidColorBrush, as the reset
            // branch does.
            return brushColor;
        }


        public event EventHandler CanExecuteChanged;
    }
}
