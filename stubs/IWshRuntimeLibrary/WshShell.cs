// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary), which the program reaches
// through COM on Windows. Only the members the program calls are here: special folders by name,
// and shortcuts that are written and read as shell link (.lnk) files in the public file format.
using System;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public WshSpecialFolders SpecialFolders { get; } = new WshSpecialFolders();

        public object CreateShortcut(string pathLink)
        {
            return new IWshShortcut(pathLink);
        }
    }

    public class WshSpecialFolders
    {
        // The index is a folder name such as "Desktop"; the answer is that folder's path.
        public object Item(ref object index)
        {
            Environment.SpecialFolder folder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), (string)index, true);
            return Environment.GetFolderPath(folder);
        }
    }
}
