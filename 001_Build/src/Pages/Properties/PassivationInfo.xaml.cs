/*
 * Shows a window that its button closes and that the user drags by pressing the left mouse button
 * on its help grid.
 */
namespace Build.Pages.Properties
{
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// Interaction logic for PassivationInfo.xaml
  /// </summary>
  public partial class PassivationInfo : Window
  {
    public PassivationInfo()
    {
      InitializeComponent();
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void HelpGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);
      DragMove();
    }
  }
}
