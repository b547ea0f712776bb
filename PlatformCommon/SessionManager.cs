using System.Collections.Generic;
using System.Linq;

namespace PlatformCommon
{
    public delegate void SessionEventHandler(SessionItem item);

    /// <summary>
    /// The motion sessions of this run, newest last.
    /// </summary>
    public class SessionManager
    {
        readonly List<SessionItem> items = new List<SessionItem>();
        public event SessionEventHandler SessionAdded;
        public event SessionEventHandler SessionUpdated;

        public List<SessionItem> Items
        {
            get { lock (items) return items.ToList(); }
        }

        public SessionItem Add(SessionItem item)
        {
            lock (items)
                items.Add(item);
            SessionAdded?.Invoke(item);
            return item;
        }

        public void Update(SessionItem item)
        {
            SessionUpdated?.Invoke(item);
        }
    }
}
