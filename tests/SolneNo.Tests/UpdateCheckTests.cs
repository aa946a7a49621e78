/*
 * Runs the update check against a local TCP server started on its default port, with the update
 * key saying which product is installed. The tests then check the result code, the private list of
 * outdated products read by reflection, and the ErrCode value.
 */
using System.Collections;
using System.Reflection;
using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Util;
using Xunit;

namespace SolneNo.Tests
{
    // The check as UpdateCheckPage drives it: Protocol_Init, then IsOccurUpdate, against the update
    // server stand-in on this machine. Product names are lower case: Mono lists registry subkeys so.
    [Collection("Update registry")]
    public class UpdateCheckTests : UpdateRegistryTest
    {
        /// <summary>
        /// Writes the products text to a temp file and starts the server on its default port, which
        /// the check's TCP protocol connects to. Callers stop it in finally so the port is free for
        /// the next test.
        /// </summary>
        private static Stubs.UpdateServer StartServer(string products)
        {
            string file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(file, products);
            Stubs.UpdateServer server = new Stubs.UpdateServer(file);
            server.Start();
            return server;
        }

        /// <summary>
        /// Selects the tcp protocol with localhost as its address and writes one product's subkey
        /// with its installed project and delta.
        /// </summary>
        private static void SetInstalled(string product, string project, string delta)
        {
            SetValues("", "Protocol", "tcp");
            SetValues(@"_protocol\tcp", "Path", "localhost");
            SetValues(product, "Product", product, "Project", project, "Delta", delta, "UpdateVersion", "11.0");
        }

        private static UpdateServerResult Check(Check_UpdateMain main)
        {
            UpdateServerResult result = main.Protocol_Init();
            // IsOccurUpdate runs only after Protocol_Init returns OK; any other init result is
            // returned as it is.
            return (result == UpdateServerResult.OK) ? main.IsOccurUpdate() : result;
        }

        [Fact]
        public void OutdatedProductGivesOkAndIsListedWhileCurrentOnesGiveNoUpdate()
        {
            // The server offers netffice at project 2020, delta 5, with encoding key "key".
            Stubs.UpdateServer server = StartServer("netffice\t2020\t5\tkey\tcdn/path\n");
            try
            {
                SetInstalled("netffice", "2020", "3");
                Check_UpdateMain main = new Check_UpdateMain();
                Assert.Equal(UpdateServerResult.OK, Check(main));
                // The private list holds one "product;project;delta;key" string per outdated
                // product. The delta is the server's 5, not the installed 3.
                ArrayList outdated = (ArrayList)typeof(Check_UpdateMain).GetField("m_oldproductList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                Assert.Equal(new[] { "netffice;2020;5;key" }, outdated.ToArray());

                // The installed delta now equals the server's 5, so nothing is outdated.
                SetInstalled("netffice", "2020", "5");
                Assert.Equal(UpdateServerResult.Success_No_Update, Check(new Check_UpdateMain()));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ServerNotListeningGivesUnknownUpdateServer()
        {
            SetInstalled("netffice", "2020", "3");
            // No server is started, so connecting fails.
            Assert.Equal(UpdateServerResult.Error_Unknown_Update_Server, Check(new Check_UpdateMain()));
        }

        [Fact]
        public void BadSerialIsWrittenToTheUpdateKey()
        {
            // Only the result field is filled in, so the reply has Error_Bad_Serial with empty
            // project, delta and key.
            Stubs.UpdateServer server = StartServer("netffice\t\t\t\t\tError_Bad_Serial\n");
            try
            {
                SetInstalled("netffice", "2020", "3");
                // A bad serial does not fail the check: the check reports no update and stores the
                // result name as ErrCode on the update key itself.
                Assert.Equal(UpdateServerResult.Success_No_Update, Check(new Check_UpdateMain()));
                Assert.Equal("Error_Bad_Serial", GetValue("", "ErrCode"));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void NoUpdateKeyGivesNotSet()
        {
            // The base constructor removed the update key, so Protocol_Init returns Not_Set and
            // IsOccurUpdate is never called.
            Assert.Equal(UpdateServerResult.Not_Set, Check(new Check_UpdateMain()));
        }
    }
}
