/*
 * Win32 imports for finding a window's process and its executable. EnumWindows calls back once per
 * top-level window, GetWindowThreadProcessId gives the owning process id, and OpenProcess yields a
 * handle for GetModuleFileNameEx. CloseHandle must release that handle afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SolneNo.UpdateCheck.UpdateControl
{
    class LoadDllBase
    {
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc enumProc, int lParam);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(uint desiredAccess, int inheritHandle, uint processId);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("psapi.dll", CharSet = CharSet.Unicode)]
        public static extern uint GetModuleFileNameEx(IntPtr process, IntPtr module, StringBuilder fileName, int size);
    }
}
