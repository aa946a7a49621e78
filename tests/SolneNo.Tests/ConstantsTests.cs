/*
 * Tests two registry lookups in Constants by writing the keys each one reads, checking the result,
 * and deleting the keys again in finally. The first assertion of each test expects those keys to
 * be absent when the test starts.
 */
using Microsoft.Win32;
using Xunit;

namespace SolneNo.Tests
{
    // The lookups by which the home page finds each app's program.
    public class ConstantsTests
    {
        /// <summary>
        /// These are the keys the lookups read: the suite's install key with a Path value, one
        /// program's App Paths entry, and the user's default http handler choice.
        /// </summary>
        private const string InstallKey = @"Software\Talretec\DramezaOffice\11.0";
        private const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\HCellV11.exe";
        private const string UserChoiceKey = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";

        /// <summary>
        /// Creates the key if it is missing and sets one string value; an empty name sets the key's
        /// default value.
        /// </summary>
        private static void SetDefault(RegistryKey root, string subKey, string name, string value)
        {
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                key.SetValue(name, value);
            }
        }

        [Fact]
        public void AppFolderComesFromAppPathsElseFromTheSuiteFolder()
        {
            try
            {
                // Neither key exists yet, so the lookup gives null rather than an empty string.
                Assert.Null(Constants.GetInstallPath("HwpV11.exe"));

                SetDefault(Registry.LocalMachine, InstallKey, "Path", @"C:\Program Files\Drameza\Office");
                SetDefault(Registry.LocalMachine, AppPathsKey, "", @"""D:\Apps\Cell\HCellV11.exe""");
                // A program without its own App Paths entry falls back to the suite folder's Path,
                // returned with a trailing backslash added.
                Assert.Equal(@"C:\Program Files\Drameza\Office\", Constants.GetInstallPath("HwpV11.exe"));
                // The App Paths default value is quoted; the result drops the quotes and the file
                // name and keeps the folder with its backslash.
                Assert.Equal(@"D:\Apps\Cell\", Constants.GetInstallPath("HCellV11.exe"));
            }
            finally
            {
                // The false argument keeps a missing key from throwing, so cleanup also works when
                // an assertion failed before the key was created.
                Registry.LocalMachine.DeleteSubKeyTree(InstallKey, false);
                Registry.LocalMachine.DeleteSubKeyTree(AppPathsKey, false);
            }
        }

        [Fact]
        public void BrowserIsTheProgramOfTheHttpProgIdsOpenCommand()
        {
            try
            {
                Assert.Null(Constants.GetBrowserPath());

                SetDefault(Registry.CurrentUser, UserChoiceKey, "ProgId", "TestBrowserURL");
                SetDefault(Registry.ClassesRoot, @"TestBrowserURL\shell\open\command", "", @"""C:\Web Browser\browser.exe"" --single-argument %1");
                // A quoted command yields the text inside the quotes, even when the path holds a
                // space and arguments follow it.
                Assert.Equal(@"C:\Web Browser\browser.exe", Constants.GetBrowserPath());

                SetDefault(Registry.ClassesRoot, @"TestBrowserURL\shell\open\command", "", @"C:\Browser\browser.EXE -url %1");
                // Without quotes, the path ends after the executable name, here with an upper-case
                // .EXE, and the arguments are dropped.
                Assert.Equal(@"C:\Browser\browser.EXE", Constants.GetBrowserPath());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(UserChoiceKey, false);
                Registry.ClassesRoot.DeleteSubKeyTree("TestBrowserURL", false);
            }
        }
    }
}
