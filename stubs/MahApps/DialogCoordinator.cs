// Stand-in for MahApps.Metro dialogs (MahApps.Metro.Controls.Dialogs): only the members PelnoDor calls.
// DialogCoordinator shows a message box or a progress window for a view-model whose view set
// DialogParticipation.Register. The context check runs first and uses no WPF type; the WPF
// work lives in DialogWindows, which is only reached (and compiled) after the check passed.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    public class DialogCoordinator
    {
        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            object view = DialogRegistry.GetView(context);
            return DialogWindows.ShowMessage(view, title, message, style, settings ?? new MetroDialogSettings());
        }

        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
            bool isCancelable = false)
        {
            object view = DialogRegistry.GetView(context);
            return DialogWindows.ShowProgress(view, title, message, isCancelable);
        }
    }
}
