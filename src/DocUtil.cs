/*
 * Builds the list of recent documents by resolving each shortcut in a folder to its target. Only
 * targets that still exist are kept, and the list is sorted newest first by DocItem's comparison.
 */
using System.Collections.Generic;
using System.IO;
using IWshRuntimeLibrary;

namespace SolneNo
{
    public static class DocUtil
    {
        /// <summary>
        /// 최근 문서 폴더의 바로 가기(.lnk)마다, 대상 문서가 있으면 DocItem 하나. 최근 문서부터.
        /// </summary>
        public static List<DocItem> GetRecentDocs(string recentFolder)
        {
            List<DocItem> docs = new List<DocItem>();
            WshShell shell = new WshShell();

            foreach (string link in Directory.GetFiles(recentFolder, "*.lnk"))
            {
                string target = ((IWshShortcut)shell.CreateShortcut(link)).TargetPath;
                // Shortcuts whose target is gone or empty are skipped.
                if (System.IO.File.Exists(target))
                {
                    docs.Add(new DocItem(target));
                }
            }

            docs.Sort();
            return docs;
        }
    }
}
