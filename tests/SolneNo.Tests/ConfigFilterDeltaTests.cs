/*
 * Tests ConfigFilterDelta against a temporary release manifest, registry values written under the
 * update key, and a protocol subclass that fakes the server. Each test builds the filter on that
 * manifest and runs Prepare with the fake protocol. It then checks the listed DeltaProductItem
 * entries, the self-update flags, or what WriteUpdateVersion writes back under the package's
 * subkeys. The base class clears the update key before and after each test, so the constructor's
 * SetValues calls set the installed state that every test starts from.
 */
using System.IO;
using System.Linq;
using SolneNo.UpdateCheck.UpdateControl.Filter.Delta;
using SolneNo.UpdateCheck.UpdateControl.Protocol;
using SolneNo.UpdateCheck.UpdateControl.Util;
using Xunit;

namespace SolneNo.Tests
{
    // The delta filter as its caller drives it: a release manifest, what the registry says is
    // installed, and a protocol that serves each step's component list.
    [Collection("Update registry")]
    public class ConfigFilterDeltaTests : UpdateRegistryTest
    {
        // Every step's list names one file after the step; compd's files and compa's Delta3 file
        // are missing on the server.
        private class StepServer : ProtocolBase
        {
            /// <summary>
            /// Starts empty and holds whatever SetSubDirectory was last given; DownloadFile reads
            /// it, so the list served depends on which subdirectory the filter set before asking
            /// for the file.
            /// </summary>
            private string m_phase = "";

            public override void SetSubDirectory(string subDirectory)
            {
                m_phase = subDirectory;
            }

            public override UpdateServerResult DownloadFile(string filepath, string localPath)
            {
                // Nothing is fetched: the list is written straight to the local path the filter
                // chose. For example, after SetSubDirectory("Delta2") the file holds one DownLoad
                // entry named Delta2.dll.
                File.WriteAllText(localPath, "<Main><DownLoad Name=\"" + m_phase + ".dll\" /></Main>");
                return UpdateServerResult.OK;
            }

            public override bool IsExist(string filepath, out long length)
            {
                length = 100;
                // Paths are matched as "component/file": everything under compd/ is absent, and so
                // is compa's Delta3.dll. That missing file caps compa's end step at 2.
                return !filepath.StartsWith("compd/") && filepath != "compa/Delta3.dll";
            }
        }

        /// <summary>
        /// GetTempFileName creates this file empty; the constructor fills it, and a test may
        /// rewrite it before Prepare reads it.
        /// </summary>
        private readonly string m_manifest = System.IO.Path.GetTempFileName();

        public ConfigFilterDeltaTests()
        {
            // The release is at step 3 of project P2. compa, compc and compd run from P2 to
            // Delta3, compb begins and ends at P2, and only compc lacks Update="Always".
            File.WriteAllText(m_manifest,
                "<Main><VersionInfo Package=\"pkg\" Project=\"P2\" Delta=\"3\" /><Product>" +
                "<compa Project=\"P2\" Begin=\"P2\" End=\"Delta3\" Update=\"Always\" />" +
                "<compb Project=\"P2\" Begin=\"P2\" End=\"P2\" Update=\"Always\" />" +
                "<compc Project=\"P2\" Begin=\"P2\" End=\"Delta3\" />" +
                "<compd Project=\"P2\" Begin=\"P2\" End=\"Delta3\" Update=\"Always\" />" +
                "</Product></Main>");
            // The package is installed at P2 step 1, with Delta stored as a string. compa records
            // step 1 as a number plus the manifest path; compb, compc and compd get no subkey at
            // all.
            SetValues("pkg", "Project", "P2", "Delta", "1");
            SetValues(@"pkg\compa", "Project", "P2", "Delta", 1, "FilePath", m_manifest);
        }

        private ConfigFilterDelta Prepare(bool newPackage)
        {
            // The first argument is the temporary folder. The last one says whether the package is
            // new, which changes the list, as the third test shows.
            ConfigFilterDelta filter = new ConfigFilterDelta(System.IO.Path.GetTempPath(), m_manifest, "pkg", newPackage);
            Assert.Equal(UpdateServerResult.OK, filter.Prepare(new StepServer()));
            return filter;
        }

        [Fact]
        public void ListsUpdatableComponentsWithTheStepsFoundOnTheServer()
        {
            ConfigFilterDelta filter = Prepare(false);

            // compa: installed at step 1, steps 2 and 3 in the release, step 3 not on the server.
            // compb has no step, compc is neither installed nor always updated, compd is not served.
            DeltaProductItem compa = Assert.Single(filter.GetProductList().Cast<DeltaProductItem>());
            Assert.Equal("compa", compa.GetProductName());
            // Begin 1 is compa's installed step. End 2 is the last step the server has, and the
            // one download is that step's file.
            Assert.Equal(1, compa.GetBeginDeltaIndex());
            Assert.Equal(2, compa.GetEndDeltaIndex());
            Assert.Equal(1, compa.GetDownloadCount());

            // Writes the end step reached, 2 rather than the release's 3, as compa's Delta, and
            // keeps its Project as P2.
            filter.GetProductList().WriteUpdateVersion();
            Assert.Equal("P2", GetValue(@"pkg\compa", "Project"));
            Assert.Equal(2, GetValue(@"pkg\compa", "Delta"));
        }

        [Fact]
        public void ASelfUpdateLeftOutByTheDeltaCheckStillReplacesTheList()
        {
            // compb has no step to apply, so only compa would be listed.
            File.WriteAllText(m_manifest, File.ReadAllText(m_manifest).Replace("End=\"P2\"", "End=\"P2\" SelfUpdate=\"True\""));
            ConfigFilterDelta filter = Prepare(false);

            DeltaProductItem selfUpdate = Assert.Single(filter.GetProductList().Cast<DeltaProductItem>());
            Assert.Equal("compb", selfUpdate.GetProductName());
            // compb is the sole item, yet the filter reports a self-update that is not the only
            // update.
            Assert.True(filter.GetSelfUpdate());
            Assert.False(filter.GetOnlySelfUpdate());
        }

        [Fact]
        public void NewPackageListsAMainOnlyComponentAndRecordsItsDeltaAsMinusOne()
        {
            // With a new package, compb and compc are listed as well, although neither has a
            // subkey; compd is still left out because the server has none of its files.
            ConfigFilterDelta filter = Prepare(true);

            DeltaProductItem[] items = filter.GetProductList().Cast<DeltaProductItem>().ToArray();
            Assert.Equal(new[] { "compa", "compb", "compc" }, items.Select(item => item.GetProductName()));
            // compb has no step between Begin and End, so it is marked as possible main and its
            // end index is -1.
            Assert.True(items[1].IsPossibleMain());
            Assert.Equal(-1, items[1].GetEndDeltaIndex());

            // After compc is excepted with true, compc's Delta stays unset (null) while compb's -1
            // is written.
            filter.ExceptItem(items[2], true);
            filter.GetProductList().WriteUpdateVersion();
            Assert.Equal(-1, GetValue(@"pkg\compb", "Delta"));
            Assert.Null(GetValue(@"pkg\compc", "Delta"));
        }

        [Fact]
        public void ChecksThePackageNameAndTheAppliedVersion()
        {
            ConfigFilterDelta other = new ConfigFilterDelta(System.IO.Path.GetTempPath(), m_manifest, "other", false);
            // A package name that differs from the manifest's VersionInfo Package makes Prepare
            // fail with Error_Invalid_Xml_Config.
            Assert.Equal(UpdateServerResult.Error_Invalid_Xml_Config, other.Prepare(new StepServer()));

            ConfigFilterDelta filter = new ConfigFilterDelta(System.IO.Path.GetTempPath(), m_manifest, "pkg", false);
            // IsSameVersion compares the Update subkey's Project and Delta with the manifest's P2
            // and 3. Both must match: a different Delta or a different Project each gives false.
            SetValues("Update", "Project", "P2", "Delta", "3");
            Assert.True(filter.IsSameVersion(null));
            SetValues("Update", "Delta", "2");
            Assert.False(filter.IsSameVersion(null));
            SetValues("Update", "Project", "P1", "Delta", "3");
            Assert.False(filter.IsSameVersion(null));
        }
    }
}
