// Does the Delphi host's part: creates TurnoAppServer, logs in and calls the server.
// Arguments: server (host:port) service user password provider sql
using System;
using System.Text;
using TurnoBD;

public static class Program
{
    public static int Main(string[] args)
    {
        // With fewer than six arguments it prints the usage and exits with 2, a code kept apart
        // from the 1 of a refused login.
        if (args.Length < 6)
        {
            Console.WriteLine("usage: Example.exe host:port service user password provider sql");
            return 2;
        }
        string provider = args[4];
        var server = new TurnoAppServer();
        // The finally disposes the server on every way out, including the early return after a
        // refused login.
        try
        {
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // User and password go in as a two-element object array; a nonzero result means the
            // login was refused, and the reason is in error.
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) != 0)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + string.Join(",", (object[]) dataOut));

            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            // The UTF-8 bytes of a short text are the delta stored under the provider named on the
            // command line, and -1 is passed as MaxErrors. ownerData is passed by ref and reused
            // in the next call.
            object applied = server.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes("packet of " + provider), -1,
                out errorCount, ref ownerData);
            // DBNull is printed as a word because its ToString gives an empty string.
            Console.WriteLine("AS_ApplyUpdates: " + (applied is DBNull ? "DBNull" : applied) + ", errors " + errorCount);
            // The cast assumes the records come back as bytes; recsOut holds the number of packets
            // joined into them.
            var records = (byte[]) server.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " packets, " + Encoding.UTF8.GetString(records));
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            // The last argument is sent as the SQL sentence. A zero result prints the returned
            // data, and any other prints the error text.
            int result = server.EjecutarSQL(new object[] { args[5] }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + (result == 0 ? string.Join(",", (object[]) dataOut) : error));
            return 0;
        }
        finally
        {
            server.Dispose();
        }
    }
}
