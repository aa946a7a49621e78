/*
 * Shared registry setup for the tests that use the update key under HKLM. An xUnit collection runs
 * them in sequence, and the base class deletes the key both before and after each test.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace SolneNo.Tests
{
    // The tests that write the update key run one after another, and the key is removed after each.
    [CollectionDefinition("Update registry")]
    public class UpdateRegistryCollection
    {
    }

    public abstract class UpdateRegistryTest : IDisposable
    {
        protected const string UpdateKey = @"Software\Talretec\Shared\TalretecUpdate";

        protected UpdateRegistryTest()
        {
            Registry.LocalMachine.DeleteSubKeyTree(UpdateKey, false);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(UpdateKey, false);
        }

        /// <summary>
        /// Takes name, value pairs, and an empty subKey means the update key itself. Values keep
        /// their type, so the string "1" and the int 1 are stored differently.
        /// </summary>
        protected static void SetValues(string subKey, params object[] namesAndValues)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey == "" ? UpdateKey : UpdateKey + @"\" + subKey))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                }
            }
        }

        /// <summary>
        /// Returns null when either the subkey or the value is missing.
        /// </summary>
        protected static object GetValue(string subKey, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey == "" ? UpdateKey : UpdateKey + @"\" + subKey))
            {
                return (key == null) ? null : key.GetValue(name);
            }
        }
    }
}
