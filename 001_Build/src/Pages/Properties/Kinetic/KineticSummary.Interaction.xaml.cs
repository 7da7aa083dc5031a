/*
 * Handles user edits on the kinetic assay summary page and turns them into updates on the matching
 * KineticAssay, plus undo/redo entries. Most handlers resolve the assay by finding the
 * KineticAssayCollection entry whose Name equals the selected assay's Name. When
 * IsPrimaryInteraction is false, several handlers act on that assay's SecondaryKineticAssay
 * instead. Undo depends on call order: mouse-enter handlers snapshot a control's value into
 * _oldValues (or the electrode, affinity and manual-value fields) before the edit. Change handlers
 * then record an entry only if such a snapshot exists. InteractionIndex links the tab control to
 * the assay: 0 for non-capture kits, 1 for primary and 2 for secondary interaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Controls;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.Kinetic
{
  public partial class KineticSummary
  {
    #region Methods

    /// <summary>
    /// Marking the original event handled stops the chart from consuming the wheel. A fresh args
    /// object, re-raised on the parent, lets the scroll reach the enclosing container, so wheeling
    /// over the chart scrolls the page instead of being swallowed.
    /// </summary>
    private void LigandsTimeChartAssociationDissociation_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      e.Handled = true;
      var eNew = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
      {
        RoutedEvent = MouseWheelEvent,
        Source = sender
      };

      // The sender must be a Control for this cast. If its logical Parent is not a UIElement, for
      // example null, the wheel event ends here, already handled.
      if (!(((Control)sender).Parent is UIElement eltParent)) return;

      eltParent.RaiseEvent(eNew);
    }

    private void ShowInfoTextCapture(object sender, RoutedEventArgs e)
    {
      var textColor = "Select \"Conjugate Hybridization\" if your Ligand (molecule to be immobilized) is covalently attached to a complementary nanolever (cNL). "
                      + "This includes DNA overhangs designed as targets for DNA-binding proteins which are attached to a cNL."
                      + "\n\nSelect \"His-tag Capture\" if you want to immobilize a His-tagged Protein and are using the NTA Kit."
                      + "\n\nSelect \"Biotin-tag Capture\" if you want to immobilize a Biotin-tagged Protein and are using the Biotin Kit."
                      + "\n\nSelect \"Streptavidin-tag Capture\" if you want to immobilize a Streptavidin-tagged Protein and are using the Streptavidin Kit."
                      + "\n\nSelect \"GFP Capture\" if you want to immobilize a GFP-tagged Protein and are using the GFP binding protein Kit."
                      + "\n\nSelect \"GST Capture\" if you want to immobilize a GST-tagged Protein and are using the GST binding protein Kit."
                      + "\n\nSelect \"Sandwich Format\" if you want to immobilize a cNL (with attached Ligand), and immobilize an additional molecule (Primary) before the main kinetics measurement (Secondary).";
      // The message is fixed text and does not depend on the current assay or chip.
      ModernDialog.ShowMessage(textColor, "Info", MessageBoxButton.OK);
    }

    #region Molecular Weight

    /// <summary>
    /// Only AssayManager1D assays are processed here. For them the typed text is parsed, the
    /// display may be reformatted, the total time is recomputed, and an undo entry may be recorded.
    /// </summary>
    private void MolecularWeightLigand_OnLostFocus(object sender, RoutedEventArgs e)
    {
      Assay assay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
      if (assay == null) return;

      // If Assay Manager (prestage)
      if (assay.Type == FileType.AssayManager1D)
      {
        // When the typed text parses to at least 0.001, the box is overwritten with the assay's
        // stored MolecularWeightLigand, formatted with its unit. Text that parses below 0.001 is
        // left exactly as typed.
        if (new MolecularWeightData
        {
          MolecularWeightWithUnit = ((RadMaskedTextInput)e.Source).Text
        }.MolecularWeight >= 0.001)
        {
          ((RadMaskedTextInput)e.Source).Text = new MolecularWeightData
          {
            MolecularWeight = assay.MolecularWeightLigand
          }.MolecularWeightWithUnit;
        }
        // Total time is recalculated whether or not the text was reformatted.
        MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        // An undo entry exists only if hovering over this control earlier stored an old value
        // under its Name. The new value recorded is the box text after any reformatting.
        if (_oldValues.ContainsKey(((RadMaskedTextInput)sender).Name))
          MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
            MainViewModel.VMProject.ProjectSelection.SelectedAssay, "MolecularWeightLigand", ((RadMaskedTextInput)e.Source).Text,
            "string", _oldValues[((RadMaskedTextInput)sender).Name]);
      }
    }

    /// <summary>
    /// Return acts as a commit. Focus first moves to FocusTextBox so the input is no longer
    /// focused, then the lost-focus logic runs directly with the key event args.
    /// </summary>
    private void MolecularWeightLigand_OnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Return) return;
      FocusTextBox.Focus();
      MolecularWeightLigand_OnLostFocus(sender, e);
    }

    #endregion

    #region GetOldValue for UnDoRedo

    /// <summary>
    /// Each of the three hover handlers snapshots the control's current value before the user edits
    /// it. Later change handlers need that value as the "old" side of an undo entry.
    /// </summary>
    private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
    {
      GetOldValue(sender, e);
    }
    private void TextBox_MouseEnter(object sender, MouseEventArgs e)
    {
      GetOldValue(sender, e);
    }
    private void RadMaskedTextInput_MouseEnter(object sender, MouseEventArgs e)
    {
      GetOldValue(sender, e);
    }
    #endregion

    #region Drop Down kit and presets

    /// <summary>
    /// The kit list is rebuilt each time the drop-down opens, so it always reflects the chip
    /// currently selected. First() throws if no kinetic assay matches the selected assay's name.
    /// </summary>
    private void KitComboBox_OnDropDownOpened(object sender, EventArgs e)
    {
      if (!IsVisible) return;
      KineticAssay selectedKineticAssay = (from x in MainViewModel.VMProject.ProjectSelection.KineticAssayCollection where x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name select x).First();

      // PEG chips offer only the two-item list. Every other chip gets the full six-item list.
      if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.DynamicPEG
          || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.StandardPEG)
      {
        selectedKineticAssay.KitCollection = new ObservableCollection<string>
        {
          "Conjugate Hybridization",
          "Capture: Custom"
        };
      }
      else
      {
        selectedKineticAssay.KitCollection = new ObservableCollection<string>
        {
          "Conjugate Hybridization",
          "Capture: His-tag",
          "Capture: Biotin-tag",
          "Capture: GFP",
          "Capture: GST",
          "Capture: Custom"
        };
      }
      // A selection missing from the new list is reset to the first entry. For example, switching
      // to DynamicPEG while "Capture: GFP" is selected leaves "Conjugate Hybridization" selected.
      if (selectedKineticAssay.KitCollection.All(x => x != selectedKineticAssay.SelectedKit))
        selectedKineticAssay.SelectedKit = selectedKineticAssay.KitCollection.First();
    }
    
    #endregion



    #region Interaction

    /// <summary>
    /// Derives the tab index from the kit and the primary flag when the tab control loads. For
    /// example, "Capture: GST" with IsPrimaryInteraction false gives 2, while "Conjugate
    /// Hybridization" gives 0. The "capture" check is case-insensitive.
    /// </summary>
    private void InteractionTabControl_OnLoaded(object sender, RoutedEventArgs e)
    {
      if (!IsVisible) return;
      KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
      if (kineticAssay == null) return;
      if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
      {
        if (kineticAssay.IsPrimaryInteraction)
        {
          kineticAssay.InteractionIndex = 1;
        }
        else
        {
          kineticAssay.InteractionIndex = 2;
        }
      }
      else
      {
        kineticAssay.InteractionIndex = 0;
      }
    }

    /// <summary>
    /// Maps the selected tab back onto IsPrimaryInteraction, the reverse of the load handler. Index
    /// 0 changes nothing. Both capture branches set the flag the same way, but only the custom
    /// capture kit does extra work when moving to the secondary tab.
    /// </summary>
    private void Interaction_OnChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
      if (!IsVisible) return;
      if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null) return;
      KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

      if (kineticAssay == null) return;

      if (kineticAssay.SelectedKit.ToLower().Contains("capture") && !kineticAssay.SelectedKit.ToLower().Contains("custom"))
      {
        if (kineticAssay.InteractionIndex == 1)
        {
          kineticAssay.IsPrimaryInteraction = true;
        }
        else if (kineticAssay.InteractionIndex == 2)
        {
          kineticAssay.IsPrimaryInteraction = false;
        }

      }
      else if (kineticAssay.SelectedKit == "Capture: Custom")
      {
        if (kineticAssay.InteractionIndex == 1)
        {
          kineticAssay.IsPrimaryInteraction = true;
        }
        else if (kineticAssay.InteractionIndex == 2)
        {
          kineticAssay.IsPrimaryInteraction = false;
          // Time plots are recalculated for both the primary and the secondary assay before their
          // samples are merged.
          MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(kineticAssay);
          MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(kineticAssay.SecondaryKineticAssay);

          //add secondary sample to new primary
          if (kineticAssay.SecondaryKineticAssay != null)
          {
            // A new collection replaces SampleList without entries whose Type.Id is 5. The
            // secondary's samples are then appended, and these are the same AssaySample instances,
            // not copies.
            kineticAssay.SampleList =
              new ObservableCollection<AssaySample>(kineticAssay.SampleList.Where(x => x.Type.Id != 5));
            foreach (AssaySample assaySample in kineticAssay.SecondaryKineticAssay.SampleList)
            {
              kineticAssay.SampleList.Add(assaySample);
            }
          }

          // Vials are filled after the sample list is final, so they reflect the merged list. This
          // also runs when no secondary assay exists.
          MainViewModel.VMProject.CmdFillVialsKinetic.Execute(kineticAssay);
        }

      }
    }


    /// <summary>
    /// IsPrimaryInteraction is cleared for every kit, but the tab changes only for capture kits.
    /// First() throws if the selected assay has no kinetic entry.
    /// </summary>
    private void SecondaryInteractionButton_OnClick(object sender, RoutedEventArgs e)
    {
      if(IsVisible == false) return;

      MainGridKineticsSizingSummary.Focus(); // Remove focus from TabControl
      KineticAssay kineticAssay = (from x in MainViewModel.VMProject.ProjectSelection.KineticAssayCollection where x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name select x).First();

      kineticAssay.IsPrimaryInteraction = false;
      if (kineticAssay.SelectedKit.ToLower().Contains("capture") && !kineticAssay.SelectedKit.ToLower().Contains("custom"))
      {
        // Tag capture kits and custom capture both go to tab 2. Non-capture kits only get
        // the flag cleared, without a tab change.
        InteractionTabControl.SelectedIndex = 2;
      }
      else if (kineticAssay.SelectedKit == "Capture: Custom")
      {
        InteractionTabControl.SelectedIndex = 2;
      }
    }

    private void GoToSecondaryInteractionButtonClicked(object sender, RoutedEventArgs e)
    {
      // Passing null for both arguments works because the click handler reads neither sender nor
      // args.
      SecondaryInteractionButton_OnClick(null, null);
    }


    #endregion

    #region Electrodes Selection

    private void GetOldElectrodeValue(object sender, MouseEventArgs e)
    {
      // The new List copies only the references to the int arrays. Replacing the assay's list
      // later leaves this snapshot intact, but changing an array in place would show in both.
      _oldElectrodeValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ElectrodeNr);
    }

    #endregion

    #region Measurements

    /// <summary>
    /// Applies a new association flow rate to whichever assay is active, then records undo and
    /// recomputes the total time.
    /// </summary>
    private void PumpRateComboBox_OnDropDownClosed(object sender, EventArgs e)
    {
      //Check for empty and Undo/Redo
      if (!IsVisible) return;
      if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null) return;
      if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name)) return;

      KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
      if (kineticAssay == null) return;
      bool secondary = !kineticAssay.IsPrimaryInteraction;
      // For a secondary interaction, the edit goes to SecondaryKineticAssay. If that is null, the
      // following check returns without changing anything.
      if (!kineticAssay.IsPrimaryInteraction) kineticAssay = kineticAssay.SecondaryKineticAssay;

      if (kineticAssay == null) return;

      kineticAssay.AssociationFluidicParameters.Flow = Convert.ToDouble(((RadComboBox)sender).Text);

      // AssociationTimeManualChanged runs only while IsRedoUndoActive is set and the assay is not
      // in auto mode.
      if (MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive && !kineticAssay.IsAuto) AssociationTimeManualChanged();


      if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
      {
        // Secondary edits use the secondary-specific undo recorder, so undoing them targets the
        // secondary assay.
        if (secondary)
          MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection,
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, "AssociationFlow", kineticAssay.AssociationFluidicParameters.Flow.ToString(),
            "double", _oldValues[((RadComboBox)sender).Name]);
        else
          MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, "AssociationFlow", kineticAssay.AssociationFluidicParameters.Flow.ToString(),
            "double", _oldValues[((RadComboBox)sender).Name]);
      }
      MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
    }

    #endregion


    #region Concentration

    /// <summary>
    /// The sender must be a Slider. A name containing "Secondary" snapshots the secondary assay's
    /// values, but only when one exists; otherwise the primary's values are taken. The list order
    /// is fixed as dissociation constant, on-rate, off-rate.
    /// </summary>
    private void GetOldAffinityValue(object sender, MouseEventArgs e)
    {
      Slider slider = sender as Slider;
      if (slider.Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
        _oldAffinityValues = new List<double>{
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant,
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate,
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate };
      else
        _oldAffinityValues = new List<double>{
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayKineticsParameters.DissociationConstant,
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayKineticsParameters.OnRate,
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayKineticsParameters.OffRate };
    }

    #endregion

    #region GenerateValues

    /// <summary>
    /// The helper supplies both the key and the value. An existing key is overwritten, so each
    /// control keeps only its latest snapshot.
    /// </summary>
    private void GetOldValue(object sender, MouseEventArgs e)
    {
      string contentName = HelperForUndoRedo.GetOldName(sender, e);

      if (!_oldValues.ContainsKey(contentName))
        _oldValues.Add(contentName, HelperForUndoRedo.GetOldValue(sender, e));
      else
        _oldValues[contentName] = HelperForUndoRedo.GetOldValue(sender, e);
    }

    #endregion

    #region Slider Select Electrode
    /// <summary>
    /// Marking the request handled stops an enclosing ScrollViewer from jumping to the combo box
    /// when it gets focus or opens.
    /// </summary>
    private void ComboBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
    {
      //cancel the scrolling of the ScrollViewer
      e.Handled = true;
    }

    #endregion

    #region Concentration


    private void PresetsButton_OnClick(object sender, RoutedEventArgs e)
    {
      // The popup is modal, so this handler does not return until it closes.
      KineticInteractionPopup window = new KineticInteractionPopup();
      window.ShowDialog();
    }
    
    /// <summary>
    /// Switches the active assay to auto-calculated concentration parameters and records the change
    /// as one undo step. Eight values are captured before and after
    /// AutoCalculateConcentrationParameters runs.
    /// </summary>
    private void AutoGenerateButton_OnClick(object sender, RoutedEventArgs e)
    {
      KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
      if (kineticAssay == null) return;
      // The primary and secondary flags are read before kineticAssay may be replaced by its
      // secondary. After that, SelectedKit is read from the target assay.
      bool secondary = !kineticAssay.IsPrimaryInteraction;
      bool primary = kineticAssay.IsPrimaryInteraction;
      if (!kineticAssay.IsPrimaryInteraction) kineticAssay = kineticAssay.SecondaryKineticAssay;

      if (kineticAssay == null) return;

      // The three concentration warnings are cleared before recalculation.
      kineticAssay.CHighWarning = "";
      kineticAssay.CLowWarning = "";
      kineticAssay.CPointsWarning = "";
      if ((primary && kineticAssay.SelectedKit == "Conjugate Hybridization") ||
                (!primary && kineticAssay.SelectedKit.ToLower().Contains("capture")))
      {
        // The first slot holds IsAuto and is recorded as "false" for the old state. The full
        // layout applies to a primary conjugate hybridization assay or to any capture kit on the
        // secondary.
        _oldManualValues = new List<string>{
        "false",
        kineticAssay.AssayConcentrationParameters.ConcentrationHighest.ToString(),
        kineticAssay.AssociationFluidicParameters.Volume.ToString(),
        kineticAssay.AssociationFluidicParameters.Time.ToString(),
        kineticAssay.DissociationFluidicParameters.Volume.ToString(),
        kineticAssay.DissociationFluidicParameters.Time.ToString(),
        kineticAssay.AssayConcentrationParameters.ConcentrationsCount.ToString(),
        kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString(),
      };
      }
      else if (primary && kineticAssay.SelectedKit.ToLower().Contains("capture"))
      {
        // A primary with any capture kit, including "Capture: Custom", records only its first four
        // values. The last four are empty strings, which keeps the list length at eight.
        _oldManualValues = new List<string>{
        "false",
        kineticAssay.AssayConcentrationParameters.ConcentrationHighest.ToString(),
        kineticAssay.AssociationFluidicParameters.Volume.ToString(),
        kineticAssay.AssociationFluidicParameters.Time.ToString(),
        "",
        "",
        "",
        "",
      };
      }
      // Recalculation and the plot update run even when neither kit condition matched, in which
      // case the method returns without an undo entry.
      kineticAssay.AutoCalculateConcentrationParameters();
      UpdatePlotAndAutosampler(kineticAssay, true);
      List<string> newManualValues = new List<string>();
      if ((primary && kineticAssay.SelectedKit == "Conjugate Hybridization") ||
                (!primary && kineticAssay.SelectedKit.ToLower().Contains("capture")))
      {
        // The layout must match the old snapshot slot for slot, so undo can restore each value by
        // position.
        newManualValues = new List<string>{
        kineticAssay.IsAuto.ToString(),
        kineticAssay.AssayConcentrationParameters.ConcentrationHighest.ToString(),
        kineticAssay.AssociationFluidicParameters.Volume.ToString(),
        kineticAssay.AssociationFluidicParameters.Time.ToString(),
        kineticAssay.DissociationFluidicParameters.Volume.ToString(),
        kineticAssay.DissociationFluidicParameters.Time.ToString(),
        kineticAssay.AssayConcentrationParameters.ConcentrationsCount.ToString(),
        kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString(),
      };
      }
      else if (primary && kineticAssay.SelectedKit.ToLower().Contains("capture"))
      {
        newManualValues = new List<string>{
        kineticAssay.IsAuto.ToString(),
        kineticAssay.AssayConcentrationParameters.ConcentrationHighest.ToString(),
        kineticAssay.AssociationFluidicParameters.Volume.ToString(),
        kineticAssay.AssociationFluidicParameters.Time.ToString(),
        "",
        "",
        "",
        "",
      };
      }
      // With neither kit condition met, no undo entry is recorded, since the old snapshot would
      // still hold whatever an earlier click left.
      if (newManualValues.Count == 0) return;
      // The secondary flag, taken before the swap, picks the recorder. kineticAssay is already the
      // secondary assay here.
      if (secondary)
        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeToAutoValueSecondary(MainViewModel.VMProject.ProjectSelection,
          kineticAssay, "IsAuto", newManualValues, "bool", _oldManualValues);
      else
        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeToAutoValue(MainViewModel.VMProject.ProjectSelection,
          kineticAssay, "IsAuto", newManualValues, "bool", _oldManualValues);
    }

    #endregion

    #region Measurements

    /// <summary>
    /// Applies the new measurement mode's parameters through SetExPoParametersForKinetics, then
    /// recomputes total time. An undo entry is recorded only when a hover snapshot exists under
    /// this combo box's Name.
    /// </summary>
    private void MeasurementComboBox_OnDropDownClosed(object sender, EventArgs e)
    {
      KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
      if (kineticAssay == null) return;
      kineticAssay.SetExPoParametersForKinetics();
      MainViewModel.VMProject.CmdGetTotalTime.Execute(null);


      if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, "SelectedMeasurement", (sender as RadComboBox).Text,
          "bool", _oldValues[((RadComboBox)sender).Name]);
    }

    #endregion

    private void AdvancedButton_OnClick(object sender, RoutedEventArgs e)
    {
      // Modal popup; nothing here reads its result.
      KineticAdvancedPopup window = new KineticAdvancedPopup();
      window.ShowDialog();
    }

    /// <summary>
    /// Reacts to a new measurement mode. Static mode at any temperature other than 25 turns on both
    /// extra-buffer flags of SelectedKineticAssay and calls AddBuffer(false). For example,
    /// StaticMode at 37 adds buffers, while StaticMode at 25 skips this step.
    /// </summary>
    private void MeasurementComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
      if (kineticAssay == null) return;

      if (kineticAssay.SelectedMeasurement == MeasurementMode.StaticMode &&
          MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.Temperature != 25)
      {
        MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferAssociation = true;
        MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferDissociation = true;
        AddBuffer(false);
      }

      // The secondary assay copies the primary's measurement mode so both run in the same mode.
      if (kineticAssay.SecondaryKineticAssay != null)
      {
        kineticAssay.SecondaryKineticAssay.SelectedMeasurement = kineticAssay.SelectedMeasurement;
      }

      // IsDynamicMode is only ever set to true here, never cleared, so choosing another mode later
      // leaves it unchanged.
      if (kineticAssay.SelectedMeasurement == MeasurementMode.DynamicMode)
      {
        kineticAssay.IsDynamicMode = true;
      }
    }


    #endregion
  }
}
