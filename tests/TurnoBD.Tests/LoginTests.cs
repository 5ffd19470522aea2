/*
 * The test checks ProgramLogin's result codes on a client that has not logged in yet. It expects 0
 * with the user echoed, 1 with a reason for an empty password, and 1 with a non-empty error, not
 * an exception, once the host is aborted.
 */
using Xunit;

namespace TurnoBD.Tests
{
    public class LoginTests
    {
        [Fact]
        public void ProgramLoginAnswersTheUserOrTheReasonItWasRefused()
        {
            using (var server = new Server())
            using (var client = server.Client())
            {
                object dataOut;
                string error;
                Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);

                Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Contains("vacios", error);

                server.Host.Abort();
                Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.NotEmpty(error);
            }
        }
    }
}
