using System.Windows.Forms;

namespace PlatformCommon.Controls
{
    /// <summary>
    /// Shows a NotificationItem as a line of text whose link runs the item's callback; hidden
    /// while it has no item.
    /// </summary>
    public class Notification : LinkLabel
    {
        public delegate void Callback();

        NotificationItem item;

        public Notification()
        {
            Visible = false;
            LinkClicked += (s, e) => item?.Action?.Invoke();
        }

        public NotificationItem Item
        {
            get { return item; }
            set
            {
                item = value;
                Visible = item != null;
                if (item == null)
                    return;
                Text = item.Text;
                int start = item.LinkText == null ? -1 : item.Text.IndexOf(item.LinkText);
                LinkArea = start < 0 ? new LinkArea(0, 0) : new LinkArea(start, item.LinkText.Length);
            }
        }
    }
}
