/*
 * Subscribes the kinetic sizing summary control's handlers to events of its named child controls
 * in one place, so the markup does not need to name them. The wiring is grouped as the form reads:
 * capture kit, measurement, ligand and analyte inputs, electrode selections, mode check boxes, the
 * four ligand time charts, and the autosampler button. Many controls share one handler, so a
 * change to that handler affects every control listed with it.
 */
using System.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
	public partial class KineticSizingSummary : UserControl
	{
		/// <summary>
		/// Uses += throughout, so each call adds another subscription and a second call would run
		/// every handler twice. The named controls must already be created, and it must run before
		/// the control loads for the Loaded handler to fire.
		/// </summary>
		private void AttachEventHandlers()
		{
			Loaded += KineticSizingSummary_OnLoaded;

			MainGridKineticsSizingSummary.MouseLeftButtonDown += MainGrid_OnMouseLeftButtonDown;

			// The MouseEnter handler here is shared by every combo box in the form, so it cannot
			// rely on which one raised it except through the sender.
			KitComboBox.MouseEnter += RadComboBox_MouseEnter;
			KitComboBox.DropDownClosed += KitComboBox_OnDropDownClosed;
			KitComboBox.DropDownOpened += KitComboBox_OnDropDownOpened;
			CaptureInfo.Click += ShowInfoTextCapture;

			MeasurementComboBox.MouseEnter += RadComboBox_MouseEnter;
			MeasurementComboBox.DropDownClosed += MeasurementComboBox_OnDropDownClosed;
			MeasurementComboBox.SelectionChanged += MeasurementComboBox_OnSelectionChanged;
			FPSInfo.Click += ShowInfoTextFPS;

			LigandTextBox.MouseEnter += RadMaskedTextInput_MouseEnter;
			// PreviewKeyDown tunnels, so the handler sees a key before the masked input processes
			// it.
			LigandTextBox.PreviewKeyDown += LigandNameKeyDown;
			LigandTextBox.LostFocus += LigandNameLostFocus;

			ConcentrationLigandComboBox.DropDownClosed += ConcentrationLigandComboBox_OnDropDownClosed;
			ConcentrationLigandComboBox.DropDownOpened += ConcentrationLigandComboBox_OnDropDownOpened;
			// The ligand concentration combo boxes use bubbling KeyDown, unlike the text inputs
			// that use PreviewKeyDown.
			ConcentrationLigandComboBox.KeyDown += ConcentrationLigandComboBox_OnKeyDown;
			ConcentrationLigandComboBox.LostFocus += ConcentrationLigandComboBox_OnLostFocus;
			ConcentrationLigandComboBox.MouseEnter += RadComboBox_MouseEnter;
			Ligandinfo.Click += ShowInfoConcentrationLigand;

			MolecularWeightLigand.MouseEnter += RadMaskedTextInput_MouseEnter;
			MolecularWeightLigand.PreviewKeyDown += MolecularWeightLigand_OnKeyDown;
			MolecularWeightLigand.LostFocus += MolecularWeightLigand_OnLostFocus;
			MolecularWeightLigandCapture.MouseEnter += TextBox_MouseEnter;

			// The primary and secondary analyte name inputs share AnalyteKeyDown and
			// AnalyteLostFocus.
			AnalyteSampleNameTextBox.MouseEnter += RadMaskedTextInput_MouseEnter;
			AnalyteSampleNameTextBox.PreviewKeyDown += AnalyteKeyDown;
			AnalyteSampleNameTextBox.LostFocus += AnalyteLostFocus;

			PrimaryHighConcentration.MouseEnter += RadMaskedTextInput_MouseEnter;
			PrimaryHighConcentration.PreviewKeyDown += HighConcentration_OnKeyDown;
			PrimaryHighConcentration.LostFocus += HighConcentration_OnLostFocus;

			ConcentrationLigandComboBoxHisTag.DropDownClosed += ConcentrationLigandComboBoxHisTag_OnDropDownClosed;
			// The his-tag box reuses the ligand concentration DropDownOpened handler but has its
			// own closed, key and focus handlers.
			ConcentrationLigandComboBoxHisTag.DropDownOpened += ConcentrationLigandComboBox_OnDropDownOpened;
			ConcentrationLigandComboBoxHisTag.KeyDown += ConcentrationLigandComboBoxHisTag_OnKeyDown;
			ConcentrationLigandComboBoxHisTag.LostFocus += ConcentrationLigandComboBoxHisTag_OnLostFocus;
			ConcentrationLigandComboBoxHisTag.MouseEnter += RadComboBox_MouseEnter;
			Captureinfo.Click += ShowInfoConcentrationCapture;

			MolecularWeight.MouseEnter += RadMaskedTextInput_MouseEnter;
			MolecularWeight.PreviewKeyDown += MolecularWeight_OnKeyDown;
			MolecularWeight.LostFocus += MolecularWeight_OnLostFocus;

			AnalyteSecondarySampleName.MouseEnter += RadMaskedTextInput_MouseEnter;
			AnalyteSecondarySampleName.PreviewKeyDown += AnalyteKeyDown;
			AnalyteSecondarySampleName.LostFocus += AnalyteLostFocus;

			// The secondary molecular weight input shares both handlers with the primary one.
			MolecularWeightSecondary.MouseEnter += RadMaskedTextInput_MouseEnter;
			MolecularWeightSecondary.PreviewKeyDown += MolecularWeight_OnKeyDown;
			MolecularWeightSecondary.LostFocus += MolecularWeight_OnLostFocus;

			InteractionTabControl.SelectionChanged += Interaction_OnChanged;
			InteractionTabControl.Loaded += InteractionTabControl_OnLoaded;

			// The six association electrode toggles each get the same MouseEnter and Click pair,
			// so the handlers must tell electrodes apart by sender.
			foreach (var electrode in new[] { e1, e2, e3, e4, e5, e6 })
			{
				electrode.MouseEnter += GetOldElectrodeValue;
				electrode.Click += electrodeAssociation_OnClick;
			}

			RegenerationModeCheckBox.MouseEnter += GetOldValue;
			RegenerationModeCheckBox.Click += RegenerationModeCheckBox_OnValueChanged;
			RegInfoButton.Click += ShowInfoTextRegenerationModes;

			// The six sizing electrode boxes also accept drops and right-button presses, unlike
			// the association and dissociation sets.
			foreach (var electrode in new[] { E1SizeCheckBox, E2SizeCheckBox, E3SizeCheckBox, E4SizeCheckBox, E5SizeCheckBox, E6SizeCheckBox })
			{
				electrode.MouseEnter += GetOldElectrodeSizingValue;
				electrode.Click += electrodeSize_OnClick;
				electrode.Drop += ElectrodeSize_OnDrop;
				// The right-button preview event is routed to Electrode_OnMouseMove.
				electrode.PreviewMouseRightButtonDown += Electrode_OnMouseMove;
			}

			SizeModeCheckBox.MouseEnter += GetOldValue;
			SizeModeCheckBox.Click += SizeModeCheckBox_OnValueChanged;

			DynamicModeCheckBox.MouseEnter += GetOldValue;
			DynamicModeCheckBox.Click += DynamicModeCheckBox_OnClick;

			// The dissociation electrode boxes follow the same MouseEnter and Click pairing as the
			// other electrode sets.
			foreach (var electrode in new[] { E1DissCheckBox, E2DissCheckBox, E3DissCheckBox, E4DissCheckBox, E5DissCheckBox, E6DissCheckBox })
			{
				electrode.MouseEnter += GetOldElectrodeDissValue;
				electrode.Click += electrodeDiss_OnClick;
			}

			IsIndividualDissociationsCheckBox.MouseEnter += GetOldValue;
			IsIndividualDissociationsCheckBox.Click += DissociationModeCheckBox_OnClick;

			AdvancedButton.Click += AdvancedButton_OnClick;

			LigandsTimeChartAssociation.MouseDoubleClick += LigandsTimeChartAssociation_MouseDoubleClick;
			// All four charts share one mouse-wheel handler but each has its own double-click and
			// zoom handlers.
			LigandsTimeChartAssociation.PreviewMouseWheel += LigandsTimeChart_OnPreviewMouseWheel;
			LigandsTimeChartAssociation.ZoomChanged += LigandsTimeChartAssociation_OnZoomChanged;

			LigandsTimeChartDissociation.MouseDoubleClick += LigandsTimeChartDissociation_MouseDoubleClick;
			LigandsTimeChartDissociation.PreviewMouseWheel += LigandsTimeChart_OnPreviewMouseWheel;
			LigandsTimeChartDissociation.ZoomChanged += LigandsTimeChartDissociation_OnZoomChanged;

			LigandsTimeChartAssociationSecondary.MouseDoubleClick += LigandsTimeChartAssociationSecondary_MouseDoubleClick;
			LigandsTimeChartAssociationSecondary.PreviewMouseWheel += LigandsTimeChart_OnPreviewMouseWheel;
			LigandsTimeChartAssociationSecondary.ZoomChanged += LigandsTimeChartAssociationSecondary_OnZoomChanged;

			LigandsTimeChartDissociationSecondary.MouseDoubleClick += LigandsTimeChartDissociationSecondary_MouseDoubleClick;
			LigandsTimeChartDissociationSecondary.PreviewMouseWheel += LigandsTimeChart_OnPreviewMouseWheel;
			LigandsTimeChartDissociationSecondary.ZoomChanged += LigandsTimeChartDissociationSecondary_OnZoomChanged;

			// The autosampler button is wired to Next_Button_Clicked.
			GoToAutosamplerButton.Click += Next_Button_Clicked;
		}
	}
}
