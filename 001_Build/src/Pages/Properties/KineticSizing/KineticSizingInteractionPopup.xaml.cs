/*
 * A ModernDialog whose content is defined in its XAML markup, which is loaded when the dialog is
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingInteractionPopup.xaml
    /// </summary>
    public partial class KineticSizingInteractionPopup : ModernDialog
    {
        public KineticSizingInteractionPopup()
        {
            // This must run before any control named in the XAML is used, since it creates those
            // controls from the markup.
            this.InitializeComponent();
        }
    }
}
