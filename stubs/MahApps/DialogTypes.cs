// Stand-in for MahApps.Metro dialogs (MahApps.Metro.Controls.Dialogs): only the members PelnoDor calls.
// The plain data types of the dialogs; none of them touches WPF.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative = 0,
        AffirmativeAndNegative = 1,
    }

    public enum MessageDialogResult
    {
        Negative = 0,
        Affirmative = 1,
    }

    public class MetroDialogSettings
    {
        public MetroDialogSettings()
        {
            AffirmativeButtonText = "OK";
            NegativeButtonText = "Cancel";
            DefaultButtonFocus = MessageDialogResult.Affirmative;
        }

        public string AffirmativeButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        // The button that has the focus (and answers Enter) when the dialog opens.
        public MessageDialogResult DefaultButtonFocus { get; set; }
    }
}
