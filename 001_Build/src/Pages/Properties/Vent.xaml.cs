/*
 * Code-behind for a control that edits the selected vent assay. Before the bindings are built, the
 * typed vent selection is pointed at the selected assay. Each checkbox toggle while the control is
 * visible refreshes the plot and autosampler, records an undo step for the reset or passivate
 * surface flags, and then recomputes the total time. Mouse handlers store each control's current
 * value under its name.
 */
namespace Build.Pages.Properties
{
  using System.Collections.Generic;
  using System.Windows.Controls;
  using Build.Common;
  using Build.Common.PropertyClasses.Project.Vent;
  using Build.ViewModel;

  /// <summary>
  /// Interaction logic for Vent.xaml
  /// </summary>
  public partial class Vent : UserControl
  {
    /// <summary>
    /// Maps a control name to the value it held when last hovered; a repeated name overwrites the
    /// earlier value.
    /// </summary>
    private readonly Dictionary<string, string> _oldValues;
    private string _controlName;

    public Vent()
    {
      // The page edits the selected assay: the typed selection that its bindings use follows it,
      // since loading or pasting an assay is all that sets it otherwise.
      var ventAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay as VentAssay;
      // The as cast gives null for a null or non-vent assay, so the typed selection keeps its
      // earlier value.
      if (ventAssay != null)
      {
        MainViewModel.VMProject.ProjectSelection.SelectedVentAssay = ventAssay;
      }
      InitializeComponent();

      _oldValues = new Dictionary<string, string>();
    }

    private void SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
    {
      // While the control is hidden, toggles add no undo step and trigger no recalculation.
      if (!IsVisible)
      {
        return;
      }

      MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerVent.Execute(MainViewModel.VMProject.ProjectSelection.SelectedAssay);

      if ((sender as System.Windows.Controls.CheckBox).Name == "IsResetSurfaceCheckBox")
      {
        // A toggle flips the flag, so the negated checked state is recorded as the previous value.
        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "IsResetSurface", (sender as System.Windows.Controls.CheckBox).IsChecked.ToString(), "bool", (!(sender as System.Windows.Controls.CheckBox).IsChecked).ToString());
      }
      else if ((sender as System.Windows.Controls.CheckBox).Name == "IsPassivateSurfaceCheckBox")
      {
        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "IsPassivateSurface", (sender as System.Windows.Controls.CheckBox).IsChecked.ToString(), "bool", (!(sender as System.Windows.Controls.CheckBox).IsChecked).ToString());
      }

      MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
    }

    /// <summary>
    /// Remembers the old value of the control under the mouse
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void GetOldValue(object sender, System.Windows.Input.MouseEventArgs e)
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
  }
}
