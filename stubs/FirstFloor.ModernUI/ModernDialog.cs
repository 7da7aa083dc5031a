// Stand-in for FirstFloor.ModernUI's ModernDialog, which is not served by a package registry.
// Only the members that the program uses are here. The program's popups derive from it, and its
// message boxes are shown through the static ShowMessage and ShowMessageWithCheckBox.
using System;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernDialog : Window
    {
        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button)
        {
            return MessageBox.Show(text, title, button);
        }

        /// <summary>
        /// The buttons are named as a MessageBoxButton value, such as "OK", "OKCancel", "YesNo" or
        /// "YesNoCancel".
        /// </summary>
        public static MessageBoxResult ShowMessage(string text, string title, string button)
        {
            return ShowMessage(text, title, ParseButton(button));
        }

        /// <summary>
        /// Shows the message with the named buttons and a check box under the text. showAgain is
        /// false when the user ticked the check box ("Don't show again"), otherwise true. Closing
        /// the dialog without a button gives the last button's result.
        /// </summary>
        public static MessageBoxResult ShowMessageWithCheckBox(string text, string title, string button,
            string checkBoxText, out bool showAgain)
        {
            MessageBoxResult[] answers = Answers(ParseButton(button));
            MessageBoxResult result = answers[answers.Length - 1];

            var dialog = new ModernDialog
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            var checkBox = new CheckBox { Content = checkBoxText, Margin = new Thickness(0, 12, 0, 0) };
            var buttonPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 16, 0, 0)
            };
            foreach (MessageBoxResult answer in answers)
            {
                var answerButton = new Button { Content = answer.ToString(), MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
                answerButton.Click += (sender, e) =>
                {
                    result = answer;
                    dialog.Close();
                };
                buttonPanel.Children.Add(answerButton);
            }

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 600 });
            panel.Children.Add(checkBox);
            panel.Children.Add(buttonPanel);
            dialog.Content = panel;

            dialog.ShowDialog();

            showAgain = checkBox.IsChecked != true;
            return result;
        }

        private static MessageBoxButton ParseButton(string button)
        {
            return (MessageBoxButton)Enum.Parse(typeof(MessageBoxButton), button, true);
        }

        private static MessageBoxResult[] Answers(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    return new[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                case MessageBoxButton.YesNo:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No };
                case MessageBoxButton.YesNoCancel:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                default:
                    return new[] { MessageBoxResult.OK };
            }
        }
    }
}
