/*
 * A registry of pages. Add appends a PageItem and Get returns the first with a matching key, or
 * null. Duplicate keys are not rejected, so Get never finds a later page that shares a key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PlatformCommon
{
    public class PageItem
    {
        public string Key;
        public string Text;
        public Type PageType;
        public Image Icon;
        public string Owner;
    }

    /// <summary>
    /// The pages a platform offers; the host creates each PageType with the platform.
    /// </summary>
    public class PageManager
    {
        public List<PageItem> Items { get; } = new List<PageItem>();

        public void Add(string key, string text, Type pageType, Image icon, string owner)
        {
            Items.Add(new PageItem { Key = key, Text = text, PageType = pageType, Icon = icon, Owner = owner });
        }

        public PageItem Get(string key)
        {
            return Items.FirstOrDefault(i => i.Key == key);
        }
    }
}
