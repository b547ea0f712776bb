/*
 * Stores one named profile as a flat list of key/value pairs, looked up by the string form of the
 * key, which for an enum member is its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlatformCommon
{
    public class ProfileValue
    {
        public string Key;
        public double Value;
    }

    /// <summary>
    /// A named set of profile values (one per profile enum member). IsDefault marks the presets the
    /// platform makes itself.
    /// </summary>
    public class ProfileItem
    {
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public HotKeyItem HotKey { get; set; }
        public List<ProfileValue> Values { get; set; } = new List<ProfileValue>();

        public ProfileItem()
        {
        }

        /// <summary>
        /// Makes the same deep copy as the constructor below, then replaces the copied Name with
        /// the given one.
        /// </summary>
        public ProfileItem(string name, ProfileItem source, bool isDefault)
            : this(source, isDefault)
        {
            Name = name;
        }

        /// <summary>
        /// Copies each value into a new ProfileValue, so editing the copy leaves source unchanged.
        /// HotKey is not copied and stays null.
        /// </summary>
        public ProfileItem(ProfileItem source, bool isDefault)
        {
            Name = source.Name;
            IsDefault = isDefault;
            Values = source.Values.Select(v => new ProfileValue { Key = v.Key, Value = v.Value }).ToList();
        }

        public string Key
        {
            get { return Name; }
        }

        /// <summary>
        /// Searches the list in order, comparing Key to key.ToString(); the first match wins. A
        /// missing key returns false with value 0.
        /// </summary>
        public bool TryGetValue(object key, out double value)
        {
            string name = key.ToString();
            ProfileValue entry = Values.FirstOrDefault(v => v.Key == name);
            value = entry == null ? 0 : entry.Value;
            return entry != null;
        }

        /// <summary>
        /// A missing key returns 0, which looks the same as a stored 0; use TryGetValue to tell the
        /// two apart.
        /// </summary>
        public double GetValue(object key)
        {
            TryGetValue(key, out double value);
            return value;
        }

        /// <summary>
        /// Overwrites the first entry with this key or appends a new one, so a list built only
        /// through this method has no duplicate keys.
        /// </summary>
        public void SetValue(object key, double value)
        {
            string name = key.ToString();
            ProfileValue entry = Values.FirstOrDefault(v => v.Key == name);
            if (entry == null)
                Values.Add(new ProfileValue { Key = name, Value = value });
            else
                entry.Value = value;
        }
    }
}
