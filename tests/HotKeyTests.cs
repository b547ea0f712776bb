/*
 * Tests hot keys through MainForm.RunHotKey, which returns whether a key ran an action. Keys do
 * nothing until HotKeysEnabled is set. A profile's own key selects that profile. A binding set
 * with SetBinding is written to the settings and read back after a reload. The platform's effects
 * show up only over later polls, so the tests wait for them with PollUntil.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    public class HotKeyTests
    {
        /// <summary>
        /// A BraviLia (no drives) initialised and polled as the main window runs it, with the host
        /// settings at their defaults.
        /// </summary>
        static Platforms.Variant.BraviLia.Platform Start(string name)
        {
            Program.LoadSettings();
            // The defaults are regenerated after loading so that no host setting left by an
            // earlier run carries into the test. HotKeysEnabled in particular must start off for
            // the first assertions.
            Program.Settings.GenerateDefaultSettings();
            return TestSetup.Start<Platforms.Variant.BraviLia.Platform>(name);
        }

        [Fact]
        public void KeyRunsItsActionOnlyWhileHotKeysAreEnabled()
        {
            var platform = Start("HotKeyTestEStop");
            var fault = (FaultManager)platform.GetObject("Fault");

            Assert.False(MainForm.RunHotKey(platform, Keys.Control | Keys.F12));
            // The pause gives a delayed action time to show. This way the unset fault proves the
            // key did nothing, not that it had not yet acted.
            System.Threading.Thread.Sleep(200);
            Assert.False(fault.IsFault(Platforms.Base.K01.FaultsK01.SoftwareEStop));

            Program.Settings.SetValue(ForceControlSettings.HotKeysEnabled, true, false);
            // F12 without Control is not the E-stop binding, so it runs nothing.
            Assert.False(MainForm.RunHotKey(platform, Keys.F12));
            Assert.False(MainForm.RunHotKey(platform, Keys.F8)); // Oculus: no platform action
            Assert.True(MainForm.RunHotKey(platform, Keys.Control | Keys.F12));
            // The fault appears on a later poll, not inside RunHotKey, so the test waits up to 2
            // s.
            Assert.True(PollUntil(platform, () => fault.IsFault(Platforms.Base.K01.FaultsK01.SoftwareEStop), 2000));
        }

        [Fact]
        public void ProfileHotKeySelectsItsProfile()
        {
            var platform = Start("HotKeyTestProfile");
            var profiles = (ProfileManager)platform.GetObject("Profile");
            HotKeyItem high = profiles.HotKeys.Single(h => h.Name == "Default - High");
            high.HotKey = Keys.F6;
            high.ModifierKey = Keys.Control;
            Program.Settings.SetValue(ForceControlSettings.HotKeysEnabled, true, false);

            Assert.True(MainForm.RunHotKey(platform, Keys.Control | Keys.F6));
            Assert.True(PollUntil(platform, () => profiles.SelectedProfileKey == "Default - High", 2000));
        }

        [Fact]
        public void RebindingIsSavedAndReadBack()
        {
            Program.LoadSettings();
            // Clearing the stored value puts GROUPPARK back on its default, Ctrl+F3, before it is
            // rebound.
            Program.Settings.SetValue(ForceControlHotKey.GROUPPARK, null, false);
            Assert.Equal(Keys.Control | Keys.F3, MainForm.GetBinding(ForceControlHotKey.GROUPPARK));
            MainForm.SetBinding(ForceControlHotKey.GROUPPARK, Keys.Control | Keys.Shift | Keys.P);
            try
            {
                Program.LoadSettings();
                Assert.Equal(Keys.Control | Keys.Shift | Keys.P, MainForm.GetBinding(ForceControlHotKey.GROUPPARK));
                Assert.Equal("park", MainForm.GetHotKeys(null).Single(h => h.HotKey == (Keys.Control | Keys.Shift | Keys.P)).ActionKey);
            }
            finally
            {
                // Restores the default binding and saves it, so the rebinding does not last beyond
                // this test.
                Program.Settings.SetValue(ForceControlHotKey.GROUPPARK, null, false);
                Program.SaveSettings();
            }
        }
    }
}
