/*
 * Exposes a remote WCF service to COM clients. KBpAboEx implements the COM interface IKBpAboEx and
 * Midas.IAppServer, and each method passes its arguments to the operation of the same name on the
 * channel held in com, turning COM values such as DBNull or a single value into the object[] the
 * contract expects. Set_Appserver must run first to create the channel, and ProgramLogin keeps its
 * input so InicializaServer can rebuild the channel and log in again. Some methods answer a lost
 * connection by reconnecting and repeating the call once; the rest raise a COMException. Dispose
 * closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KBpAboExBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace KBpAboExBD
{
    /// <summary>
    /// COM-visible contract for the operations that are not part of Midas.IAppServer; each member
    /// matches an operation of IKBpAboExWCF, with object in place of object[] so COM callers can
    /// pass variants.
    /// </summary>
    [Guid("766690EA-4E5D-4276-B900-CEC6D7F4FF9D")]
    [ComVisible(true)]
    public interface IKBpAboEx
    {
        void Set_Appserver(string server, string service);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int Progreso(Object pDataIn, out object pDataOut, out string pStError);

        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        
    }

    /// <summary>
    /// COM class registered under the ProgId below; AutoDual also exposes its public members to
    /// late-bound COM clients. Its state ties the calls together: the channel comes from
    /// Set_Appserver and the replayed login data comes from ProgramLogin.
    /// </summary>
    [Guid("0126B453-5E5E-468E-AE1A-FDB444B13D65")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBpAboExBD.KBpAboEx")]
    public class KBpAboEx : IKBpAboEx, IDisposable, Midas.IAppServer
    {
        /// <summary>
        /// Proxy channel that every call goes through. It is null until Set_Appserver runs, so a
        /// call made earlier fails inside its try block and reaches the caller as a COMException.
        /// </summary>
        private IKBpAboExWCF com;
        /// <summary>
        /// Text added after the exception type name in the COMException raised for timeouts and, in
        /// some methods, for lost connections.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer when the connection is
        /// rebuilt.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and service from the last Set_Appserver call, reused by InicializaServer to build
        /// a new channel.
        /// </summary>
        string g_server;
        string g_service;

        /// <summary>
        /// Does no setup; the caller must call Set_Appserver, then ProgramLogin, before the retry
        /// paths can rebuild a session.
        /// </summary>
        public KBpAboEx()
        {
        }

        /// <summary>
        /// Rebuilds the channel and replays the stored login, so the method that called it can send
        /// its request again on a fresh session.
        /// </summary>
        private void InicializaServer()
        {
            // Replaces com with a new channel; the faulted channel is not reused.
            Set_Appserver(g_server, g_service);
            // a lost connection comes back from ProgramLogin as 0 with the data 0: the login failed too
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // A result of 1 is also treated as a failed login. g_Txterror holds the error text
                // that ProgramLogin returned.
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;
            // The object returned by Channel is later cast to IClientChannel in Dispose, so it
            // must implement that interface.
            this.com = new ServiceWrapper<IKBpAboExWCF>(server, service).Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result becomes DBNull.Value, so the COM caller always gets a value back.
                // For example, a null from the service reaches the caller as DBNull.Value.
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // The second call is outside any try block, so an exception it throws reaches the
                // caller without being wrapped.
                InicializaServer();
                object obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (TimeoutException timeout)
            {
                // No retry on timeout here; the caller gets the exception type name followed by
                // Message.
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Sends the command text and parameters as an object[]. When the connection is lost or
        /// times out, it reconnects and repeats the call once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] pObj;

            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // Params arrives as a COM variant. DBNull becomes "" and is then wrapped, so the
            // service gets [""]. A single value such as 5 becomes [5], and an existing object[] is
            // sent as it is.
            if (Params is DBNull)
                Params = "";

            if (Params is object[] && !(Params is DBNull))
                pObj = (object[])Params;
            else
            {
                pObj = new object[1];
                pObj[0] = Params;
            }

            try
            {
                object oObj;
                oObj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pObj, ref OwnerData);
                // Params is reset to "" after each call, so the caller never sees any array the
                // service returned through pObj.
                Params = "";

                return oObj;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object oObj;
                oObj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pObj, ref OwnerData);
                Params = "";
                return oObj;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object oObj;
                oObj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pObj, ref OwnerData);
                Params = "";
                return oObj;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pObj;
            // DBNull becomes [""]. Any other value is cast to object[]; this cast is outside the
            // try block, so a non-array value throws an InvalidCastException that is not wrapped.
            if (!(Data is DBNull))
                pObj = (object[])Data;
            else
            {
                pObj = new object[1];
                pObj[0] = "";
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, pObj);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, pObj);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message );
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Only FaultException and other failures are wrapped; a lost connection raises a
        /// COMException with its own message and no reconnect is tried.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                throw new COMException(ComEx.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message );
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Sends the login data as an object[] and returns the service's result code and output.
        /// Lost connections and timeouts return 0 instead of throwing, which InicializaServer
        /// checks for.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so the input is available for a later replay even if
                // this call fails.
                g_data_in = p_data_in;
                Object[] dataOut;
                int result = this.com.ProgramLogin((Object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                // A boxed int 0 stands in for the missing output array. InicializaServer relies on
                // this: it treats output of type int as a failed login.
                p_data_out = 0;
                p_txtError = ComEx.Message;
                return 0;
            }
            catch (TimeoutException timeout)
            {
                p_data_out = 0;
                p_txtError = timeout.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes [""]; other input is cast to object[] outside the try block. No
        /// reconnect is tried: lost connections and timeouts both raise a COMException with the
        /// type name and Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pObj;
            if (pDataIN is DBNull)
            {
                pObj = new object[1];
                pObj[0] = "";
            }
            else
                pObj = (object[])pDataIN;

            try
            {
                object[] dataOut;
                int intRes = this.com.Generic(pObj, out dataOut);
                pDataOUT = dataOut;
                return intRes;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                throw new COMException(ComEx.GetType().FullName + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's date unchanged. Failures are wrapped with two spaces between the
        /// type name and the text, unlike the AS_ methods.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                throw new COMException(ComEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                throw new COMException(ComEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The program array is cast to object[] inside the try block, so a non-array value is
        /// wrapped as a COMException. The returned array is handed back as a variant.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] dataOut;
                this.com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                throw new COMException(ComEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// No reconnect is tried; the service's int result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                throw new COMException(ComEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                throw new COMException(ComEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once only on a lost connection; a timeout raises a COMException
        /// without a retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] dataOut;
                int result = this.com.EjecutarSQL((Object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // The retry casts pDataIN again and keeps the same out parameters, so the caller
                // sees the results of the second call only.
                InicializaServer();
                Object[] dataOut;
                int result = this.com.EjecutarSQL((Object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once after either a lost connection or a timeout. Exceptions from
        /// the retry are not wrapped.
        /// </summary>
        public int Progreso(Object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] dataOut;
                int result = this.com.Progreso((Object[])pDataIn, out dataOut, out pStError);
                pDataOut = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object[] dataOut;
                int result = this.com.Progreso((Object[])pDataIn, out dataOut, out pStError);
                pDataOut = dataOut;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] dataOut;
                int result = this.com.Progreso((Object[])pDataIn, out dataOut, out pStError);
                pDataOut = dataOut;
                return result;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like ProgramLogin, a lost connection or timeout returns 0, with the output set to a
        /// boxed 0 and the error text in pStError, instead of throwing. No reconnect is tried.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] dataOut;
                int result = this.com.Procesar((Object[])pDataIn, out dataOut, out pStError);
                pDataOut = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ComEx)
            {
                pDataOut = 0;
                pStError = ComEx.Message;
                return 0;
            }
            catch (TimeoutException timeout)
            {
                pDataOut = 0;
                pStError = timeout.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted and any other
        /// channel is closed. Nothing is done when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)(this.com)).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)(this.com)).Abort();
                }
                else
                {
                    ((IClientChannel)(this.com)).Close();
                }
            }
        }
    }
}
