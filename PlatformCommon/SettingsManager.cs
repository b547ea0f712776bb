/*
 * Keeps the values of one settings enum in memory, keyed by member name, with defaults taken from
 * each member's SettingsAttributes, and saves or loads them as a list of key/value entries in an
 * XML file under the program's folder. GenerateAttributes must run first, because defaults,
 * VerifySettings and loading all go by the keys it records; GenerateDefaultSettings then fills the
 * values. Every read and write of the values goes through one lock, and SetValue raises
 * SettingsChanged outside it. The serializer is built from the runtime types of the current values
 * and defaults, plus any added with AddExtraType, so boxed values of those types can round-trip
 * through the object field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace PlatformCommon
{
    /// <summary>
    /// Marks a member of a settings enum and gives its default value; the boxed type of the
    /// default is the type the setting keeps.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SettingsAttributes : Attribute
    {
        /// <summary>
        /// With a null default the value stays null after GenerateDefaultSettings, and
        /// VerifySettings keeps whatever is stored for that key without converting it.
        /// </summary>
        public object DefaultValue { get; set; }
    }

    public delegate void SettingsChangedEventHandler();

    /// <summary>
    /// One saved value; the file is a list of these.
    /// </summary>
    public class SettingsEntry
    {
        public string Key;
        /// <summary>
        /// Typed as object, so the serializer writes each boxed value with its type; this works
        /// only for types passed to the XmlSerializer in CreateSerializer.
        /// </summary>
        public object Value;
    }

    /// <summary>
    /// Keeps the values of one settings enum, with their defaults from SettingsAttributes, and
    /// saves them to a plain XML file per (folder, name) under the program's folder.
    /// </summary>
    public class SettingsManager
    {
        readonly Dictionary<string, SettingsAttributes> attributes = new Dictionary<string, SettingsAttributes>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<Type> extraTypes = new List<Type>();
        readonly object sync = new object();

        public event SettingsChangedEventHandler SettingsChanged;

        public static string GetFolderPath(string folder)
        {
            // A null folder becomes "", which gives the program's base directory itself.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder ?? "");
        }

        public void GenerateAttributes(Type settingsEnum)
        {
            // A member without the attribute still gets a key, with a null default; calling this
            // again overwrites the entries by name.
            foreach (FieldInfo field in settingsEnum.GetFields(BindingFlags.Public | BindingFlags.Static))
                attributes[field.Name] = field.GetCustomAttribute<SettingsAttributes>() ?? new SettingsAttributes();
        }

        public void GenerateDefaultSettings()
        {
            lock (sync)
                foreach (var pair in attributes)
                    values[pair.Key] = pair.Value.DefaultValue;
        }

        public void AddExtraType(Type type)
        {
            if (!extraTypes.Contains(type))
                extraTypes.Add(type);
        }

        /// <summary>The settings' keys, in their enum's order.</summary>
        public List<string> Keys
        {
            get { return attributes.Keys.ToList(); }
        }

        public SettingsAttributes GetAttributes(object key)
        {
            // An unknown key gives null rather than throwing.
            attributes.TryGetValue(key.ToString(), out SettingsAttributes attribute);
            return attribute;
        }

        public object GetValue(object key)
        {
            lock (sync)
            {
                // A key that was never set gives null.
                values.TryGetValue(key.ToString(), out object value);
                return value;
            }
        }

        public void SetValue(object key, object value, bool notify = true)
        {
            lock (sync)
                values[key.ToString()] = value;
            // The event runs after the lock is released, so other threads are not blocked while
            // handlers run; pass notify false to change a value without raising it.
            if (notify)
                SettingsChanged?.Invoke();
        }

        /// <summary>
        /// The helpers convert a null value to the type's empty value: false, 0 or "".
        /// </summary>
        public bool GetBool(object key) { return Convert.ToBoolean(GetValue(key)); }
        public int GetInt(object key) { return Convert.ToInt32(GetValue(key)); }
        public short GetShort(object key) { return Convert.ToInt16(GetValue(key)); }
        public double GetDouble(object key) { return Convert.ToDouble(GetValue(key)); }
        public string GetString(object key) { return Convert.ToString(GetValue(key)); }

        /// <summary>
        /// Brings every value back to the type of its default; a value that cannot be converted,
        /// or a key the enum no longer holds, falls back to the default.
        /// </summary>
        public void VerifySettings()
        {
            lock (sync)
            {
                // The stale keys are copied with ToList first, because removing entries while
                // enumerating the dictionary throws.
                foreach (string key in values.Keys.Where(k => !attributes.ContainsKey(k)).ToList())
                    values.Remove(key);
                foreach (var pair in attributes)
                {
                    object def = pair.Value.DefaultValue;
                    if (!values.TryGetValue(pair.Key, out object value) || def == null || value == null)
                    {
                        // Only a missing key gets the default; a stored null stays null.
                        if (!values.ContainsKey(pair.Key))
                            values[pair.Key] = def;
                        continue;
                    }
                    Type type = def.GetType();
                    // An exact type match needs no conversion; a loaded 5.0 (double) against an
                    // int default of 3 becomes int 5 through ChangeType.
                    if (value.GetType() == type)
                        continue;
                    try
                    {
                        values[pair.Key] = type.IsEnum ? Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type)))
                                                       : Convert.ChangeType(value, type);
                    }
                    catch (Exception)
                    {
                        // A value such as "abc" against an int default throws in ChangeType and is
                        // reset to the default.
                        values[pair.Key] = def;
                    }
                }
            }
        }

        XmlSerializer CreateSerializer()
        {
            var types = new List<Type>(extraTypes);
            lock (sync)
                foreach (object value in values.Values.Concat(attributes.Values.Select(a => a.DefaultValue)))
                    if (value != null && !types.Contains(value.GetType()))
                        types.Add(value.GetType());
            // A new serializer is built on each load and save, because the set of value types can
            // change between calls.
            return new XmlSerializer(typeof(List<SettingsEntry>), types.ToArray());
        }

        static string FilePath(string folder, string name)
        {
            return Path.Combine(GetFolderPath(folder), name + ".xml");
        }

        /// <summary>
        /// A missing or unreadable file leaves the values as they are (the defaults on a first run).
        /// </summary>
        public void LoadFromFile(string folder, string name)
        {
            string path = FilePath(folder, name);
            if (!File.Exists(path))
                return;
            try
            {
                List<SettingsEntry> entries;
                using (var stream = File.OpenRead(path))
                    entries = (List<SettingsEntry>)CreateSerializer().Deserialize(stream);
                // Entries with a null key, or a key the enum lacks, are skipped; values are stored
                // as read, and conversion to the default's type is left to VerifySettings.
                lock (sync)
                    foreach (SettingsEntry entry in entries)
                        if (entry.Key != null && attributes.ContainsKey(entry.Key))
                            values[entry.Key] = entry.Value;
            }
            catch (Exception e)
            {
                // Entries are applied only after Deserialize succeeds, so any failure, including a
                // value of a type the serializer does not know, leaves every value unchanged.
                Console.Error.WriteLine("Settings: cannot read " + path + ": " + e.Message);
            }
        }

        public void SaveToFile(string folder, string name)
        {
            Directory.CreateDirectory(GetFolderPath(folder));
            List<SettingsEntry> entries;
            lock (sync)
                entries = values.Select(v => new SettingsEntry { Key = v.Key, Value = v.Value }).ToList();
            XmlSerializer serializer = CreateSerializer();
            string path = FilePath(folder, name);
            using (var stream = File.Create(path))
                serializer.Serialize(stream, entries);
        }

        /// <summary>
        /// Deletes every settings file in the folder.
        /// </summary>
        public void DeleteAllFile(string folder)
        {
            string path = GetFolderPath(folder);
            if (Directory.Exists(path))
                foreach (string file in Directory.GetFiles(path, "*.xml"))
                    File.Delete(file);
        }
    }
}
