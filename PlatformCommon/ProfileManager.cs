/*
 * Keeps a platform's profiles: the ProfileAttribute entries built from a profile enum, the
 * profiles keyed by name, the selected profile, and an alternate profile that GetValue reads while
 * UseAltProfile is set. GenerateAttributes must run before GenerateDefaultProfile, because the
 * Default profile is built from Attributes. VerifyProfilesWithAttributes also needs Attributes to
 * fill and clamp loaded values. LoadFromFile and SaveToFile remember the file name; after that,
 * Add, Update and Remove can save through Save, and before either call those saves do nothing.
 * Events report changes by key string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace PlatformCommon
{
    public delegate void ProfileItemEventHandler(string key);

    /// <summary>
    /// What a platform's profile file holds.
    /// </summary>
    public class ProfileFile
    {
        public string SelectedProfileKey;
        public bool SimpleMode;
        public bool ClipWarning;
        public List<ProfileItem> Items = new List<ProfileItem>();
    }

    /// <summary>
    /// The platform's profiles (presets of the values a profile enum describes), the selected one,
    /// and their file Platforms/&lt;Name&gt;/Profiles.xml.
    /// </summary>
    public class ProfileManager
    {
        /// <summary>
        /// Types passed to XmlSerializer so that derived types in the profile file can be written
        /// and read.
        /// </summary>
        readonly List<Type> extraTypes = new List<Type>();
        readonly bool enableHotkeys;
        /// <summary>
        /// Set by SaveToFile or LoadFromFile; while it is null, Save writes nothing.
        /// </summary>
        string fileName;
        /// <summary>
        /// Holds an object, not a key, so a later Add that replaces the profile of that name leaves
        /// this pointing at the replaced object.
        /// </summary>
        ProfileItem altProfile;

        public List<ProfileAttribute> Attributes { get; } = new List<ProfileAttribute>();
        public List<ProfileItem> Items { get; } = new List<ProfileItem>();
        public List<HotKeyItem> HotKeys { get; } = new List<HotKeyItem>();
        public ProfileItem DefaultProfile { get; private set; }
        /// <summary>
        /// Starts as Default so that Selected resolves to the Default profile before anything is
        /// loaded.
        /// </summary>
        public string SelectedProfileKey { get; private set; } = "Default";
        public bool SimpleMode { get; set; }
        public bool UseAltProfile { get; set; }
        public bool ClipWarning { get; set; }

        public event ProfileItemEventHandler ProfileItemChanged;
        public event ProfileItemEventHandler ProfileSelected;
        public event ProfileItemEventHandler ProfileUpdated;
        public event ProfileItemEventHandler ProfileRemoved;
        public event ProfileItemEventHandler ProfileAdded;

        public ProfileManager(bool enableHotkeys = false, bool enableTags1 = false, bool enableTags2 = false, bool enableTags3 = false)
        {
            this.enableHotkeys = enableHotkeys;
        }

        public ProfileItem Selected
        {
            // Falls back to DefaultProfile when the key names no profile; returns null only if
            // there is no Default either.
            get { return Get(SelectedProfileKey) ?? DefaultProfile; }
        }

        public void AddExtraType(Type type)
        {
            extraTypes.Add(type);
        }

        public void GenerateAttributes(Type profileEnum)
        {
            // Each enum member gets an entry; a member without ProfileAttribute gets one with that
            // type's own defaults. Each call appends, so calling twice duplicates every attribute,
            // and GetAttributes keeps returning the first copy.
            foreach (FieldInfo field in profileEnum.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                ProfileAttribute attribute = field.GetCustomAttribute<ProfileAttribute>() ?? new ProfileAttribute();
                // Key is always the member name, whatever the attribute holds, so it matches
                // key.ToString() of the enum value.
                attribute.Key = field.Name;
                attribute.Name = attribute.Name ?? field.Name;
                Attributes.Add(attribute);
            }
        }

        public ProfileAttribute GetAttributes(object key)
        {
            string name = key.ToString();
            // Returns the first match by key string, or null. Callers treat null as no clamping
            // and a default of 0.
            return Attributes.FirstOrDefault(a => a.Key == name);
        }

        public void UpdateAttributeVisibility(object key, bool visible)
        {
            ProfileAttribute attribute = GetAttributes(key);
            if (attribute != null)
                attribute.Visible = visible;
        }

        /// <summary>
        /// Makes the "Default" profile from the attributes' defaults.
        /// </summary>
        public void GenerateDefaultProfile()
        {
            // Builds a new DefaultProfile object each time; Add below then replaces any Items
            // entry named Default.
            DefaultProfile = new ProfileItem { Name = "Default", IsDefault = true };
            foreach (ProfileAttribute attribute in Attributes)
                DefaultProfile.SetValue(attribute.Key, attribute.DefaultValue);
            Add(DefaultProfile, false, false);
        }

        public ProfileItem Get(string key)
        {
            return Items.FirstOrDefault(i => i.Key == key);
        }

        /// <summary>
        /// Adds the profile, or replaces the one of the same name.
        /// </summary>
        public void Add(ProfileItem item, bool fireEvents, bool save)
        {
            // Profiles are matched by Key, which is Name, so names stay unique within Items and a
            // same-named profile replaces the old object.
            int index = Items.FindIndex(i => i.Key == item.Key);
            if (index >= 0)
                Items[index] = item;
            else
                Items.Add(item);
            if (fireEvents)
                ProfileAdded?.Invoke(item.Key);
            if (save)
                Save();
        }

        public void Remove(string key)
        {
            ProfileItem item = Get(key);
            // The Default profile is never removed, so Selected keeps its fallback.
            if (item == null || item == DefaultProfile)
                return;
            Items.Remove(item);
            ProfileRemoved?.Invoke(key);
            // Removing the selected profile moves the selection to Default and saves. Otherwise
            // the removal is written only by a later save.
            if (SelectedProfileKey == key)
                SelectByKey(DefaultProfile.Key, true);
        }

        /// <summary>
        /// Stores the changed values of a profile.
        /// </summary>
        public void Update(ProfileItem item)
        {
            // Saves first (when a file name is known) and then raises ProfileUpdated, so listeners
            // see the stored state.
            Add(item, false, true);
            ProfileUpdated?.Invoke(item.Key);
        }

        public void SelectByKey(string key, bool saveToFile = false, bool fireEvents = true)
        {
            // An unknown key is ignored: no event, no save, and the selection is unchanged.
            if (Get(key) == null)
                return;
            SelectedProfileKey = key;
            if (fireEvents)
                OnProfileSelected(key);
            if (saveToFile)
                Save();
        }

        /// <summary>
        /// Sets the profile GetValue reads while UseAltProfile is set (the attract profile).
        /// </summary>
        public void SelectAltByKey(string key, bool fireEvents)
        {
            // An unknown key falls back to the currently selected profile.
            altProfile = Get(key) ?? Selected;
            if (fireEvents)
                ProfileItemChanged?.Invoke(altProfile.Key);
        }

        public void OnProfileSelected(string key)
        {
            ProfileSelected?.Invoke(key);
        }

        ProfileItem Current
        {
            get { return UseAltProfile && altProfile != null ? altProfile : Selected; }
        }

        public double GetValue(object key)
        {
            // Current is the alternate profile only while UseAltProfile is set and one has been
            // chosen; otherwise it is Selected.
            ProfileItem item = Current;
            if (item != null && item.TryGetValue(key, out double value))
                return value;
            // A key missing from the profile reads as its attribute's default, or as 0 when no
            // attribute exists. For example, a missing MasterFilter reads 2.0.
            ProfileAttribute attribute = GetAttributes(key);
            return attribute == null ? 0 : attribute.DefaultValue;
        }

        /// <summary>
        /// Sets a value of the selected profile as the user changes it.
        /// </summary>
        public void SetValue(object key, double value)
        {
            ProfileAttribute attribute = GetAttributes(key);
            // Always writes to Selected, even while UseAltProfile makes GetValue read another
            // profile, and does not save the change.
            Selected.SetValue(key, attribute == null ? value : attribute.Clamp(value));
            ProfileItemChanged?.Invoke(key.ToString());
        }

        /// <summary>
        /// Sets a value of the selected profile to a percentage of its attribute's range.
        /// </summary>
        public void SetValuePercent(object key, double percent)
        {
            ProfileAttribute attribute = GetAttributes(key);
            if (attribute == null)
                return;
            // Maps percent linearly onto Min..Max, multiplies by Scale, then clamps. For example,
            // Min 10, Max 100 and 50 percent give 55 times Scale. It raises no event and does not
            // save.
            Selected.SetValue(key, attribute.Clamp((attribute.Min + (attribute.Max - attribute.Min) * percent * 0.01) * attribute.Scale));
        }

        /// <summary>
        /// Gives every profile every attribute (its default where missing) within range, and drops
        /// values no attribute has.
        /// </summary>
        public void VerifyProfilesWithAttributes()
        {
            foreach (ProfileItem item in Items)
            {
                // First drops values whose key has no attribute, such as the key of a renamed enum
                // member.
                item.Values.RemoveAll(v => GetAttributes(v.Key) == null);
                foreach (ProfileAttribute attribute in Attributes)
                    item.SetValue(attribute.Key, item.TryGetValue(attribute.Key, out double value) ? attribute.Clamp(value) : attribute.DefaultValue);
            }
        }

        /// <summary>
        /// Gives each profile a hotkey entry (no keys bound) when hotkeys are enabled.
        /// </summary>
        public void AddDefaultProfilesForHotKey()
        {
            if (!enableHotkeys)
                return;
            // Only profiles without a hotkey get one, so existing bindings survive repeated calls.
            foreach (ProfileItem item in Items.Where(i => i.HotKey == null))
                item.HotKey = new HotKeyItem();
        }

        /// <summary>
        /// Binds each profile's hotkey to selectprofile "platformName,profileKey".
        /// </summary>
        public void RegisterHotKeys(string platformName)
        {
            // Cleared even when hotkeys are disabled, so a disabled manager reports no hotkeys.
            HotKeys.Clear();
            if (!enableHotkeys)
                return;
            foreach (ProfileItem item in Items.Where(i => i.HotKey != null))
            {
                item.HotKey.Name = item.Name;
                item.HotKey.Category = platformName;
                item.HotKey.ActionKey = "selectprofile";
                // For example, platform Rig and profile Sport give the ActionArgs Rig,Sport.
                item.HotKey.ActionArgs = platformName + "," + item.Key;
                HotKeys.Add(item.HotKey);
            }
        }

        static string FilePath(string name)
        {
            return Path.Combine(SettingsManager.GetFolderPath(Path.Combine("Platforms", name)), "Profiles.xml");
        }

        XmlSerializer Serializer()
        {
            // Built anew on each call, so types added with AddExtraType before a save or load are
            // included.
            return new XmlSerializer(typeof(ProfileFile), extraTypes.ToArray());
        }

        void Save()
        {
            if (fileName != null)
                SaveToFile(fileName);
        }

        public void SaveToFile(string name)
        {
            fileName = name;
            string path = FilePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Items is the live list, not a copy, and everything in it is written, including
            // Default.
            var file = new ProfileFile { SelectedProfileKey = SelectedProfileKey, SimpleMode = SimpleMode, ClipWarning = ClipWarning, Items = Items };
            // File.Create truncates any existing file, so its previous contents are gone if
            // serialization then fails.
            using (var stream = File.Create(path))
                Serializer().Serialize(stream, file);
        }

        /// <summary>
        /// Adds the saved profiles (a saved one replaces the preset of its name); a missing file
        /// leaves the presets.
        /// </summary>
        public void LoadFromFile(string name)
        {
            // Remembered even when the file does not exist, so the next save creates it.
            fileName = name;
            string path = FilePath(name);
            if (!File.Exists(path))
                return;
            try
            {
                ProfileFile file;
                using (var stream = File.OpenRead(path))
                    file = (ProfileFile)Serializer().Deserialize(stream);
                // Saved profiles replace same-named ones, including Default, through Add with no
                // events and no saving.
                foreach (ProfileItem item in file.Items)
                    Add(item, false, false);
                // Points DefaultProfile at the loaded Default object, so the Remove guard and the
                // Selected fallback use the profile that is now in Items.
                DefaultProfile = Get(DefaultProfile?.Key ?? "Default") ?? DefaultProfile;
                // A missing key in the file keeps the current selection; a key that names no
                // profile makes Selected fall back to DefaultProfile.
                SelectedProfileKey = file.SelectedProfileKey ?? SelectedProfileKey;
                SimpleMode = file.SimpleMode;
                ClipWarning = file.ClipWarning;
            }
            catch (Exception e)
            {
                // A read or parse failure is only logged. Deserialize runs before any profile is
                // touched, so the profiles stay as they were.
                Console.Error.WriteLine("Profiles: cannot read " + path + ": " + e.Message);
            }
        }
    }
}
