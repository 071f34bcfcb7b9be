// Stand-in for MahApps.Metro dialogs (MahApps.Metro.Controls.Dialogs): the WPF side.
// Small code-built windows, created and driven on the view's UI thread: a message box with
// the settings' button texts, and a progress window that blocks its owner while it is open.
// Only DialogCoordinator and ProgressDialogController call in here, after the context check.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MahApps.Metro.Controls.Dialogs
{
    internal static class DialogWindows
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task<MessageDialogResult> ShowMessage(object view, string title, string message,
            MessageDialogStyle style, MetroDialogSettings settings)
        {
            var element = (DependencyObject)view;
            return DialogHost.DispatcherOf(element)
                .InvokeAsync(() => MessageWindow.Ask(DialogHost.OwnerOf(element), title, message, style, settings))
                .Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task<ProgressDialogController> ShowProgress(object view, string title, string message,
            bool isCancelable)
        {
            var element = (DependencyObject)view;
            return DialogHost.DispatcherOf(element)
                .InvokeAsync(() =>
                {
                    var window = new ProgressWindow(DialogHost.OwnerOf(element), title, message, isCancelable);
                    var controller = new ProgressDialogController(window);
                    window.Open();
                    return controller;
                })
                .Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetProgress(object window, double value)
        {
            var progress = (ProgressWindow)window;
            progress.Dispatcher.BeginInvoke(new Action(() => progress.SetProgress(value)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIndeterminate(object window)
        {
            var progress = (ProgressWindow)window;
            progress.Dispatcher.BeginInvoke(new Action(progress.SetIndeterminate));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task CloseProgress(object window)
        {
            var progress = (ProgressWindow)window;
            return progress.Dispatcher.InvokeAsync(progress.CloseByController).Task;
        }
    }

    // WPF-typed helpers, kept out of DialogWindows so that its own signatures name no WPF type.
    internal static class DialogHost
    {
        public static Dispatcher DispatcherOf(DependencyObject view)
        {
            return view.Dispatcher ?? Application.Current.Dispatcher;
        }

        // The shown window holding the view, else the shown main window, else none.
        public static Window OwnerOf(DependencyObject view)
        {
            var window = Window.GetWindow(view);
            if (window != null && window.IsVisible)
            {
                return window;
            }

            var main = Application.Current != null ? Application.Current.MainWindow : null;
            return main != null && main.IsVisible && main.Dispatcher == view.Dispatcher ? main : null;
        }

        public static void Place(Window dialog, Window owner)
        {
            dialog.ResizeMode = ResizeMode.NoResize;
            if (owner != null)
            {
                dialog.Owner = owner;
                dialog.ShowInTaskbar = false;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }

    internal sealed class MessageWindow : Window
    {
        private MessageDialogResult _result;

        private MessageWindow(Window owner, string title, string message, MessageDialogStyle style,
            MetroDialogSettings settings)
        {
            bool twoButtons = style == MessageDialogStyle.AffirmativeAndNegative;

            // Closing the window (title bar, Esc) answers as the "no" button would.
            _result = twoButtons ? MessageDialogResult.Negative : MessageDialogResult.Affirmative;

            Title = title ?? string.Empty;
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 320;
            MaxWidth = 640;
            DialogHost.Place(this, owner);

            var text = new TextBlock
            {
                Text = message ?? string.Empty,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 16),
            };

            var buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            var affirmative = AddButton(buttons, settings.AffirmativeButtonText, MessageDialogResult.Affirmative);
            Button focused = affirmative;
            // Only AffirmativeAndNegative gets a second button here, so the auxiliary styles show
            // the affirmative button alone, while MahApps also shows their auxiliary buttons.
            if (twoButtons)
            {
                var negative = AddButton(buttons, settings.NegativeButtonText, MessageDialogResult.Negative);
                if (settings.DefaultButtonFocus == MessageDialogResult.Negative)
                {
                    focused = negative;
                }
            }

            focused.IsDefault = true;
            Loaded += (sender, e) => focused.Focus();
            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    Close();
                }
            };

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(text);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public static MessageDialogResult Ask(Window owner, string title, string message, MessageDialogStyle style,
            MetroDialogSettings settings)
        {
            var window = new MessageWindow(owner, title, message, style, settings);
            // ShowDialog opens a separate modal window; MahApps instead draws its message dialog
            // as an overlay inside the MetroWindow that holds the view.
            window.ShowDialog();
            return window._result;
        }

        private Button AddButton(Panel buttons, string text, MessageDialogResult result)
        {
            var button = new Button
            {
                Content = text,
                MinWidth = 80,
                Padding = new Thickness(8, 2, 8, 2),
                Margin = new Thickness(8, 0, 0, 0),
            };
            button.Click += (sender, e) =>
            {
                _result = result;
                Close();
            };
            buttons.Children.Add(button);
            return button;
        }
    }

    internal sealed class ProgressWindow : Window
    {
        private readonly Window _owner;
        private readonly ProgressBar _bar;
        private bool _ownerWasEnabled;
        private bool _closing;

        /// <summary>
        /// isCancelable is ignored and no Cancel button is built, while MahApps shows a Cancel
        /// button for a cancelable progress dialog.
        /// </summary>
        public ProgressWindow(Window owner, string title, string message, bool isCancelable)
        {
            _owner = owner;
            Title = title ?? string.Empty;
            Width = 420;
            SizeToContent = SizeToContent.Height;
            DialogHost.Place(this, owner);

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock
            {
                Text = message ?? string.Empty,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 12),
            });

            _bar = new ProgressBar { Height = 16, Minimum = 0, Maximum = 1, IsIndeterminate = true };
            panel.Children.Add(_bar);

            Content = panel;

            // Only the controller closes the window.
            Closing += (sender, e) => e.Cancel = !_closing;
        }

        public void Open()
        {
            if (_owner != null)
            {
                _ownerWasEnabled = _owner.IsEnabled;
                _owner.IsEnabled = false;
            }

            Show();
        }

        public void SetProgress(double value)
        {
            _bar.IsIndeterminate = false;
            _bar.Value = value;
        }

        public void SetIndeterminate()
        {
            _bar.IsIndeterminate = true;
        }

        public void CloseByController()
        {
            if (_closing)
            {
                return;
            }

            _closing = true;
            if (_owner != null)
            {
                _owner.IsEnabled = _ownerWasEnabled;
            }

            Close();
            if (_owner != null && _owner.IsVisible)
            {
                _owner.Activate();
            }
        }
    }
}
