// Stand-in for the Kactus shifts application server, which can't be had here: a small program that
// hosts the contract IKNmTurnoWCF over net.tcp so that the library can be run and tested. It keeps
// no database: each answer is computed from the call or from packets that earlier calls stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using TurnoBD.ServiceReference;

namespace Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmTurnoWCF : IKNmTurnoWCF
    {
        // Packets stored by AS_ApplyUpdates under their provider's name, shared by all sessions.
        private static readonly Dictionary<string, List<byte[]>> Providers = new Dictionary<string, List<byte[]>>();

        private bool loggedIn;

        public static ServiceHost Host(int port, Type service = null)
        {
            var host = new ServiceHost(service ?? typeof(KNmTurnoWCF));
            host.AddServiceEndpoint(typeof(IKNmTurnoWCF), new NetTcpBinding(),
                "net.tcp://localhost:" + port + "/KNmTurnoWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            using (var host = Host(port))
            {
                Console.WriteLine("KNmTurnoWCF stand-in listening at net.tcp://localhost:" + port + "/KNmTurnoWCF; Enter stops it");
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        private void CheckLogin()
        {
            if (!loggedIn)
                throw new FaultException("La sesion no ha iniciado: llame ProgramLogin primero");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            pStError = "";
            pDataOUT = new object[] { user };
            loggedIn = true;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    Providers[ProviderName] = new List<byte[]>();
                Providers[ProviderName].Add((byte[]) Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
            ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                RecsOut = Providers[ProviderName].Count;
                return Providers[ProviderName].SelectMany(packet => packet).ToArray();
            }
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Params = CommandText;
            OwnerData = ProviderName;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("AsignaEmpresa: " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            string sql = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(sql))
            {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pStError = "";
            pDataOUT = new object[] { sql };
            return 0;
        }
    }
}
