using System.Collections.Generic;
using System.Linq;

namespace PlatformCommon
{
    /// <summary>
    /// The motion sessions of this run, newest last.
    /// </summary>
    public class SessionManager
    {
        readonly List<SessionItem> items = new List<SessionItem>();

        public List<SessionItem> Items
        {
            get { lock (items) return items.ToList(); }
        }

        public SessionItem Add(SessionItem item)
        {
            lock (items)
                items.Add(item);
            return item;
        }

        /// <summary>
        /// The platform changes its session in place; the sessions page reads the items as they are.
        /// </summary>
        public void Update(SessionItem item)
        {
        }
    }
}
