/*
 * Finds the executable path of the process that owns a window: it resolves the window's process
 * id, opens that process, then reads its module file name.
 */
using System;
using System.Text;

namespace SolneNo.UpdateCheck.UpdateControl
{
    public class WinHandle
    {
        public static string GetWindowModuleFileName(IntPtr hWnd)
        {
            uint processId = 0U;
            StringBuilder fileName = new StringBuilder(1024);
            LoadDllBase.GetWindowThreadProcessId(hWnd, out processId);
            IntPtr processHandle = LoadDllBase.OpenProcess(1040U, 0, processId);
            // Passing IntPtr.Zero as the module asks for the process's main executable.
            LoadDllBase.GetModuleFileNameEx(processHandle, IntPtr.Zero, fileName, fileName.Capacity);
            LoadDllBase.CloseHandle(processHandle);
            return fileName.ToString();
        }
    }
}
