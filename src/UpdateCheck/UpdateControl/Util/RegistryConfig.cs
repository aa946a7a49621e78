using Microsoft.Win32;

namespace SolneNo.UpdateCheck.UpdateControl.Util
{
    /// <summary>
    /// Opens the update key under HKLM, or one of its subkeys.
    /// </summary>
    class RegistryConfig
    {
        private static readonly string REG_UPDATE_KEY = @"Software\Talretec\Shared\TalretecUpdate";

        //  읽기 전용. 키가 없으면 null
        public static void OpenUpdateHKLM(ref RegistryKey key)
        {
            key = Registry.LocalMachine.OpenSubKey(REG_UPDATE_KEY);
        }

        public static void OpenUpdateHKLM(ref RegistryKey key, string subKey)
        {
            key = Registry.LocalMachine.OpenSubKey(REG_UPDATE_KEY + @"\" + subKey);
        }

        //  쓰기용. 키가 없으면 만든다
        public static void OpenWriteUpdateHKLM(ref RegistryKey key, string subKey)
        {
            key = Registry.LocalMachine.CreateSubKey(REG_UPDATE_KEY + @"\" + subKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
        }
    }
}
