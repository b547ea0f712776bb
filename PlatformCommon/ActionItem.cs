/*
 * A named command with its label, category, owner and string-argument handler.
 */
using System;

namespace PlatformCommon
{
    public class ActionItem
    {
        public string Key;
        public string Text;
        public string Category;
        public string Owner;
        public bool HasArgs;
        public Action<string> Handler;
    }
}
