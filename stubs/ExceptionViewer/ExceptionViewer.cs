// Stand-in for the outside ExceptionViewer dialog (code that can't be had here): a window owned by
// the caller that shows the message and the exception's type, message and stack trace, and closes.
using System;
using System.Windows;
using System.Windows.Controls;

namespace ExceptionViewerDemo
{
    public class ExceptionViewer : Window
    {
        public ExceptionViewer(string message, Exception exception, Window owner)
        {
            Owner = owner;
            Title = "Error";
            Width = 640;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var closeButton = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(10, 2, 10, 2) };
            closeButton.Click += (sender, e) => Close();
            DockPanel.SetDock(closeButton, Dock.Bottom);

            var details = new TextBox
            {
                Text = message + Environment.NewLine + Environment.NewLine + exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace,
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };

            var panel = new DockPanel { Margin = new Thickness(10) };
            panel.Children.Add(closeButton);
            panel.Children.Add(details);
            Content = panel;
        }
    }
}
