// Stand-in for FirstFloor.ModernUI's ModernWindow, which is not served by a package registry.
// The program's main window derives from it. As in the library, the window carries a back button
// above its content: it sends NavigationCommands.BrowseBack to the content (the program's Frame),
// which goes back to the page shown before.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernWindow : Window
    {
        public ModernWindow()
        {
            var backButton = new FrameworkElementFactory(typeof(Button));
            backButton.SetValue(ContentControl.ContentProperty, "Back");
            backButton.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            backButton.SetValue(DockPanel.DockProperty, Dock.Top);
            backButton.SetValue(Button.CommandProperty, NavigationCommands.BrowseBack);
            backButton.SetBinding(Button.CommandTargetProperty, new Binding("Content") { RelativeSource = RelativeSource.TemplatedParent });

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(backButton);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(panel);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(adorner);
            Template = new ControlTemplate(typeof(ModernWindow)) { VisualTree = border };
        }
    }
}
