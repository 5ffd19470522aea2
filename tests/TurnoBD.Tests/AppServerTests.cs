/*
 * These tests exercise the Midas.IAppServer members of TurnoAppServer against one host shared by
 * the class through the Server fixture, and each test uses its own logged-in client. One test
 * stores a packet and reads it back through AS_GetRecords and AS_GetProviderNames. The other
 * checks that each request call returns, or sets by ref, what it was sent.
 */
using System;
using System.Text;
using Xunit;

namespace TurnoBD.Tests
{
    // The Midas.IAppServer calls, as a MIDAS client makes them.
    public class AppServerTests : IClassFixture<Server>
    {
        private readonly Server server;

        public AppServerTests(Server server)
        {
            this.server = server;
        }

        [Fact]
        public void AppliedPacketComesBackFromGetRecords()
        {
            using (var client = server.LoggedIn())
            {
                int errorCount, recsOut;
                object ownerData = null, parameters = DBNull.Value;
                // The service returns null here, but the caller is expected to receive
                // DBNull.Value.
                Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Turnos", Encoding.UTF8.GetBytes("turno 1"), -1,
                    out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);

                var records = client.AS_GetRecords("Turnos", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Assert.Equal("turno 1", Encoding.UTF8.GetString((byte[]) records));
                // This count of 1 holds only while no other test in the process applies to
                // "Turnos", because the service keeps packets in a static dictionary.
                Assert.Equal(1, recsOut);
                // parameters went in as DBNull.Value and is expected back as an empty string.
                Assert.Equal("", parameters);
                Assert.Contains("Turnos", ((string) client.AS_GetProviderNames()).Split(','));
            }
        }

        [Fact]
        public void RequestsGetBackWhatTheySent()
        {
            using (var client = server.LoggedIn())
            {
                object ownerData = "dueno";
                Assert.Equal("Horarios", client.AS_GetParams("Horarios", ref ownerData));
                Assert.Equal("a,b", client.AS_DataRequest("Horarios", new object[] { "a", "b" }));
                Assert.Equal("", client.AS_DataRequest("Horarios", DBNull.Value));

                Assert.Equal("fila", client.AS_RowRequest("Horarios", "fila", 3, ref ownerData));
                // AS_RowRequest is expected to set ownerData to the request type it was given.
                Assert.Equal(3, ownerData);

                object parameters = null;
                client.AS_Execute("Horarios", "DELETE FROM horarios", ref parameters, ref ownerData);
                Assert.Equal("DELETE FROM horarios", parameters);
                Assert.Equal("Horarios", ownerData);
            }
        }
    }
}
