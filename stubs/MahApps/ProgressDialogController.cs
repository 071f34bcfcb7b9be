// Stand-in for MahApps.Metro dialogs (MahApps.Metro.Controls.Dialogs): only the members PelnoDor calls.
// ProgressDialogController updates and closes an open progress window. Every member may be
// called from any thread (the work is posted to the window's dispatcher), and CloseAsync may
// be called any number of times: the first call closes, the others get the same task.
// The window is kept as object, so loading this type never loads WPF.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    public class ProgressDialogController
    {
        private readonly object _window;
        private readonly object _sync = new object();
        private Task _closeTask;

        internal ProgressDialogController(object window)
        {
            _window = window;
        }

        // Shows a determinate bar at value (0 = empty, 1 = full; values outside are clamped).
        public void SetProgress(double value)
        {
            if (double.IsNaN(value))
            {
                value = 0;
            }

            value = value < 0 ? 0 : value > 1 ? 1 : value;
            if (_window != null)
            {
                DialogWindows.SetProgress(_window, value);
            }
        }

        public void SetIndeterminate()
        {
            if (_window != null)
            {
                DialogWindows.SetIndeterminate(_window);
            }
        }

        public Task CloseAsync()
        {
            lock (_sync)
            {
                if (_closeTask == null)
                {
                    _closeTask = _window != null
                        ? DialogWindows.CloseProgress(_window)
                        : Task.FromResult<object>(null);
                }

                return _closeTask;
            }
        }
    }
}
