/*
 * Listens to the ProfileManager's ProfileSelected event and records, per module key and variant,
 * the profile key last chosen. On a module change it looks up that record and selects the profile
 * again. An exact variant match wins, and a record with a null variant is the fallback. Items is
 * saved and loaded as an XML list, and loading replaces the whole list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PlatformCommon.Interface;

namespace PlatformCommon
{
    public class PreferredProfileItem
    {
        public string ModuleKey;
        public string Variant;
        public string ProfileKey;
    }

    /// <summary>
    /// Remembers the profile last selected with each game module (and variant) and selects it
    /// again when that module is selected; saved in Platforms/&lt;Name&gt;/PreferredProfiles.xml.
    /// </summary>
    public class PreferredProfileManager
    {
        readonly IPlatform platform;
        IModule module;

        public List<PreferredProfileItem> Items { get; set; } = new List<PreferredProfileItem>();

        public PreferredProfileManager(IPlatform platform)
        {
            this.platform = platform;
            // Subscribes only if a ProfileManager exists at construction; the subscription is
            // never attempted again later.
            if (Profile != null)
                Profile.ProfileSelected += Profile_Selected;
        }

        ProfileManager Profile
        {
            // Fetched on every access. It is null when the platform is null or its "Profile"
            // object is not a ProfileManager.
            get { return platform?.GetObject("Profile") as ProfileManager; }
        }

        PreferredProfileItem Find(IModule m)
        {
            string variant = m?.Info?.Variant;
            // Example: with records (A, null, p1) and (A, X, p2), module A with variant X finds
            // p2, and with variant Y falls back to p1.
            return Items.FirstOrDefault(i => i.ModuleKey == m?.Key && i.Variant == variant)
                ?? Items.FirstOrDefault(i => i.ModuleKey == m?.Key && i.Variant == null);
        }

        void Profile_Selected(string key)
        {
            // A profile selected before any Module_Changed call is not recorded.
            if (module == null)
                return;
            string variant = module.Info?.Variant;
            // Matches the exact variant only, so a choice made under a variant adds its own record
            // and never overwrites the null-variant fallback.
            PreferredProfileItem item = Items.FirstOrDefault(i => i.ModuleKey == module.Key && i.Variant == variant);
            if (item == null)
                Items.Add(item = new PreferredProfileItem { ModuleKey = module.Key, Variant = variant });
            item.ProfileKey = key;
        }

        public void Module_Changed(IModule m)
        {
            module = m;
            PreferredProfileItem item = Find(m);
            // Skips a profile key that no longer exists and a profile that is already selected.
            if (item != null && Profile != null && Profile.Get(item.ProfileKey) != null && Profile.SelectedProfileKey != item.ProfileKey)
                Profile.SelectByKey(item.ProfileKey);
        }

        public void Module_Variant_Changed(IModule m)
        {
            Module_Changed(m);
        }

        static string FilePath(string name)
        {
            return Path.Combine(SettingsManager.GetFolderPath(Path.Combine("Platforms", name)), "PreferredProfiles.xml");
        }

        public void SaveToFile(string name)
        {
            string path = FilePath(name);
            // Creates the folder if it is missing; File.Create overwrites any existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(List<PreferredProfileItem>)).Serialize(stream, Items);
        }

        public void LoadFromFile(string name)
        {
            string path = FilePath(name);
            // A missing file leaves the current Items as they are.
            if (!File.Exists(path))
                return;
            try
            {
                using (var stream = File.OpenRead(path))
                    Items = (List<PreferredProfileItem>)new XmlSerializer(typeof(List<PreferredProfileItem>)).Deserialize(stream);
            }
            catch (Exception e)
            {
                // On a read or parse error Items stays unchanged, because it is assigned only
                // after Deserialize returns.
                Console.Error.WriteLine("Preferred profiles: cannot read " + path + ": " + e.Message);
            }
        }
    }
}
