/*
 * xUnit tests that run RegistryHelper against the real registry. They write per-user values
 * through the helper and read them back. They also plant machine-wide values directly under
 * HKEY_LOCAL_MACHINE to check the helper's global reads, its reboot-flag removal and its Defender
 * setting lookup. Each test cleans up what it planted.
 */
using System;
using JalraLia.NET.Common.Utils;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    // All registry tests stay in one class: they share RegistryHelper.strRegKey and one registry, so they must not run in parallel.
    public class RegistryHelperTests
    {
        /// <summary>
        /// Namespace for test-only values, so most tests leave the config namespace alone.
        /// </summary>
        private const string NS = "Tests";
        private const string DEFENDER_KEY = @"SOFTWARE\Microsoft\Windows Defender\Windows Defender Exploit Guard\Controlled Folder Access";

        /// <summary>
        /// Writes straight to HKEY_LOCAL_MACHINE without going through RegistryHelper, so global
        /// reads are checked against independently planted data.
        /// </summary>
        private static void SetGlobal(string path, string name, object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The null-conditional call and the false argument make cleanup a no-op when the key or
        /// the value is already gone.
        /// </summary>
        private static void DeleteGlobal(string path, string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path, true))
            {
                key?.DeleteValue(name, false);
            }
        }

        [Fact]
        public void StringIsStoredAndMissingOneGivesDefault()
        {
            RegistryHelper.SetString(RegistryHelper.CONFIG_NAMESPACE, RegistryHelper.LANGUAGE, "de");

            Assert.Equal("de", RegistryHelper.GetString(RegistryHelper.CONFIG_NAMESPACE, RegistryHelper.LANGUAGE, "en"));
            Assert.Equal("en", RegistryHelper.GetString(RegistryHelper.CONFIG_NAMESPACE, "NoSuchValue", "en"));
        }

        [Fact]
        public void NumbersAreReadBack()
        {
            RegistryHelper.SetValue(NS, RegistryHelper.FAVORITES_COUNT, 7);
            // 5000000000 is above int.MaxValue, so this value needs the long overload and a long
            // default to read back.
            RegistryHelper.SetValue(NS, "Long", 5000000000L);
            RegistryHelper.SetValue(NS, "UInt", 4000000000u);

            Assert.Equal(7, RegistryHelper.GetValue(NS, RegistryHelper.FAVORITES_COUNT, 0));
            Assert.Equal(5000000000L, RegistryHelper.GetValue(NS, "Long", 0L));
            // 4000000000 is above int.MaxValue. The test expects the int-typed read, cast to uint,
            // to give back the stored number, which holds only if the int keeps the same 32 bits.
            Assert.Equal(4000000000u, (uint)RegistryHelper.GetValue(NS, "UInt", 0));
        }

        [Fact]
        public void FlagIsReadBackAndMissingOneGivesDefault()
        {
            RegistryHelper.SetValue(NS, RegistryHelper.USE_TURBO_FOR_CONTROLLER_BUTTON, true);

            Assert.True(RegistryHelper.GetBool(NS, RegistryHelper.USE_TURBO_FOR_CONTROLLER_BUTTON, false));
            Assert.True(RegistryHelper.GetBool(NS, "NoSuchFlag", true));
        }

        [Fact]
        public void DeletedValueNoLongerExists()
        {
            RegistryHelper.SetString(NS, RegistryHelper.IMPORT_PARAM, "x");
            Assert.True(RegistryHelper.ValueExists(NS, RegistryHelper.IMPORT_PARAM));

            RegistryHelper.DeleteValue(NS, RegistryHelper.IMPORT_PARAM);
            Assert.False(RegistryHelper.ValueExists(NS, RegistryHelper.IMPORT_PARAM));

            // Deleting a value that is already gone is expected not to throw.
            RegistryHelper.DeleteValue(NS, RegistryHelper.IMPORT_PARAM);
        }

        [Fact]
        public void KeyIsCreatedAndDeleted()
        {
            RegistryHelper.SetString(RegistryHelper.CONFIG_NAMESPACE, RegistryHelper.LANGUAGE, "en");
            RegistryHelper.CreateKey(RegistryHelper.CONFIG_NAMESPACE, "Confirmations");
            Assert.True(RegistryHelper.KeyExists(RegistryHelper.CONFIG_NAMESPACE, "Confirmations"));

            // The key is deleted by its full path but checked by namespace and name, so
            // CONFIRMATION_REG_PATH must name the same key as CONFIG_NAMESPACE plus
            // "Confirmations".
            RegistryHelper.DeleteKey(RegistryHelper.CONFIRMATION_REG_PATH);
            Assert.False(RegistryHelper.KeyExists(RegistryHelper.CONFIG_NAMESPACE, "Confirmations"));
        }

        [Fact]
        public void GlobalStringIsReadFromLocalMachine()
        {
            SetGlobal(RegistryHelper.strProgramKey + NS, "Path", "/opt/dtlite");
            SetGlobal(RegistryHelper.strProgramKey, "Path", "/opt");

            // With the global flag, the read comes from strProgramKey plus the namespace. An empty
            // namespace reads strProgramKey itself, and an absent namespace key gives the default.
            Assert.Equal("/opt/dtlite", RegistryHelper.GetString(NS, "Path", "none", true));
            Assert.Equal("/opt", RegistryHelper.GetString("", "Path", "none", true));
            Assert.Equal("none", RegistryHelper.GetString("NoSuchNamespace", "Path", "none", true));

            DeleteGlobal(RegistryHelper.strProgramKey + NS, "Path");
            DeleteGlobal(RegistryHelper.strProgramKey, "Path");
        }

        [Fact]
        public void RebootFlagIsDeleted()
        {
            SetGlobal(RegistryHelper.strProgramKey + NS, "r", 1);

            // Unlike the other helper calls, this one takes the full key path rather than a
            // namespace.
            RegistryHelper.DeleteGlobalRebootFlag(RegistryHelper.strProgramKey + NS);

            using (var key = Registry.LocalMachine.OpenSubKey(RegistryHelper.strProgramKey + NS))
            {
                // The key is not null here because SetGlobal created it.
                Assert.Null(key.GetValue("r"));
            }
        }

        [Fact]
        public void ControlledFolderAccessIsReadFromDefenderSetting()
        {
            SetGlobal(DEFENDER_KEY, "EnableControlledFolderAccess", 1);
            Assert.True(RegistryHelper.GetWinDefenderControlledForlder());

            DeleteGlobal(DEFENDER_KEY, "EnableControlledFolderAccess");
            // A missing setting is expected to read as false, not to throw.
            Assert.False(RegistryHelper.GetWinDefenderControlledForlder());
        }

        [Fact]
        public void BlankRegKeyThrows()
        {
            // strRegKey is static and shared by every test, so it is saved and then restored in
            // finally, even when the assertion fails.
            string strRegKey = RegistryHelper.strRegKey;
            RegistryHelper.strRegKey = " ";
            try
            {
                Assert.Throws<ArgumentException>(() => RegistryHelper.GetString(NS, RegistryHelper.LANGUAGE, ""));
            }
            finally
            {
                RegistryHelper.strRegKey = strRegKey;
            }
        }
    }
}
