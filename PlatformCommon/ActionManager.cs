using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PlatformCommon
{
    /// <summary>
    /// The platform's named actions (hotkeys, buttons, remote commands run them by key).
    /// </summary>
    public class ActionManager
    {
        public List<ActionItem> Items { get; } = new List<ActionItem>();

        public void Add(string key, string text, string category, string owner, Action<string> handler, bool hasArgs = false)
        {
            Items.Add(new ActionItem { Key = key, Text = text, Category = category, Owner = owner, Handler = handler, HasArgs = hasArgs });
        }

        public ActionItem Get(string key)
        {
            return Items.FirstOrDefault(i => i.Key == key);
        }

        /// <summary>
        /// Runs the action with this key; an unknown key does nothing and returns false.
        /// </summary>
        public bool ExecuteAction(string key, string args)
        {
            ActionItem item = Get(key);
            if (item == null)
                return false;
            item.Handler(args ?? "");
            return true;
        }

        /// <summary>
        /// Runs the action on a pool thread (some wait on the drives), logging what it throws.
        /// </summary>
        public void QueueAction(string key, string args, LogManager log)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    ExecuteAction(key, args);
                }
                catch (Exception e)
                {
                    log?.Add(key + ": " + e.Message, LogType.Error);
                }
            });
        }
    }
}
