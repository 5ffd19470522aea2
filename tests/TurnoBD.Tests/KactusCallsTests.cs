/*
 * These tests drive the rest of the ITurnoAppServer calls through a logged-in client against the
 * fixture's service. The service echoes or counts what it receives, so each assertion checks that
 * arguments go out and answers come back unchanged.
 */
using System;
using Xunit;

namespace TurnoBD.Tests
{
    // The Kactus calls of ITurnoAppServer beside the login.
    public class KactusCallsTests : IClassFixture<Server>
    {
        private readonly Server server;

        public KactusCallsTests(Server server)
        {
            this.server = server;
        }

        [Fact]
        public void CallsReachTheServerAndBringBackItsAnswers()
        {
            using (var client = server.LoggedIn())
            {
                object dataOut;
                // Generic returns the length of the array, here 2, and echoes the array itself.
                Assert.Equal(2, client.Generic(new object[] { "x", 7 }, out dataOut));
                Assert.Equal(new object[] { "x", 7 }, dataOut);
                // DBNull.Value is expected to arrive as a one-element array holding an empty
                // string, so the result is 1.
                Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);

                // The host runs on the same machine, so the server time must fall within a minute
                // either way.
                Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                // These calls return nothing, so the test only requires that they don't throw.
                client.ActualizarSalidas("KNmTurno");
                client.AsignaEmpresa(new object[] { "001" });

                // The service appends the three strings to the program array.
                client.BuscarPathProgramaArreglo(new object[] { "prog" }, "params", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "prog", "params", "A", "ana" }, dataOut);
                Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQLAnswersTheSentenceOrTheReasonItFailed()
        {
            using (var client = server.LoggedIn())
            {
                object dataOut;
                string error;
                Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);

                // An empty sentence gives 1, and the reason comes back in error.
                Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("La sentencia SQL esta vacia", error);
            }
        }
    }
}
