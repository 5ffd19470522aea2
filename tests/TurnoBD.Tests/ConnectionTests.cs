/*
 * These tests check how TurnoAppServer handles its connection. Service errors must reach the
 * caller as COMException, and after the host restarts the client must reconnect and log in again
 * with its login array. An update that timed out must not be sent again, and Dispose must not
 * throw after the host is aborted. Each test builds its own Server, because restarting or aborting
 * the host would disturb other tests.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using TurnoBD.ServiceReference;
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
                // Before ProgramLogin the service rejects every call with a FaultException whose
                // message names ProgramLogin.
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
                // The array is kept in a variable because the client is expected to log in again
                // with this same array. Blanking the password later therefore makes the next login
                // after a restart fail.
                var login = new object[] { "ana", "secreto" };
                using (var client = server.LoggedIn(login))
                {
                    int errorCount, recsOut;
                    object ownerData = null, parameters = DBNull.Value, dataOut;
                    string error;
                    client.AS_ApplyUpdates("Reconexion", Encoding.UTF8.GetBytes("p"), -1, out errorCount, ref ownerData);

                    // The restart gives a new session that is not logged in. The packet survives
                    // because the service's provider dictionary is static in this process.
                    server.Restart();
                    Assert.Equal("p", Encoding.UTF8.GetString((byte[]) client.AS_GetRecords("Reconexion", -1,
                        out recsOut, 0, "", ref parameters, ref ownerData)));
                    // Mono reports a call on the dropped channel as a timeout: the sentence may have run, so it is not sent again.
                    server.Restart();
                    Assert.Contains("TimeoutException", Assert.Throws<COMException>(() =>
                        client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
                    // The call after the timeout is expected to reconnect and succeed.
                    Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));

                    login[1] = "";
                    server.Restart();
                    // The refusal text of the repeated login is expected to become the
                    // COMException message unchanged.
                    Assert.Equal("Usuario o clave vacios", Assert.Throws<COMException>(() =>
                        client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
                }
            }
        }

        // The stand-in's service, answering AS_ApplyUpdates only after the client has timed out.
        public class SlowService : Stubs.KNmTurnoWCF, IKNmTurnoWCF
        {
            /// <summary>
            /// This static counter is updated with Interlocked because the service runs on its own
            /// threads.
            /// </summary>
            public static int Calls;

            /// <summary>
            /// new hides the base method, and redeclaring IKNmTurnoWCF on the class maps the
            /// interface to this version.
            /// </summary>
            public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                Interlocked.Increment(ref Calls);
                Thread.Sleep(2000);
                return base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            }
        }

        [Fact]
        public void AnUpdateThatTimesOutIsNotSentAgain()
        {
            using (var server = new Server(typeof(SlowService)))
            using (var client = server.LoggedIn())
            {
                // The private field com is read by reflection to shorten its OperationTimeout to
                // one second, below the two-second sleep.
                var com = typeof(TurnoAppServer).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
                int errorCount;
                object ownerData = null;
                ((IContextChannel) com.GetValue(client)).OperationTimeout = TimeSpan.FromSeconds(1);
                Assert.Contains("TimeoutException", Assert.Throws<COMException>(() =>
                    client.AS_ApplyUpdates("Lento", Encoding.UTF8.GetBytes("p"), -1, out errorCount, ref ownerData)).Message);
                // Exactly one call reaching the service shows that the timed-out update was not
                // retried.
                Assert.Equal(1, SlowService.Calls);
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
                // With the host aborted, Dispose must still return without throwing.
                server.Host.Abort();
                client.Dispose();
            }
        }
    }
}
