/*
 * Tests DocUtil.GetRecentDocs on a temporary folder of documents and a Recent subfolder of .lnk
 * shortcuts written through WshShell; the whole folder is deleted afterwards.
 */
using System;
using System.IO;
using System.Linq;
using IWshRuntimeLibrary;
using Xunit;

namespace SolneNo.Tests
{
    public class DocUtilTests
    {
        // The activity page's list: one DocItem per shortcut in the Recent folder whose document
        // still exists, newest first.
        [Fact]
        public void RecentDocsAreTheExistingTargetsNewestFirst()
        {
            // A random folder name keeps runs apart, and everything is created under it so the
            // finally block removes it all.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string recent = Path.Combine(folder, "Recent");
            Directory.CreateDirectory(recent);
            try
            {
                WshShell shell = new WshShell();
                // The names include a file with no extension and one whose document is removed
                // after its shortcut is saved.
                string[] names = { "report.hwp", "list.xlsx", "notes", "gone.docx" };
                // The write times are set so that the newest-first order differs from creation
                // order; the last entry would be newest but gets deleted.
                DateTime[] dates = { new DateTime(2026, 3, 1, 9, 0, 0), new DateTime(2026, 5, 2, 10, 30, 0), new DateTime(2026, 4, 7, 8, 0, 0), new DateTime(2026, 6, 1) };
                for (int i = 0; i < names.Length; i++)
                {
                    string document = Path.Combine(folder, names[i]);
                    File.WriteAllText(document, names[i]);
                    File.SetLastWriteTime(document, dates[i]);
                    IWshShortcut link = (IWshShortcut)shell.CreateShortcut(Path.Combine(recent, names[i] + ".lnk"));
                    link.TargetPath = document;
                    link.Save();
                }
                // The shortcut is saved first, so it now points at nothing and must be skipped.
                File.Delete(Path.Combine(folder, "gone.docx"));

                DocItem[] docs = DocUtil.GetRecentDocs(recent).ToArray();

                // Items come back sorted by the document's last write time. Name is the document's
                // file name, and Extension keeps its dot or is empty.
                Assert.Equal(new[] { "list.xlsx", "notes", "report.hwp" }, docs.Select(doc => doc.Name));
                Assert.Equal(Path.Combine(folder, "list.xlsx"), docs[0].OriginalPath);
                Assert.Equal(new[] { ".xlsx", "", ".hwp" }, docs.Select(doc => doc.Extension));
                Assert.Equal(new[] { dates[1], dates[2], dates[0] }, docs.Select(doc => doc.LastModified));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
