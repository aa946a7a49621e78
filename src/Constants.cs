/*
 * Holds the home screen's app tables as parallel arrays, together with their localized names,
 * tooltips and images, their setup download addresses, and registry lookups for install folders
 * and the default browser. Entry i of every Essential array describes the same app, and likewise
 * for the Tools arrays, so those arrays must keep the same length and order. The static
 * constructor fills the resource arrays before any field is read. The registry helpers all go
 * through RegGetString, which tells whether a value exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Microsoft.Win32;

namespace SolneNo
{
    /// <summary>
    /// 홈 화면의 앱 목록(XAML의 Tag 순서: 오피스 앱 1xx, 도구 모음 2xx)과 설치 경로, 레지스트리 조회
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Base address of setup files; each file name is the product followed by _Setup.exe, the
        /// same name AppsDownloadClient saves under.
        /// </summary>
        private const string DownloadServer = "https://download.talretec.example/";

        // 오피스 앱
        public static string[] EssentialAppsArray = { "HwpV11", "HCellV11", "HShowV11", "HpdfV11", "HwordV11" };
        /// <summary>
        /// Executable names, in the same order as EssentialAppsArray.
        /// </summary>
        public static string[] EssentialAppsPath = { "HwpV11.exe", "HCellV11.exe", "HShowV11.exe", "HpdfV11.exe", "HwordV11.exe" };
        public static string[] EssentialAppsDownloadURL =
        {
            DownloadServer + "HwpV11_Setup.exe",
            DownloadServer + "HCellV11_Setup.exe",
            DownloadServer + "HShowV11_Setup.exe",
            DownloadServer + "HpdfV11_Setup.exe",
            DownloadServer + "HwordV11_Setup.exe"
        };
        /// <summary>
        /// Sized from EssentialAppsArray so index i matches; SetResource fills these.
        /// </summary>
        public static string[] EssentialAppsName = new string[EssentialAppsArray.Length];
        public static string[] EssentialAppsToolTip = new string[EssentialAppsArray.Length];
        public static string[] EssentialShortCutName = new string[EssentialAppsArray.Length];
        public static Bitmap[] EssentialAppsImagePng = new Bitmap[EssentialAppsArray.Length];
        public static Bitmap[] EssentialAppsNetfficeIcon = new Bitmap[EssentialAppsArray.Length];

        // 도구 모음
        public static string[] ToolsAppsArray =
        {
            "HConfig", "TalretecDic", "TalretecFinder", "TalretecPrivacy", "CloudClipboard", "HOCR",
            "MalangMalangPlatfom", "DramezaSpace", "TalretecTT", "Talkafe", "Wepubl"
        };
        public static string[] ToolsAppsPath =
        {
            "HConfig.exe", "TalretecDic.exe", "TalretecFinder.exe", "TalretecPrivacy.exe", "CloudClipboard.exe", "HOCR.exe",
            "MalangMalangPlatfom.exe", "DramezaSpace.exe", "MalangMalangTalretecTT.exe", "Talkafe.exe", "Wepubl.exe"
        };
        /// <summary>
        /// Matches ToolsAppsArray by index; null means the tool has no download address here, which
        /// holds for all but the last two.
        /// </summary>
        public static string[] ToolsAppsDownloadURL =
        {
            null, null, null, null, null, null, null, null, null,
            DownloadServer + "Talkafe_Setup.exe",
            DownloadServer + "Wepubl_Setup.exe"
        };
        public static string[] ToolsAppsName = new string[ToolsAppsArray.Length];
        public static string[] ToolsAppsToolTip = new string[ToolsAppsArray.Length];
        public static string[] ToolsShortCutName = new string[ToolsAppsArray.Length];
        public static Bitmap[] ToolsAppsImagePng = new Bitmap[ToolsAppsArray.Length];

        // 통합 설치(IntAddin)로 받는 오피스 앱, TFOffice에서 보이지 않는 앱
        public static List<string> IntAddinAppsIndex = new List<string> { "100", "101", "102", "104" };
        public static List<string> TFOfficeExceptAppsIndex = new List<string> { "204", "206", "207", "208" };
        public static string IntAddinSetup = "DramezaOfficeIntAddin";
        public static string IntAddinIndex = "";

        /// <summary>
        /// Ends with a backslash so a file name can be appended by plain concatenation.
        /// </summary>
        public static string AppDownloadDir = Path.Combine(Path.GetTempPath(), "SolneNo") + @"\";

        public static string regNetfficePath = @"Software\Talretec\Netffice";                                         // HKLM, productID
        public static string regNetfficeInstallPath = @"Software\Microsoft\Windows\CurrentVersion\App Paths\DramezaSpace.exe"; // HKLM, 기본값
        public static string regWepublInstallPath = @"Wepubl\DefaultIcon";                                            // HKCR, 기본값
        public static string regTalkafeInstallPath = @"Software\Talretec\Talkafe";                                    // HKCU, ProgramPath
        private static string regInstallPath = @"Software\Talretec\DramezaOffice\11.0";                              // HKLM, Path
        private static string regAppPaths = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";
        private static string regHttpUserChoice = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";

        public static bool IsNetfficeInstalled = false;
        public static string MalangMalangDramezaSpaceUrl = "https://dramezaspace.malangmalang.example/download";
        public static string MalangMalngTalretecTTUrl = "https://talretectt.malangmalang.example/";
        public static string MalangMalngPlatfomUrl = "https://www.malangmalang.example/";

        static Constants()
        {
            // HomePage.xaml이 이름 배열에 바인딩하므로 미리 채운다.
            SetResource();
        }

        /// <summary>
        /// Reads Properties.Resources.Culture at call time, so calling it again after the culture
        /// changes reloads every name, tooltip and image.
        /// </summary>
        public static void SetResource()
        {
            SetResource(EssentialAppsArray, EssentialAppsName, EssentialAppsToolTip, EssentialShortCutName, EssentialAppsImagePng);
            SetResource(ToolsAppsArray, ToolsAppsName, ToolsAppsToolTip, ToolsShortCutName, ToolsAppsImagePng);

            for (int i = 0; i < EssentialAppsArray.Length; i++)
            {
                // A resource that does not exist leaves null in the entry, as ResourceManager
                // returns null for a missing name.
                EssentialAppsNetfficeIcon[i] = (Bitmap)Properties.Resources.ResourceManager.GetObject(EssentialAppsArray[i] + "NetfficeImage", Properties.Resources.Culture);
            }
        }

        private static void SetResource(string[] Apps, string[] Names, string[] ToolTips, string[] ShortCutNames, Bitmap[] Images)
        {
            for (int i = 0; i < Apps.Length; i++)
            {
                // DramezaSpace의 이름과 툴팁은 Netffice24 리소스
                string Name = "HomePage_" + (Apps[i] == "DramezaSpace" ? "Netffice24" : Apps[i]);
                // Example: HwpV11 looks up HomePage_HwpV11Title and HomePage_HwpV11ToolTip;
                // DramezaSpace looks up HomePage_Netffice24Title, while its image still uses
                // DramezaSpaceImage.
                Names[i] = Properties.Resources.ResourceManager.GetString(Name + "Title", Properties.Resources.Culture);
                ToolTips[i] = Properties.Resources.ResourceManager.GetString(Name + "ToolTip", Properties.Resources.Culture);
                // The shortcut name is the same localized title.
                ShortCutNames[i] = Names[i];
                Images[i] = (Bitmap)Properties.Resources.ResourceManager.GetObject(Apps[i] + "Image", Properties.Resources.Culture);
            }
        }

        public static string PrepareIntAddinSetup()
        {
            // Same naming pattern as the other setup addresses.
            return DownloadServer + IntAddinSetup + "_Setup.exe";
        }

        public static bool IsIntAddinDownloading()
        {
            // True while the integrated setup is queued, matched by product name.
            foreach (AppInfo Element in HomePage.DownloadWaiting)
            {
                if (Element.Product == IntAddinSetup)
                {
                    return true;
                }
            }
            return false;
        }

        // 오피스 설치 폴더(\로 끝남), 설치되지 않았으면 null
        public static string GetInstallPath()
        {
            string InstallPath = null;
            // A missing or empty Path value counts as not installed.
            if (!RegGetString(Registry.LocalMachine, regInstallPath, "Path", ref InstallPath) || InstallPath == "")
            {
                return null;
            }
            // Example: C:\Office becomes C:\Office\.
            return InstallPath.EndsWith(@"\") ? InstallPath : InstallPath + @"\";
        }

        // 앱의 App Paths에 등록된 폴더, 없으면 오피스 설치 폴더
        public static string GetInstallPath(string App)
        {
            string AppPath = null;
            // A value with no backslash is a bare name rather than a folder, so the lookup falls
            // back to the office folder.
            if (RegGetString(Registry.LocalMachine, regAppPaths + App, "", ref AppPath) && AppPath.Contains(@"\"))
            {
                AppPath = AppPath.Trim('"');
                // Example: "C:\X\a.exe" loses its quotes, then everything after the last backslash
                // is cut, giving C:\X\.
                return AppPath.Substring(0, AppPath.LastIndexOf('\\') + 1);
            }
            return GetInstallPath();
        }

        // AppData\Common\SolneNo (ApplicationData 뒤에 붙인다)
        public static string GetAppdataCommonPath()
        {
            return @"\Common\SolneNo";
        }

        // 설치 폴더 안의 OptionInfo.xml
        public static string GetBinOptionInfoPath()
        {
            return "OptionInfo.xml";
        }

        // 값이 있으면 true. 이름이 ""이면 기본값
        public static bool RegGetString(RegistryKey Root, string SubKey, string Name, ref string Value)
        {
            using (RegistryKey Key = Root.OpenSubKey(SubKey))
            {
                // A missing key gives null and so false; Value is left untouched whenever false is
                // returned.
                object Data = (Key == null) ? null : Key.GetValue(Name);
                if (Data == null)
                {
                    return false;
                }
                // Non-string data is turned into text by ToString, so a DWORD becomes its decimal
                // digits.
                Value = Data.ToString();
                return true;
            }
        }

        // 기본 브라우저(http UserChoice의 ProgId가 여는 프로그램), 없으면 null
        public static string GetBrowserPath()
        {
            string ProgId = null;
            string Command = null;
            // The second lookup runs only when a ProgId was found.
            if (!RegGetString(Registry.CurrentUser, regHttpUserChoice, "ProgId", ref ProgId) ||
                !RegGetString(Registry.ClassesRoot, ProgId + @"\shell\open\command", "", ref Command))
            {
                return null;
            }

            // "C:\...\browser.exe" --옵션 "%1" 또는 C:\...\browser.exe %1
            if (Command.StartsWith("\""))
            {
                // Example: "C:\B\b.exe" -- "%1" gives C:\B\b.exe, the text between the first two
                // quotes.
                return Command.Substring(1, Command.IndexOf('"', 1) - 1);
            }
            int Exe = Command.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            // Example: C:\B\b.exe %1 is cut just after .exe; a command without .exe is returned
            // whole.
            return (Exe < 0) ? Command : Command.Substring(0, Exe + 4);
        }
    }
}
