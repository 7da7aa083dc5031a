/*
 * Declares two static fields in the partial WPF KineticSummary control, so every instance of the
 * control shares them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.Kinetic
{
	/// <summary>
	/// Логика взаимодействия для KineticSummary.xaml
	/// </summary>
	public partial class KineticSummary : UserControl
	{
		/// <summary>
		/// A no-op action; calling it has no effect of its own, and since it is not readonly it can
		/// be reassigned.
		/// </summary>
		private static Action EmptyDelegate = delegate () { };
		/// <summary>
		/// Created once during type initialization, so all KineticSummary controls use this same
		/// MolecularWeightData instance.
		/// </summary>
		private static readonly MolecularWeightData MolecularWeightData = new MolecularWeightData();

    }
}
