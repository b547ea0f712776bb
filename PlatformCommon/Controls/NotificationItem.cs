namespace PlatformCommon.Controls
{
    /// <summary>
    /// A notice a module asks the host to show ("NOTIFICATION"): its text, the part of it that is
    /// a link, and what the link does.
    /// </summary>
    public class NotificationItem
    {
        public NotificationItem(string text, string linkText, Notification.Callback callback)
        {
            Text = text;
            LinkText = linkText;
            Action = callback;
        }

        public string Text { get; private set; }
        public string LinkText { get; private set; }
        public Notification.Callback Action { get; private set; }
    }
}
