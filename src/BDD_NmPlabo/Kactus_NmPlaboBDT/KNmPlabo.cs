/*
 * Exposes a WCF service contract to COM clients by forwarding each call through one channel proxy.
 * Before forwarding, it turns COM-style inputs (DBNull, single values) into the object arrays the
 * contract expects, and it rethrows failures as COMException. Set_Appserver must be called first,
 * because it builds the channel that every other method uses. ProgramLogin records its input so
 * that, after a communication failure or timeout, some methods can rebuild the channel, replay
 * that login and retry the call once. Which failures are retried and which are reported differs
 * from method to method. Dispose releases the channel.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPlaboBD
{
    /// <summary>
    /// The dual class interface and ProgId let COM clients create this class by name and call its
    /// public members with either early or late binding.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("88CD4A9F-81A2-4F9A-86A3-7B2B804AB540")]
    [ComVisible(true)]
    [ProgId("KNmPlaboBD.KNmPlabo")]
    public class KNmPlabo : IKNmPlabo, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. Each reconnect in InicializaServer replaces it with a new
        /// proxy.
        /// </summary>
        private ServiceReference.IKNmPlaboWCF com;

        /// <summary>
        /// Holds the payload from the last ProgramLogin call, which InicializaServer sends again
        /// when it logs in on a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the outputs of the replayed login. Nothing in this class reads them afterwards
        /// except to raise the error text.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and service name are kept so that InicializaServer can rebuild the channel without
        /// the caller supplying them again.
        /// </summary>
        private string g_hostAndPort;
        private string g_serviceName;
        /// <summary>
        /// Text appended to timeout and communication errors. It tells the user the inactivity
        /// period has expired and asks them to log in again.
        /// </summary>
        private string Message;

        public KNmPlabo()
        {
            Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        }

        /// <summary>
        /// Reconnects after a transport failure: it builds a new channel from the saved address and
        /// logs in again with the saved payload. When the login returns 1, the service's error text
        /// is raised as a COMException, so the caller's retry never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_hostAndPort, g_serviceName);
            // ProgramLogin catches its own communication errors and timeouts and returns 0 for
            // them. A failure here therefore does not throw, and the caller goes on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must run before any other call. It also records the address that later reconnects reuse.
        /// </summary>
        public void Set_Appserver(string hostAndPort, string serviceName)
        {
            this.g_hostAndPort = hostAndPort;
            this.g_serviceName = serviceName;
            this.com = new KactusDiscovery.ServiceWrapper<KNmPlaboBD.ServiceReference.IKNmPlaboWCF>(hostAndPort, serviceName).Channel;
        }

        /// <summary>
        /// A communication failure or a timeout triggers one reconnect and one retry. An exception
        /// raised during that retry leaves its catch block and is not turned into a COMException by
        /// the sibling handlers.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a Null variant
                // rather than an empty reference.
                return (result == null) ? DBNull.Value : result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null) ? DBNull.Value : result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null) ? DBNull.Value : result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the inputs before the call. A null CommandText becomes "", and a DBNull
        /// Params becomes "". Any value that is not already an array is then wrapped in a
        /// one-element array, so DBNull reaches the service as {""}. Communication failures and
        /// timeouts both lead to a reconnect and one retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            object[] array;
           
            if (Params is object[])
            {
                array = (object[])Params;
            }
            else
            {
                array = new object[1];
                array[0] = Params;
            }

            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                // After a successful call the caller's Params is set to "". The array the service
                // hands back through ref is not copied into it.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as {""}. Any other value is cast to object[] before the try, so a
        /// value that is not an array raises InvalidCastException directly instead of a
        /// COMException. Only communication failures are retried here. A timeout is reported with
        /// the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] array;
            if (!(Data is DBNull))
            {
                array = (object[])Data;
            }
            else
            {
                array = new object[1];
                array[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, array);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, array);
            }
            catch (TimeoutException ex)
            {
                // The message is the exception's type name followed directly by the inactivity
                // text, with no separator between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same error handling as AS_GetParams and AS_RowRequest: one reconnect and retry
        /// after a communication failure, and the inactivity message for a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Performs no reconnect or retry. Communication errors and timeouts are both raised to the
        /// caller as COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// p_data_in must be an object array. Any other value fails the cast inside the try and is
        /// raised as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The payload is saved before the call, so InicializaServer can replay it even
                // when this login fails.
                g_data_in = p_data_in;
                var plogin = (object[])p_data_in;
                object[] pout;
                var result = com.ProgramLogin(plogin, out pout, out p_txtError);
                p_data_out = pout;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // For a communication failure or a timeout the method returns 0 and p_data_out is
                // 0 rather than an array. The exception text is passed back in p_txtError instead
                // of being thrown.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes {""}, and any other input is cast to object[] outside the try. No
        /// failure is retried. Both communication errors and timeouts carry the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrayIN;

            if (pDataIN is DBNull)
            {
                arrayIN = new object[1];
                arrayIN[0] = "";
            }
            else
            {
                arrayIN = (object[])pDataIN;
            }

            try
            {
                object[] dataout;
                var result = com.Generic(arrayIN, out dataout);
                pDataOUT = dataout;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the ones after it, except EjecutarSQL, never retry. Their messages put
        /// two spaces between the exception's type name and its text.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The output array from the service is returned to COM through the object out parameter.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] inarr = (object[])pArrPrograma;
                object[] outarr;
              
                com.BuscarPathProgramaArreglo(inarr, pStParams, pStTipUsua, pStCodUsua, out outarr);
                pDataOUT = outarr;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] inarr = (object[])pDataIN;
                return com.GenerarRMT(inarr);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] inarr = (object[])pDataIN;
                com.AsignaEmpresa(inarr);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Of the methods using this newer message format, only this one reconnects and retries,
        /// once, after either a communication failure or a timeout. Each retry casts pDataIN again
        /// because the first cast is scoped to the try block.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                var pin = (object[])pDataIN;
                object[] pout;
                var result = com.EjecutarSQL(pin, out pout, out pStError);
                pDataOUT = pout;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var pin = (object[])pDataIN;
                object[] pout;
                var result = com.EjecutarSQL(pin, out pout, out pStError);
                pDataOUT = pout;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var pin = (object[])pDataIN;
                object[] pout;
                var result = com.EjecutarSQL(pin, out pout, out pStError);
                pDataOUT = pout;
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted channel is aborted instead. A channel
        /// in any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                var channel = (IClientChannel)com;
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
    }
}
