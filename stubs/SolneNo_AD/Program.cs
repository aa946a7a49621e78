// Stand-in for the suite's helper program SolneNo_AD.exe, which the launcher hands updates and
// start-menu shortcuts to. It stays running while a SolneNo process runs and polls the shared
// segment "HSSM" for the launcher's requests:
//   Left:x;Top:y;OpenUpdate               runs the program's own update check and answers
//                                         Left:x;Top:y;OpenHome;Latest:None (or Latest:Update)
//   CreateStartMenuShortCut;SelectIndex:N creates the start-menu shortcut of app N (tag 1xx office
//                                         apps, 2xx tools) where the home page looks for it
// Each request is emptied from the segment before it is worked on; the launcher waits for that.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Util;

namespace SolneNo
{
    static class Program
    {
        static void Main()
        {
            SharedMemoryHelper SharedMemory = new SharedMemoryHelper();

            while (Process.GetProcessesByName("SolneNo").Length > 0)
            {
                if (SharedMemory.OpenSharedMemory("HSSM", 2048))
                {
                    string[] Request = SharedMemory.ReadMemory().Split(';');

                    if (Request.Length == 3 && Request[2] == "OpenUpdate")
                    {
                        SharedMemory.ResetMemory();
                        // The reply is written at once, so the launcher never reads half of it.
                        string Latest = IsLatest() ? "None" : "Update";
                        SharedMemory.WriteMemory(string.Join(";", Request[0], Request[1], "OpenHome", "Latest:" + Latest));
                    }
                    else if (Request.Length == 2 && Request[0] == "CreateStartMenuShortCut" && Request[1].StartsWith("SelectIndex:"))
                    {
                        SharedMemory.ResetMemory();
                        CreateStartMenuShortCut(Convert.ToInt32(Request[1].Substring("SelectIndex:".Length)));
                    }
                }
                Thread.Sleep(100);
            }

            SharedMemory.Dispose();
        }

        // The update page's check: the protocol from the registry, then every installed product.
        static bool IsLatest()
        {
            Check_UpdateMain UpdateServer = new Check_UpdateMain();
            UpdateServerResult Result = UpdateServer.Protocol_Init();
            if (Result == UpdateServerResult.OK)
            {
                Result = UpdateServer.IsOccurUpdate();
            }
            return Result == UpdateServerResult.Success_No_Update;
        }

        static void CreateStartMenuShortCut(int SelectIndex)
        {
            bool Essential = (SelectIndex / 100 == 1);
            int Index = SelectIndex % 100;
            string Name = (Essential ? Constants.EssentialShortCutName : Constants.ToolsShortCutName)[Index];
            string AppFile = (Essential ? Constants.EssentialAppsPath : Constants.ToolsAppsPath)[Index];
            string ToolTip = (Essential ? Constants.EssentialAppsToolTip : Constants.ToolsAppsToolTip)[Index];

            // The same target and arguments as the home page's desktop shortcut of that tile.
            Directory.CreateDirectory(HomePage.GetStartMenuFolder());
            HomePage.CreateShortCut("StartMenu", Name, HomePage.GetExecutePath(AppFile), ToolTip);
        }
    }
}
