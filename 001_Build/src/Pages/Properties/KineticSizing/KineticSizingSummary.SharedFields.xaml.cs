/*
 * Adds to the KineticSizingSummary user control one static MolecularWeightData object that every
 * instance of the control shares.
 */
using System.Windows.Controls;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingSummary.xaml
    /// </summary>
    public partial class KineticSizingSummary : UserControl
    {
        #region Constants

        /// <summary>
        /// Created once for the class and shared by every control instance; readonly fixes only the
        /// reference, not the object's contents.
        /// </summary>
        private static readonly MolecularWeightData MolecularWeightData = new MolecularWeightData();

        #endregion
    }
}
