/*
 * Defines a ModernDialog popup whose content is declared in its XAML markup and loaded when it is
 * constructed.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Controls;

namespace Build.Pages.Properties.Kinetic
{
    /// <summary>
    /// Interaction logic for KineticInteractionPopup.xaml
    /// </summary>
    public partial class KineticInteractionPopup : ModernDialog
    {
        public KineticInteractionPopup()
        {
            // Builds the markup-defined content; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
