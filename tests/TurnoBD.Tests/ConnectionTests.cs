using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace TurnoBD.Tests
{
    // Faults, reconnecting and closing.
    public class ConnectionTests
    {
        [Fact]
        public void ServerFaultsReachTheCallerAsCOMExceptions()
        {
            using (var server = new Server())
            {
                using (var client = server.Client())
                    Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);

                using (var client = server.LoggedIn())
                {
                    int recsOut;
                    object parameters = DBNull.Value, ownerData = null;
                    var e = Assert.Throws<COMException>(() =>
                        client.AS_GetRecords("NoExiste", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                    Assert.Contains("NoExiste", e.Message);
                }
            }
        }

        [Fact]
        public void CallsReconnectAndLogInAgainAfterTheServerRestarts()
        {
            using (var server = new Server())
            {
                var login = new object[] { "ana", "secreto" };
                using (var client = server.LoggedIn(login))
                {
                    int errorCount, recsOut;
                    object ownerData = null, parameters = DBNull.Value, dataOut;
                    string error;
                    client.AS_ApplyUpdates("Reconexion", Encoding.UTF8.GetBytes("p"), -1, out errorCount, ref ownerData);

                    server.Restart();
                    Assert.Equal("p", Encoding.UTF8.GetString((byte[]) client.AS_GetRecords("Reconexion", -1,
                        out recsOut, 0, "", ref parameters, ref ownerData)));
                    server.Restart();
                    Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));

                    login[1] = "";
                    server.Restart();
                    Assert.Equal("Usuario o clave vacios", Assert.Throws<COMException>(() =>
                        client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
                }
            }
        }

        [Fact]
        public void DisposeClosesTheChannelEvenWhenTheServerIsGone()
        {
            using (var server = new Server())
            {
                var client = server.LoggedIn();
                client.Dispose();
                Assert.Throws<COMException>(() => client.BuscarFechaServidor());

                client = server.LoggedIn();
                server.Host.Abort();
                client.Dispose();
            }
        }
    }
}
