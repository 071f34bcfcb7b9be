// Stand-in for MvvmLight (GalaSoft.MvvmLight.Messaging): only the members PelnoDor calls.
// NotificationMessage carries a string notification, an optional sender and an optional target.
namespace GalaSoft.MvvmLight.Messaging
{
    public class NotificationMessage
    {
        public NotificationMessage(string notification)
            : this(null, null, notification)
        {
        }

        public NotificationMessage(object sender, string notification)
            : this(sender, null, notification)
        {
        }

        public NotificationMessage(object sender, object target, string notification)
        {
            Sender = sender;
            Target = target;
            Notification = notification;
        }

        public object Sender { get; }

        public object Target { get; }

        public string Notification { get; }
    }
}
