/*
 * Exposes a COM object that relays Midas IAppServer data-provider calls and a set of custom
 * operations to a remote WCF service through the one IKNmPdpacWCF channel held in com.
 * Set_Appserver has to run first, because it records the server and service and builds that
 * channel. ProgramLogin remembers its input so that InicializaServer can later rebuild the channel
 * and replay the login. Several methods catch a CommunicationException or TimeoutException,
 * reconnect this way and retry the call once; other failures reach the COM client as a
 * COMException. Dispose releases the channel.
 */
using System;
using KactusDiscovery;
using System.Runtime.InteropServices;
using KNmPdpacBD.ServiceReference;
using System.ServiceModel;

namespace KNmPdpacBD
{
    /// <summary>
    /// COM-visible interface for the custom operations that are not part of IAppServer. The fixed
    /// GUID gives early-bound COM clients a stable interface identity, so changing it or reordering
    /// members affects compiled callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("C6BF4EAF-053F-46FA-A782-9BAEE68F71E5")]
    public interface IKNmPdpac
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual exposes a class interface with every public member for both late and early binding.
    /// COM clients use the ProgId to create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4E944BF4-8361-4F26-9BA8-34B0895050FC")]
    [ProgId("KNmPdpacBD.KNmPdpac")]
    public class KNmPdpac : IKNmPdpac, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed inactivity text that is reported in place of the underlying exception's message
        /// when a lost connection or timeout is not retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmPdpac()
        {
        }
        /// <summary>
        /// Channel created by Set_Appserver and null until then. A call made before that fails with
        /// a NullReferenceException, which each method's catch-all turns into a COMException.
        /// </summary>
        IKNmPdpacWCF com = null;
        /// <summary>
        /// Input from the last ProgramLogin call, which InicializaServer replays after rebuilding
        /// the channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Out targets for the replayed login; g_Txterror supplies the text of the COMException
        /// when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, kept so InicializaServer can
        /// rebuild the channel with the same values.
        /// </summary>
        string g_servidor = null;
        string g_servicio = null;

        /// <summary>
        /// Rebuilds the channel from the stored endpoint, then repeats the login with the stored
        /// input. A result of 1 from ProgramLogin throws a COMException carrying its error text,
        /// and a connection or timeout failure during that login also returns 1. Callers run this
        /// inside a catch block, so anything it throws goes straight to the COM client without
        /// passing through the wrapping catch clauses.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_servicio);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        //Inicializar variable especialmente en esta función
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            // The wrapper built from these two arguments supplies the proxy that every forwarded
            // call below uses.
            com = new ServiceWrapper<IKNmPdpacWCF>(pStServidor, pStServicio).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel can only be aborted, because Close on it would throw. So
                // Abort is used in that state and Close otherwise.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }

        }

        #region Miembros de la interfaz Midas.IAppServer

        /// <summary>
        /// Forwards the update batch, and on a CommunicationException or TimeoutException
        /// reconnects through InicializaServer and sends the same call once more. An exception from
        /// that second attempt is not wrapped by this method. A FaultException is reported with
        /// only the service's message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object oVariant;
                oVariant = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, so the COM caller receives a null
                // variant instead of an empty one.
                if(oVariant == null)
                {
                    oVariant = System.DBNull.Value;
                }
                return oVariant;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                InicializaServer();
                object oVariant;
                oVariant = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oVariant == null)
                {
                    oVariant = System.DBNull.Value;
                }
                return oVariant;
            }
            catch (TimeoutException exTou)
            {
                InicializaServer();
                object oVariant;
                oVariant = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oVariant == null)
                {
                    oVariant = System.DBNull.Value;
                }
                return oVariant;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the arguments before the call so the service always gets a string command and
        /// an array of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] pmtrs;
            object oVariant;
            //Si viene en nulo el CommandText entonces le mando algo por defecto que es vacio.
            if (CommandText == null)
            {
                CommandText = "";
            }
            //Si viene DBNull lo convierto a cadena vacía.
            if (Params is DBNull)
            {
                Params = "";
            }

            // Wraps anything that is not already an array. For example, DBNull first becomes ""
            // and then {""}, a single value 7 becomes {7}, and an object[] is passed through
            // unchanged.
            if ((!(Params is object[])) || (Params is DBNull))
            {
                pmtrs = new object[] { Params };
            }
            else
            {
                pmtrs = (object[])Params;
            }
            try
            {
                oVariant = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pmtrs, ref OwnerData);
                // After a successful call Params is set to "", so the caller gets an empty string
                // back instead of the array the service may have returned in pmtrs.
                Params = "";
                return oVariant;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                // Same reconnect-and-retry as in AS_ApplyUpdates, reusing the already normalised
                // pmtrs and CommandText.
                InicializaServer();
                oVariant = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pmtrs, ref OwnerData);
                Params = "";
                return oVariant;
            }
            catch (TimeoutException exTou)
            {
                InicializaServer();
                oVariant = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pmtrs, ref OwnerData);
                Params = "";
                return oVariant;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull becomes the one-element array {""}. Any other value is cast to object[] before
        /// the try, so a non-array value fails with an InvalidCastException that is not turned into
        /// a COMException here.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;

            if (!(Data is DBNull))
            {
                pData = (object[])Data;
            }
            else
            {
                pData = new object[] { "" };
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, pData);
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once only on a CommunicationException. A TimeoutException is
        /// reported as the exception type name followed by the inactivity message, with no retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Error handling matches AS_GetProviderNames. OwnerData is passed by reference, so the
        /// value set by the service flows back to the COM caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row and RequestType pass through unchanged, and OwnerData flows back by reference.
        /// Errors are handled as in AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects. A CommunicationException reaches the caller with its own message
        /// instead of the inactivity text, and Params and OwnerData return whatever the service
        /// set.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                throw new COMException(eC.Message);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Miembros de la interfaz IKNmPdpac

        /// <summary>
        /// Stores the input in g_data_in before casting it, so InicializaServer can replay it even
        /// after a failed attempt. A lost connection or timeout does not throw: it returns 1 with
        /// p_data_out set to 0 and the exception message in p_txtError. A FaultException, or any
        /// other error such as an input that is not an object[], becomes a COMException.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            Object[] pArrLogin;
            try
            {
                g_data_in = p_data_in;
                pArrLogin = (Object[])p_data_in;
                Object[] p_data_out_wcf;
                int iResp = this.com.ProgramLogin(pArrLogin, out p_data_out_wcf, out p_txtError);
                p_data_out = p_data_out_wcf;

                return iResp;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                p_data_out = 0;
                p_txtError = eC.Message;
                return 1;
            }
            catch (TimeoutException exTou)
            {
                p_data_out = 0;
                p_txtError = exTou.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes {""}; otherwise the input is cast to object[] outside the try.
        /// Nothing is retried, and both a lost connection and a timeout are reported with the type
        /// name and the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] pData;

            if (pDataIN is DBNull)
            {
                pData = new object[] { "" };
            }
            else
            {
                pData = (Object[])pDataIN;
            }

            try
            {
                object[] pDataWCF;
                Int32 iResp = this.com.Generic(pData, out pDataWCF);
                pDataOUT = pDataWCF;
                return iResp;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                throw new COMException(eC.GetType().FullName + Message);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time with no reconnect. A connection or timeout error is
        /// reported as the type name, two spaces and the inactivity message, and other errors keep
        /// their own message after the same separator.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                throw new COMException(eC.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code unchanged; errors are reported as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
                return;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                throw new COMException(eC.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma is cast to object[] inside the try, so a non-array value becomes a
        /// COMException with the InvalidCastException type and message. The service's array is
        /// returned through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] pArrProgramaWCF = (Object[])pArrPrograma;
                Object[] pDataOUTWCF;
                this.com.BuscarPathProgramaArreglo(pArrProgramaWCF, pStParams, pStTipUsua, pStCodUsua, out pDataOUTWCF);
                pDataOUT = pDataOUTWCF;
                return;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                throw new COMException(eC.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same cast-inside-try rule as BuscarPathProgramaArreglo. The service's integer result is
        /// returned unchanged, and nothing is retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            Object[] pData;
            try
            {
                pData = (Object[])pDataIN;

                Int32 iResp = this.com.GenerarRMT(pData);
                return iResp;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                throw new COMException(eC.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[] and forwards it with no result and no retry; errors are
        /// reported as in BuscarFechaServidor.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] pData = (Object[])pDataIN;
                this.com.AsignaEmpresa(pData);
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                throw new COMException(eC.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exTou)
            {
                throw new COMException(exTou.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result together with its output array and error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pData = (Object[])pDataIN;
                Object[] pDataOUTWCF;
                Int32 iResp = this.com.EjecutarSQL(pData, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return iResp;
            }
            catch (System.ServiceModel.FaultException exF)
            {
                throw new COMException(exF.Message);
            }
            catch (CommunicationException eC)
            {
                // Reconnects and repeats the call once. The input is cast again because the try
                // block's locals are out of scope here, and exceptions from this retry are not
                // wrapped.
                InicializaServer();
                Object[] pData = (Object[])pDataIN;
                Object[] pDataOUTWCF;
                Int32 iResp = this.com.EjecutarSQL(pData, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return iResp;
            }
            catch (TimeoutException exTou)
            {
                // The same reconnect-and-retry is applied when the call times out.
                InicializaServer();
                Object[] pData = (Object[])pDataIN;
                Object[] pDataOUTWCF;
                Int32 iResp = this.com.EjecutarSQL(pData, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return iResp;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion
    }
}
