/*
 * Code-behind for the Description user control, which only loads its XAML layout.
 */
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace Build.Pages
{
    public partial class Description : UserControl
    {
        public Description()
        {
            InitializeComponent();
        }
    }

}
