/*
 * Exposes the remote application-server service to COM clients as a dual-interface object. Each
 * method forwards its arguments over a WCF channel and turns WCF errors into COMException.
 * Set_Appserver must run first, because it creates the channel that every other method uses.
 * ProgramLogin records its input so that InicializaServer can later build a new channel and log in
 * again with it. On a CommunicationException, eight methods reconnect this way and send the same
 * call once more; AS_GetRecords and Progreso also do so on a TimeoutException, and the rest only
 * report the failure. The channel, the endpoint and the login payload are instance state shared by
 * all calls, and Dispose closes or aborts the current channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmLiprsBD.ServiceReference;

namespace KNmLiprsBD
{
    /// <summary>
    /// AutoDual generates a class interface reachable both through IDispatch and through a vtable,
    /// so COM clients can create the object by its ProgId and call its public members directly.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("2AB7B1A4-C219-4607-8213-831BDFA61CAD")]
    [ProgId("KNmLiprsBD.KNmLiprs")]
    public class KNmLiprs : IKNmLiprs, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Set_Appserver creates this channel and each reconnect replaces it; every remote call
        /// goes through it. Until Set_Appserver has run it is null, and calls end in the general
        /// catch clause, surfacing as a COMException whose text starts with
        /// System.NullReferenceException.
        /// </summary>
        private IAppServerService channel;
        /// <summary>
        /// Appended to the exception's full type name to form the COM error text for timeouts and,
        /// in several methods, for lost connections. The Midas methods and Generic add no
        /// separator; the methods from BuscarFechaServidor on add two spaces.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login payload saved by ProgramLogin and replayed by InicializaServer. It holds the input
        /// of the most recent ProgramLogin call, whether or not that call succeeded.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the outputs of the replayed login. Only g_Txterror is read, as the message of
        /// the COMException thrown when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so that InicializaServer can build a channel to the same
        /// address and service.
        /// </summary>
        string g_baseAddress;
        string g_serviceName;

        public KNmLiprs()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved endpoint and logs in again with the saved payload. A
        /// return of 1 counts as failure and throws. Any other value lets the caller go on to
        /// resend its own call on the new channel, including the 0 that ProgramLogin returns after
        /// a communication or timeout failure.
        /// </summary>
        private void InicializaServer()
        {
            // The contract requires sessions, so the new channel is a new session, and the saved
            // login is sent on it. The old channel reference is overwritten, and only the current
            // channel is closed by Dispose.
            Set_Appserver(g_baseAddress, g_serviceName);
            // This login also stores the same payload into g_data_in again. A fault or unexpected
            // error here leaves ProgramLogin as a COMException before any resend happens.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Records the endpoint and creates a fresh typed channel for it. It must be called before
        /// any remote method, and calling it again points all later calls at the new endpoint.
        /// </summary>
        public void Set_Appserver(string baseAddress, string serviceName)
        {
            g_baseAddress = baseAddress;
            g_serviceName = serviceName;
            // Only the wrapper's Channel is kept; the wrapper object itself is not stored.
            channel = new ServiceWrapper<IAppServerService>(baseAddress, serviceName).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        #region Miembros de Midas.IAppServer

        /// <summary>
        /// Sends a Delta of changes to the named provider. ErrorCount comes back from the service,
        /// and OwnerData is passed both ways by reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object resDB = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than an Empty one.
                if (resDB == null)
                    return DBNull.Value;
                else
                    return resDB;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // ahead of the CommunicationException clause. Otherwise service faults would
                // trigger a reconnect instead of being reported with the service's own message.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After a lost connection the channel is rebuilt and logged in, then the same
                // update is sent once more with the same arguments. An exception from this second
                // attempt is not handled by the sibling catch clauses and reaches the COM caller
                // unwrapped.
                InicializaServer();
                object resDB = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resDB == null)
                    return DBNull.Value;
                else
                    return resDB;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta before the reply was lost, so it is not sent again.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                // Any other exception is reported as its full type name followed directly by its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records from a provider. Before the call, the COM-side Params is normalised into
        /// the object array the contract requires.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes an empty string, which the next step wraps, so the service
            // receives the one-element array {""}.
            if (Params is DBNull)
                Params = "";

            object[] objParam;

            // An object array is passed through as it is, and any other single value is wrapped:
            // for example, Params = 7 is sent as {7}.
            if (Params is object[])
                objParam = (object[])Params;
            else
            {
                objParam = new object[1];
                objParam[0] = Params;
            }

            try
            {
                object resDB = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParam, ref OwnerData);
                // Params is set back to an empty string after the call, so values the service
                // writes into objParam are not handed back to the caller.
                Params = "";
                return resDB;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // On a lost connection, reconnect and resend once, reusing the objParam already
                // normalised above.
                InicializaServer();
                object resDB = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParam, ref OwnerData);
                Params = "";
                return resDB;
            }
            catch (TimeoutException)
            {
                // Unlike the other Midas methods, a timeout here also reconnects and resends
                // instead of reporting the inactivity message.
                InicializaServer();
                object resDB = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParam, ref OwnerData);
                Params = "";
                return resDB;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends a free-form request to a provider and returns the service's answer unchanged.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objParam;

            // This conversion runs before the try, so a Data that is neither DBNull nor an object
            // array raises InvalidCastException to the caller without COMException wrapping.
            // DBNull becomes {""}.
            if (!(Data is DBNull))
                objParam = (object[])Data;
            else
            {
                objParam = new object[1];
                objParam[0] = "";
            }
            try
            {
                return channel.AS_DataRequest(ProviderName, objParam);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A lost connection is reconnected and resent once; a timeout is reported, not
                // retried.
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, objParam);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the provider names from the service, following the same reconnect-once rule for
        /// a lost connection.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the provider's parameters; OwnerData is passed to the service and back by
        /// reference.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request for the provider, with RequestType and OwnerData passed through
        /// as given.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a command on a provider. Unlike the other Midas methods it never reconnects, and a
        /// lost connection is reported with its message alone, without the type name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region IKNmLiprs Members

        /// <summary>
        /// Logs in on the current channel and returns the service's status; InicializaServer treats
        /// a status of 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so that later reconnects replay exactly this
                // payload even if this login fails.
                g_data_in = p_data_in;
                // p_data_in must be an object array or null. Any other type raises
                // InvalidCastException, which the last clause reports with its message only.
                object[] arrObjet = (object[])p_data_in;
                object[] LobjSalida;
                int lRetorno = channel.ProgramLogin(arrObjet, out LobjSalida, out p_txtError);
                p_data_out = LobjSalida;
                return lRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures and timeouts are returned instead of thrown: status 0, the
                // boxed integer 0 as output and the exception message as error text. Since 0 is
                // not 1, InicializaServer does not throw on this path.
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
                // Other errors are rethrown with the message alone, without the type name used by
                // the other methods.
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Funcion mediante la cual se puede ejecutar una funcion que no existe
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] LobjParametros;
            object[] LobjSalidas;

            // DBNull becomes the one-element array {""}; anything else must be an object array.
            // The cast runs before the try, so a wrong type surfaces as an unwrapped
            // InvalidCastException.
            if (pDataIN is DBNull)
            {
                LobjParametros = new object[1];
                LobjParametros[0] = "";
            }
            else
                LobjParametros = (object[])pDataIN;

            try
            {
                // The service's status is returned unchanged, and its output array becomes
                // pDataOUT.
                int lRetorno = channel.Generic(LobjParametros, out LobjSalidas);
                pDataOUT = LobjSalidas;
                return lRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection is reported with the inactivity message instead of
                // reconnecting.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
                // Returns the server's date and time. Every failure is thrown, with two spaces
                // between the type name and the text.
                return channel.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Funcion que ejecuta la instruccion Update en la tabla SC_SalidaProg
        /// Se le pasa el programa para asi indicar cual desea que se actualice.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Nothing is retried here; every failure reaches the caller as a COMException.
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Busca el path del programa para una lista de los mismos, ADO GENERICO.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object array; a wrong type is caught by the last clause
                // and thrown as a COMException naming InvalidCastException.
                object[] arrObjet = (object[])pArrPrograma;
                object[] LobjSalida;
                channel.BuscarPathProgramaArreglo(arrObjet, pStParams, pStTipUsua, pStCodUsua, out LobjSalida);
                pDataOUT = LobjSalida;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Generar Resolución de Marcación Tardía
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input must be an object array, and the service's integer result is returned
                // unchanged.
                object[] LobjParametros = (object[])pDataIN;
                return channel.GenerarRMT(LobjParametros);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Asigna la conexión a la base de datos de la empresa que se casca
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing comes back from this call, so success shows only as the absence of a
                // COMException.
                object[] LobjParametros = (object[])pDataIN;
                channel.AsignaEmpresa(LobjParametros);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // Sends the statement payload and returns the service's status together with its
                // output array and error text.
                object[] arrObjet = (object[])pDataIN;
                object[] LobjSalida;
                int lRetorno = channel.EjecutarSQL(arrObjet, out LobjSalida, out pStError);
                pDataOUT = LobjSalida;
                return lRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the try block's locals are out of scope in this
                // clause; the resend happens once, on the rebuilt channel.
                object[] arrObjet = (object[])pDataIN;
                object[] LobjSalida;
                int lRetorno = channel.EjecutarSQL(arrObjet, out LobjSalida, out pStError);
                pDataOUT = LobjSalida;
                return lRetorno;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement before the reply was lost, so it is not sent again.
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrObjet = (object[])pDataIn;
                object[] LobjSalida;
                int liResultado = channel.Procesar(arrObjet, out LobjSalida, out pStError);
                pDataOut = LobjSalida;
                return liResultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // As in ProgramLogin, connection failures and timeouts come back as status 0,
                // output 0 and the message in pStError instead of an exception; nothing is
                // retried.
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrObjet = (object[])pDataIn;
                object[] LobjSalida;
                int liResultado = channel.Progreso(arrObjet, out LobjSalida, out pStError);
                pDataOut = LobjSalida;
                return liResultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Both a lost connection and a timeout reconnect and resend the same request once,
                // as AS_GetRecords does.
                InicializaServer();
                object[] arrObjet = (object[])pDataIn;
                object[] LobjSalida;
                int liResultado = channel.Progreso(arrObjet, out LobjSalida, out pStError);
                pDataOut = LobjSalida;
                return liResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] arrObjet = (object[])pDataIn;
                object[] LobjSalida;
                int liResultado = channel.Progreso(arrObjet, out LobjSalida, out pStError);
                pDataOut = LobjSalida;
                return liResultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int CargarDatos(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // Every failure is thrown, and lost connections and timeouts both carry the
                // inactivity message.
                object[] arrObjet = (object[])pDataIn;
                object[] LobjSalida;
                int liResultado = channel.CargarDatos(arrObjet, out LobjSalida, out pStError);
                pDataOut = LobjSalida;
                return liResultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int AsignarLotes(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // Same error mapping as CargarDatos: no reconnect, and the inactivity message for
                // both lost connections and timeouts.
                object[] arrObjet = (object[])pDataIn;
                object[] LobjSalida;
                int liResultado = channel.AsignarLotes(arrObjet, out LobjSalida, out pStError);
                pDataOut = LobjSalida;
                return liResultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the current channel. The cast works because WCF channel proxies implement
        /// IClientChannel.
        /// </summary>
        public void Dispose()
        {
            // Skips the release when Set_Appserver was never called.
            if (channel != null)
            {
                // A faulted channel is aborted, because closing a faulted WCF channel throws; any
                // other state is closed normally.
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                    ((IClientChannel)channel).Abort();
                else
                    ((IClientChannel)channel).Close();
            }
        }

        #endregion
    }
}
