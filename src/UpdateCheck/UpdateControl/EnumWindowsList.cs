/*
 * Builds, once at construction, a list of EnWindow entries from the EnumWindows callback, each
 * recording a window handle and its owning process id.
 */
using System;
using System.Collections;

namespace SolneNo.UpdateCheck.UpdateControl
{
    public class EnumWindowsList : ArrayList
    {
        public EnumWindowsList()
        {
            // Filling happens in the constructor, so the list is a snapshot of the windows present
            // at that moment.
            LoadDllBase.EnumWindowsProc enumProc = this.EvalWindow;
            LoadDllBase.EnumWindows(enumProc, 0);
        }

        private bool EvalWindow(IntPtr hWnd, IntPtr lParam)
        {
            EnumWindowsList.EnWindow window = default;
            window.hWnd = hWnd;
            window.lParam = lParam;
            LoadDllBase.GetWindowThreadProcessId(hWnd, out window.processId);
            // Items are stored boxed, so readers must cast each element back to EnWindow.
            this.Add(window);
            // Returning true lets enumeration continue to the next window.
            return true;
        }

        public struct EnWindow
        {
            public IntPtr hWnd;
            public IntPtr lParam;
            public uint processId;
        }
    }
}
