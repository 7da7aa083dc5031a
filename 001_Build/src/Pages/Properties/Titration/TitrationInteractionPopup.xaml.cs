
/*
 * Shows the titration interaction popup, built from its XAML markup.
 */
namespace Build.Pages.Properties.Titration
{
	public partial class TitrationInteractionPopup
	{
		public TitrationInteractionPopup()
		{
			InitializeComponent();
		}
	}
}
