/*
 * Server serves as an xUnit class fixture or is built per test. The constructor finds a free port
 * and opens the host, while Client and LoggedIn return TurnoAppServer instances aimed at it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;

namespace TurnoBD.Tests
{
    // Hosts the stand-in's service in-process on a free loopback port, and a TurnoAppServer set up as a client does.
    public sealed class Server : IDisposable
    {
        public readonly int Port;
        public ServiceHost Host;
        /// <summary>
        /// The service type is kept so that Restart hosts the same class again.
        /// </summary>
        private readonly Type service;

        public Server() : this(null)
        {
        }

        internal Server(Type service)
        {
            this.service = service;
            // Port 0 lets the system choose a free port, and the listener is stopped so the host
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            Host = Stubs.KNmTurnoWCF.Host(Port, service);
        }

        public TurnoAppServer Client()
        {
            var client = new TurnoAppServer();
            client.Set_Appserver("localhost:" + Port, "KNmTurnoWCF");
            return client;
        }

        public TurnoAppServer LoggedIn(object[] login = null)
        {
            var client = Client();
            object dataOut;
            string error;
            // The login is asserted here so that a refused login ends the test at this point; the
            // default user is ana with password secreto.
            Assert.Equal(0, client.ProgramLogin(login ?? new object[] { "ana", "secreto" }, out dataOut, out error));
            return client;
        }

        public void Restart()
        {
            // Closing the host drops the channels of existing clients before a new host opens on
            // the same port.
            Host.Close();
            Host = Stubs.KNmTurnoWCF.Host(Port, service);
        }

        public void Dispose()
        {
            // Abort ends the host at once rather than waiting for open sessions.
            Host.Abort();
        }
    }
}
