namespace Build.Pages.Properties.ThermalMelting
{
	using System.ComponentModel.DataAnnotations;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using Build.Common;
	using Build.ViewModel;

	public partial class Temperature : UserControl
	{
		public Temperature()
		{
			this.InitializeComponent();
		}

		#region Methods						

		private void Grid_OnLoaded(object sender, RoutedEventArgs e)
		{
			// The top margin is 40% of the window height, so 800 gives 320. It is also recomputed
			// on every resize.
			this.Grid.Margin = new Thickness(0, 0.4 * MainViewModel.VMSettings.VisualSettings.WindowHeight, 0, 0);
		}

		#endregion

		private void RampSpeedComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var temperatureAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
			MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
		}

		private void TemperatureTextBox_OnValueChanged(object sender, RoutedEventArgs e)
		{
			// Values are stored only while this control is visible.
			if (!this.IsVisible)
			{
				return;
			}

			if (string.IsNullOrEmpty(((TextBox)e.Source).Text) == false)
			{
				// The text is read, not written back: a write would replace the box's one-way binding.
				var text = ((TextBox) e.Source).Text.Replace(",", ".");

				double value;

				// Commas become dots before parsing with the invariant culture, so either decimal
				// separator works: "37,5" is stored as 37.5. Text that still fails to parse
				// changes neither the assay nor the run time.
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					var temperatureSelection = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
					// A temperature outside the assay's limits keeps the stored value, as the summary's
					// binding keeps it.
					try
					{
						if (((TextBox)e.Source).Name == this.StartTemperatureTextBox.Name)
						{
							temperatureSelection.LowTemperature = value;
						}
						else if (((TextBox)e.Source).Name == this.EndTemperatureTextBox.Name)
						{
							temperatureSelection.HighTemperature = value;
						}
					}
					catch (ValidationException)
					{
					}
					MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
				}
			}
			else
			{
				var temperature = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

				// An empty field resets to 25 for the start and 70 for the end temperature.
				if (((TextBox)e.Source).Name == this.StartTemperatureTextBox.Name)
				{
					temperature.LowTemperature = 25;
				}
				else if (((TextBox) e.Source).Name == this.EndTemperatureTextBox.Name)
				{
					temperature.HighTemperature = 70;
				}
			}

			// The box shows the assay's value again through its binding: the stored one where the
			// text was refused or did not parse, and the default that an emptied box took.
			((TextBox)e.Source).GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
		}

		private void TemperatureTextBox_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// A key is marked handled when the helper flags it or the box already holds five or
			// more characters.
			if (HelperForCheckUserInput.CheckCharIsValidForNumericField(e) || ((TextBox)e.Source).Text.Count() > 4)
			{
				e.Handled = true;
			}

			// Return stores the value the same way as leaving the field (a key reaches only a
			// visible box).
			if (e.Key == System.Windows.Input.Key.Return)
			{
				TemperatureTextBox_OnValueChanged(sender, e);
			}
		}
	}
}
