/*
 * Exposes a session-based WCF service to COM clients by forwarding each call to a channel built in
 * Set_Appserver. COM variants (object) are converted to object[] where the service contract needs
 * arrays. WCF faults, communication errors and timeouts are mapped to COMException. Set_Appserver
 * must run before any other call, and ProgramLogin should follow it, since the server, service and
 * login input they record let InicializaServer rebuild the channel and log in again. Some methods
 * use that to retry once after a communication failure; the others only report it.
 */
using System;
using System.Runtime.InteropServices;
using TurnoBD.ServiceReference;

namespace TurnoBD
{
    [ComVisible(true), Guid("F889E40A-FAA5-4C57-B35A-0FCD622D3388"),
        ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmTurnoBD.KNmTurno")]
    public class TurnoAppServer : ITurnoAppServer, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, null until Set_Appserver runs; reconnecting replaces it with a
        /// new one.
        /// </summary>
        private IKNmTurnoWCF com;
        /// <summary>
        /// Login input kept by ProgramLogin so InicializaServer can replay the login after
        /// reconnecting; g_data_out and g_Txterror receive that replay's results.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint arguments saved by Set_Appserver for InicializaServer to reuse.
        /// </summary>
        private string g_server;
        private string g_service;

        /// <summary>
        /// Spanish user message, appended after the exception type name on timeouts and lost
        /// connections, telling the user the inactivity time was exceeded and to log in again.
        /// </summary>
        private readonly string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// A communication error triggers one reconnect-and-login and a single retry. A timeout
        /// reconnects but still fails this call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
            ref object OwnerData)
        {
            try
            {
                
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value, so the COM caller receives a null variant
                // instead of an empty one.
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                // Fault messages come from the service and are passed on without the exception
                // type name, unlike the other branches.
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry runs inside the catch block, so a second failure, or the COMException
                // from a failed re-login, reaches the caller unwrapped.
                InicializaServer();
                
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (TimeoutException xe)
            {
                InicializaServer();
                // The channel is rebuilt for the next call, but this call is not retried.
                throw new COMException(xe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes COM input before forwarding. A null CommandText becomes an empty string. A
        /// DBNull Params becomes an empty string, which then, like any non-array value, is wrapped
        /// in a one-element array: Params = 5 is sent as {5}, and DBNull as {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params,
            ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] pars;
            if (Params is object[])
                pars = (object[]) Params;
            else
            {
                pars = new object[1];
                pars[0] = Params;
            }

            object aux;
            try
            {
                aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                // Params is reset to an empty string after every successful call, so changes the
                // service makes to pars through ref are not copied back to the caller.
                Params = "";
                return aux;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] obj;
            // A non-DBNull Data must be an object[]. The cast sits before the try, so any other
            // type escapes as an unwrapped InvalidCastException. DBNull is sent as {""}.
            if (!(Data is DBNull))
                obj = (object[]) Data;
            else
            {
                obj = new object[1];
                obj[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, obj);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Single retry after reconnecting; an error here propagates unwrapped.
                return com.AS_DataRequest(ProviderName, obj);
            }
            catch (TimeoutException xe)
            {
                // Timeouts are not retried, and the channel is left as it was.
                throw new COMException(xe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same mapping as AS_DataRequest: only communication errors lead to a reconnect and one
        /// retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so the service's changes to it reach the COM
                // caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as-is without array conversion; error handling matches AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only IAppServer method that never reconnects: a communication error is reported as a
        /// COMException carrying just its message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #region ITurnoAppServer Members


        /// <summary>
        /// Rebuilds the channel from the saved server and service, then replays the last login
        /// input. If ProgramLogin has never run, g_data_in is null and the replay sends null.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);


            // ProgramLogin returns 1 for its own communication and timeout errors and may return
            // service results; only 1 counts as failure here, and it is raised with the returned
            // error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;
            // The previous channel, if any, is dropped without being closed. Because the contract
            // requires sessions, the new channel starts a fresh session, which is why reconnecting
            // is followed by a new login.
            com = new KactusDiscovery.ServiceWrapper<IKNmTurnoWCF>(server, service).Channel;
        }


        /// <summary>
        /// Stores the input before calling, so later replays can use it even if this call fails.
        /// Communication and timeout errors do not throw: they return 1 with the exception message
        /// and p_data_out set to 0.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataOUT;
                // p_data_in must be an object[] or null; any other type fails the cast and is
                // rethrown by the last catch as a COMException.
                int result = com.ProgramLogin((object[]) p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 1;
            }
            catch (TimeoutException xe)
            {
                p_data_out = 0;
                p_txtError = xe.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Same DBNull handling as AS_DataRequest, with the cast outside the try. No reconnect
        /// happens here: communication errors and timeouts both surface as the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] param;
            if (pDataIN is DBNull)
            {
                param = new object[1];
                param[0] = "";
            }
            else
                param = (object[]) pDataIN;

            try
            {
                object[] dataOut;

                int result = com.Generic(param, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's clock. From here on, error texts put two spaces between the
        /// exception type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT)
        {
            try
            {
                object[] dataOut;
                // The cast sits inside the try, so a non-array argument is reported as a
                // COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((object[]) pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's int result unchanged; a wrong argument type is wrapped
                // like any other error.
                return com.GenerarRMT((object[]) pDataIN);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Void call; only failures come back to the caller, as COMExceptions.
                com.AsignaEmpresa((object[]) pDataIN);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException xe)
            {
                throw new COMException(xe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like the IAppServer methods, a communication error leads to one reconnect and retry, and
        /// a timeout reconnects but fails the call. The int result and pStError come straight from
        /// the service.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOut;
                int result = com.EjecutarSQL((object[]) pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] dataOut;
                // The retry sits in the catch block, so its failure or a failed re-login
                // propagates unwrapped.
                int result = com.EjecutarSQL((object[]) pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException xe)
            {
                InicializaServer();
                throw new COMException(xe.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion


        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted, because WCF's Close throws on a faulted channel; otherwise
        /// it is closed gracefully. The cast relies on the channel object being a WCF client
        /// channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                var channel = (System.ServiceModel.IClientChannel) com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

        #endregion
    }
}
