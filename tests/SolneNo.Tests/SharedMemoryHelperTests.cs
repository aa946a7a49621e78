using SolneNo;
using Xunit;

namespace SolneNo.Tests
{
    public class SharedMemoryHelperTests
    {
        // As MainWindow hands a request to the helper: entries one by one, read back ';'-joined by
        // the other side of the segment, then emptied, which MainWindow's wait loop waits for.
        [Fact]
        public void EntriesWrittenOneByOneAreReadJoinedAndResetLeavesEmpty()
        {
            SharedMemoryHelper launcher = new SharedMemoryHelper();
            SharedMemoryHelper helper = new SharedMemoryHelper();
            Assert.True(launcher.OpenSharedMemory("HSSM_Test", 2048));
            Assert.True(launcher.OpenSharedMemory("HSSM_Test", 2048));
            Assert.True(helper.OpenSharedMemory("HSSM_Test", 2048));
            try
            {
                Assert.Equal("", helper.ReadMemory());

                launcher.WriteMemory("Left:312.5");
                launcher.WriteMemory("Top:140");
                launcher.WriteMemory("OpenUpdate");
                Assert.Equal("Left:312.5;Top:140;OpenUpdate", helper.ReadMemory());

                helper.ResetMemory();
                Assert.Equal("", launcher.ReadMemory());

                helper.WriteMemory("Left:312.5");
                Assert.Equal("Left:312.5", launcher.ReadMemory());
            }
            finally
            {
                launcher.Dispose();
                helper.Dispose();
            }
        }

        // As MainWindow.CreateShortCut_AD hands a shortcut request on: it writes, starts the helper
        // and disposes at once; the helper, opening the segment later, must still find the request.
        [Fact]
        public void RequestStaysAfterTheWriterIsDisposed()
        {
            SharedMemoryHelper launcher = new SharedMemoryHelper();
            Assert.True(launcher.OpenSharedMemory("HSSM_Kept", 2048));
            launcher.WriteMemory("CreateStartMenuShortCut");
            launcher.WriteMemory("SelectIndex:101");
            launcher.Dispose();

            SharedMemoryHelper helper = new SharedMemoryHelper();
            Assert.True(helper.OpenSharedMemory("HSSM_Kept", 2048));
            try
            {
                Assert.Equal("CreateStartMenuShortCut;SelectIndex:101", helper.ReadMemory());
            }
            finally
            {
                helper.Dispose();
            }
        }
    }
}
