/*
 * Exposes a set of application-server calls to COM clients and forwards each one to a WCF session
 * channel held in com, turning failures into COMException. Set_Appserver must run first: it stores
 * the host and port and opens the channel, and com stays null until then. ProgramLogin saves its
 * input in g_data_in. When a CommunicationException hits one of the retrying methods,
 * InicializaServer aborts the channel, reopens it with the saved host and port, replays the login
 * and lets the method repeat its call once. Methods without a retry wrap the failure instead, and
 * Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;

namespace KactusComClient
{
    /// <summary>
    /// ProgId lets COM clients create the class by name. AutoDual generates a class interface with
    /// every public member, for both early and late binding.
    /// </summary>
    [ComVisible(true)]
    [Guid("042438C4-1388-48B3-839D-A812340AF912")]
    [ProgId("KNmRdusoBD.KNmRduso")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AppServerComWrapper : IAppServerCom, IAppServer, IDisposable
    {
        /// <summary>
        /// This text is appended to an exception's full type name when a communication or timeout
        /// failure is not retried. In AS_DataRequest a timeout gives "System.TimeoutException"
        /// followed directly by this text, with no separator. The IAppServerCom methods put two
        /// spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// This is the service proxy, which Set_Appserver replaces. InicializaServer and Dispose
        /// cast it to IClientChannel, so it must be the channel object itself.
        /// </summary>
        private ServiceReference.IAppServerService com;
        /// <summary>
        /// This is the login input last passed to ProgramLogin, kept so that InicializaServer can
        /// replay the same login on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This receives the output of a replayed login. Nothing else reads it.
        /// </summary>
        private object g_data_out; 
        /// <summary>
        /// This receives the error text of a replayed login, and it becomes the exception message
        /// when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The host and port are kept so that InicializaServer can rebuild the channel without the
        /// caller.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// The constructor opens no connection, so a COM client must call Set_Appserver before
        /// anything else.
        /// </summary>
        public AppServerComWrapper() 
        {
        }

        /// <summary>
        /// The retry handlers call this only after com has been used, so the cast below never sees
        /// null. The service contract requires a session, and a new channel is a new session, so
        /// the login has to be repeated before the failed call is sent again.
        /// </summary>
        private void InicializaServer()
        {
            // Aborts the old channel, which may be faulted, before Set_Appserver replaces com.
            ((IClientChannel)com).Abort();
            Set_Appserver(g_host, g_port);
            // Only a return of 1 counts as a failed login. ProgramLogin returns 0 when its own
            // call hits a communication or timeout error, so such a failure passes here unnoticed
            // and the retry goes ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // Throwing here skips the retry in the calling method, and the caller gets the
                // server's login error text.
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// valueA is stored as the host and valueB as the port. The previous channel is left as it
        /// is; InicializaServer aborts it before calling here.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }

        #region IAppServer Members
        /// <summary>
        /// FaultException is caught first because it derives from CommunicationException. A
        /// server-side fault is reported, not retried. So is a timeout: the server may already have
        /// applied the delta.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resul = null;
            try
            {
                resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so COM callers receive a Null variant
                // instead of an empty one.
                return resul == null ? DBNull.Value : resul;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry is outside any try, so if it fails, its exception reaches the caller
                // unwrapped.
                resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resul == null ? DBNull.Value : resul;
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The COM variant Params is shaped into the object[] that the proxy needs. An array is
        /// passed as it is, a scalar such as 5 becomes [5], and DBNull becomes "" and then [""].
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] param;
            if (Params is object[])
                param = (object[])Params;
            else
            {
                param = new object[1];
                param[0] = Params;
            }
            object resul = null;
            try
            {  
                resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // The caller's Params is set to "" after the call, so the array the proxy hands
                // back through param is not passed on.
                Params = "";           
                return resul;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";           
                return resul;
            }
            catch (TimeoutException)
            {
                // A timeout is retried here, unlike in the other methods, through the same
                // reconnect and single resend.
                InicializaServer();
                resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";           
                return resul;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] Prm;
            // Any value other than DBNull must already be an object[]. This cast runs before the
            // try, so an InvalidCastException reaches the caller unwrapped. DBNull becomes [""].
            if (!(Data is DBNull))
            {
                Prm = (object[])Data;
            }
            else
            {
                Prm = new object[1];
                Prm[0] = "";
            }
            try
            {                
                return com.AS_DataRequest(ProviderName, Prm);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The call is resent once on the rebuilt channel, outside any try.
                return com.AS_DataRequest(ProviderName, Prm);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public Object AS_GetProviderNames()
        {
            try
            {
                // The method takes no input, so a resend after reconnecting needs nothing saved.
                return com.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData passes through by ref in both directions, including on the retry.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // The method follows the same pattern: a fault is reported, a communication error
                // reconnects and resends once, and a timeout is reported with Message.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A CommunicationException is not retried here. It becomes a COMException that carries
        /// only its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cm)
            {
                throw new COMException(cm.Message);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IAppServerCom Members

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the cast, so even a login that fails becomes the input
                // InicializaServer will replay.
                g_data_in = p_data_in;

                // A non-array input throws InvalidCastException, which the last catch turns into a
                // COMException.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int resul;

                resul = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return resul;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout errors are not thrown. The method returns 0,
                // p_data_out is set to 0 and p_txtError carries the error message, so the caller
                // must read p_txtError to notice them.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException timeout)
            {
                p_data_out = 0;
                p_txtError = timeout.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
            
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] InObj;
            // DBNull becomes [""]. Any other value is cast to object[] outside the try, so a wrong
            // type escapes unwrapped.
            if (pDataIN is DBNull)
            {
                InObj = new object[1];
                InObj[0]="";
            }
            else
            {
                InObj = (object[])pDataIN;
            }
            
                try
                {
                    object[] OutObj;
                    // There is no reconnect here, so a broken session surfaces as a COMException
                    // with the inactivity text.
                    int res = com.Generic(InObj,out OutObj);
                    pDataOUT = OutObj;
                    return res;
                }
                catch (FaultException fault)
                {
                    throw new COMException(fault.Message);
                }
                catch (CommunicationException e)
                {
                    throw new COMException(e.GetType().FullName + Message);
                }
                catch (TimeoutException toutexc)
                {
                    throw new COMException(toutexc.GetType().FullName + Message);
                }
                catch (Exception ex)
                {
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The result is the server's date and time. From here on, failures put two spaces
                // between the type name and the text.
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] DaOut;
                // The cast is inside the try, so a non-array argument surfaces as a COMException
                // that names InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out DaOut);
                pDataOUT = DaOut;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned as it is.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // There is no retry, so after a dropped session the COM caller gets the inactivity
                // text.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] InObj;
            object[] OutObj;
            int resul;

            try
            {
                // The cast is inside the try, so a wrong input type becomes a COMException through
                // the last catch.
                InObj = (object[])pDataIN;
                // pStError is assigned by the proxy call. The throwing catches need no value, and
                // the retry handler sets it again.
                resul = com.EjecutarSQL(InObj, out OutObj, out pStError);
                pDataOUT = OutObj;
                return resul;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in, then resends the same input once. A timeout is
                // not retried: the server may already have run the statement.
                InicializaServer();
                InObj = (object[])pDataIN;
                resul = com.EjecutarSQL(InObj, out OutObj, out pStError);
                pDataOUT = OutObj;
                return resul;
            }
            catch (TimeoutException toutexc)
            {
                throw new COMException(toutexc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region Sobre carga dispose
        public void Dispose()
        {

            // com is null if Set_Appserver was never called, and then there is nothing to release.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // WCF's Close throws on a faulted channel, so a faulted one is aborted instead.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion
    }
}
