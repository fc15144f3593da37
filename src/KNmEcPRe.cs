/*
 * Exposes a WCF service to COM clients. Each public member turns COM variants into the object[]
 * shapes the service contract takes, calls the service through the single channel held in com, and
 * hands the reply back through return values and out or ref parameters. Set_Appserver must run
 * first, since it builds that channel and saves the server and port; ProgramLogin records its
 * input so that InicializaServer can later rebuild the channel and log in again. Service faults
 * reach the client as a COMException carrying the fault message. Communication and timeout
 * failures are handled member by member: some members reconnect and retry once, some return 0 with
 * the error text, and the rest raise a COMException. Dispose closes the channel, or aborts it when
 * it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using Midas;

namespace KNmEcPReBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("09D8ED58-97FF-4CD6-B1A8-C3FB6FD45B3B")]
    [ProgId("KNmEcPReBD.KNmEcPRe")]
    public class KNmEcPRe : IAppServerFacade, IAppServer, IDisposable
    {
        /// <summary>
        /// The one channel every member calls through; it is null until Set_Appserver runs and is
        /// replaced on each reconnect.
        /// </summary>
        private ServiceReference.IKNmEcPReWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so that InicializaServer can log in
        /// again with the same data.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two hold the output and error text of the re-login done by InicializaServer; the
        /// error text becomes the COMException message when that re-login fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_server;
        private string g_port;
        /// <summary>
        /// Notice appended to the exception type name when a member gives up on a communication or
        /// timeout failure; it tells the user the idle time was exceeded and asks them to sign in
        /// again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null, so a member called before Set_Appserver fails on it; in Generic, for
        /// example, the NullReferenceException is caught by the general handler and raised as a
        /// COMException whose text starts with System.NullReferenceException.
        /// </summary>
        public KNmEcPRe() { }
        /// <summary>
        /// Reconnects after a lost connection: a new channel is built from the saved server and
        /// port, and the login is replayed on it, because the contract requires a session and a new
        /// channel opens a new one.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);
            // Replays the input of the last ProgramLogin call. g_data_in is only set there, so if
            // login never ran, the replay passes null and fails inside ProgramLogin. A return of 1,
            // or the 0 in the output data that ProgramLogin gives when the connection fails or
            // times out, is a failed re-login, and the error text is raised to COM.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // A failed re-login ends the call here, so the operation that triggered the
                // reconnect is not retried.
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Besides building the channel, saves both values so that InicializaServer can rebuild it
        /// later with the same address.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_server = valueA;
            g_port = valueB;
            // The previous channel, which may be faulted or its connection lost, is aborted before
            // it is replaced, so that its connection is released.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Set_Appserver and Dispose both cast com to IClientChannel, so the object returned by
            // Channel must implement that interface.
            com = new ServiceWrapper<ServiceReference.IKNmEcPReWCF>(valueA, valueB).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region CODIGO DE MIDAS QUE SE CONECTA CON WCF
        /// <summary>
        /// Forwards a delta of changes to the service and returns its reply; on a communication
        /// failure or a timeout it reconnects and sends the same delta once more.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Valores definidos en Interface
            try
            {
                // A null reply becomes DBNull.Value, which COM interop passes as a Null variant
                // rather than an Empty one.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;

            }
            catch (FaultException FaultExcep)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // before the CommunicationException one; the compiler rejects the reverse order.
                throw new COMException(FaultExcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                // The retry sits inside the catch, so if it fails too, its exception leaves the
                // method as it is instead of being turned into a COMException.
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException TimeoutExcep)
            {
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }

            catch (Exception exception)
            {
                // Type name and message are joined with no separator, so
                // System.InvalidCastException is followed directly by the message text.
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        /// <summary>
        /// Turns the COM-side values into the shapes the contract needs, then writes the parameter
        /// array, possibly updated by the service, back into Params.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
                                    ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull parameters become an empty string, which the next step wraps, so the service
            // receives a one-element array holding "".
            if (Params == DBNull.Value)
                Params = "";
            object[] paramsArray;

            if (Params is object[] && Params != DBNull.Value)
            {
                paramsArray = (object[])Params;
            }
            else
            {
                // Any value that is not an array, null included, is wrapped in a one-element array
                // because the contract takes object[] by ref; for example, a single integer 5 is
                // sent as [5].
                paramsArray = new object[1] { Params };
            }

            try
            {
                // Params is replaced only after a reply arrives; if this call throws, the caller's
                // Params is left as it was.
                object records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                // The parameter array, with any values returned by the service, goes back to the caller.
                Params = paramsArray;
                return records;
            }
            catch (FaultException FaultExcep)
            {
                throw new COMException(FaultExcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                // Reconnects, retries once and copies the parameter array back, as on success.
                InicializaServer();
                object records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = paramsArray;
                return records;
            }
            catch (TimeoutException TimeoutExcep)
            {
                InicializaServer();
                object records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = paramsArray;
                return records;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        /// <summary>
        /// Sends a request to the named provider; DBNull input is sent as a one-element array
        /// holding an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataArray;
            if (Data != DBNull.Value)
            {
                // This cast is outside the try, so a value that is not an array, such as a plain
                // string, ends the call with an InvalidCastException that is not turned into a
                // COMException.
                dataArray = (object[])Data;
            }
            else
            {
                dataArray = new object[1];
                dataArray[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException FaultExcep)
            {
                throw new COMException(FaultExcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (TimeoutException TimeoutExcep)
            {
                // Timeouts are not retried here, unlike in AS_ApplyUpdates and AS_GetRecords; the
                // caller gets the type name followed by the inactivity notice.
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + Message);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }


        }
        /// <summary>
        /// Asks the service for its provider names; like AS_DataRequest, it reconnects and retries
        /// once on a lost connection but raises an error on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException FaultExcep)
            {
                throw new COMException(FaultExcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + Message);
               
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        /// <summary>
        /// Fetches the named provider's parameters, with OwnerData travelling both ways through the
        /// ref parameter; the retry rules match AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException FaultExcep)
            {
                throw new COMException(FaultExcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + Message);
               
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }
        /// <summary>
        /// Sends a row request for the named provider, with the same reconnect and timeout handling
        /// as AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException FaultExcep)
            {
                throw new COMException(FaultExcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + Message);
                
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Runs a command on the named provider and passes Params as it is, not wrapped into an
        /// array as AS_GetRecords does; no failure here triggers a reconnect.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException FaultExcep)
            {
                throw new COMException(FaultExcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                // A lost connection is raised with only its own message, without the type name.
                throw new COMException(CommunicationExcep.Message);

            }
            catch (TimeoutException TimeoutExcep)
            {
                
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        #endregion
        #region Programa a programar turnos rotativos por trabajador
        /// <summary>
        /// Logs in on the current channel; InicializaServer also calls it to replay the saved login
        /// after a reconnect.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the cast, so even input that fails the cast becomes
                // the value InicializaServer later replays.
                g_data_in = p_data_in;
                // Input that is not an array throws InvalidCastException, which the general
                // handler raises as a COMException carrying only the message.
                object[] VARp_data_in = (object[])p_data_in;
                int valor = com.ProgramLogin(VARp_data_in, out object[] p_data_out2, out p_txtError);
                p_data_out = p_data_out2;
                return valor;
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommExcep)
            {
                // Connection problems and timeouts do not throw. They return 0 with the message in
                // p_txtError and 0 in p_data_out, which InicializaServer takes as a failed re-login.
                p_data_out = 0;
                p_txtError = CommExcep.Message;
                return 0;
            }
            catch (TimeoutException TimeOutExcep)
            {
                p_data_out = 0;
                p_txtError = TimeOutExcep.Message;
                return 0;
            }
            catch (Exception excep)
            {
                throw new COMException(excep.Message);
            }
        }
        /// <summary>
        /// Sends a generic request; DBNull input is sent as a one-element array holding an empty
        /// string, and no failure here triggers a reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] VARpDataIN;
            if (pDataIN is System.DBNull)
            {
                VARpDataIN = new object[1];
                VARpDataIN[0] = "";
            }
            else
            {
                // This cast is outside the try, so input that is not an array fails with an
                // InvalidCastException that is not turned into a COMException.
                VARpDataIN = (object[])pDataIN;
            }
            try
            {
                int valor = com.Generic(VARpDataIN, out object[] pDataOUT2);
                pDataOUT = pDataOUT2;
                return valor;
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }

            catch (CommunicationException CommunicationExcep)
            {
                // Both communication failures and timeouts end with the type name followed
                // immediately by the inactivity notice.
                throw new System.Runtime.InteropServices.COMException(CommunicationExcep.GetType().FullName + Message);

            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + Message);

            }
            catch (System.Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }
        /// <summary>
        /// Returns the DateTime the service reports; unlike Generic, its error texts put two spaces
        /// between the type name and the message, as in System.TimeoutException, two spaces, then
        /// the notice.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                throw new System.Runtime.InteropServices.COMException(CommunicationExcep.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + "  " + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }
        /// <summary>
        /// Forwards a program code to the service; no failure here triggers a reconnect, and every
        /// failure reaches the caller as a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }

            catch (CommunicationException CommunicationExcep)
            {
                throw new System.Runtime.InteropServices.COMException(CommunicationExcep.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException TimeoutExcep)
            {

                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + "  " + Message);

            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// Passes a program array and three strings to the service and returns the array the
        /// service sends back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so input that is not an array is raised as a
                // COMException starting with System.InvalidCastException.
                object[] VARpArrPrograma = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(VARpArrPrograma, pStParams, pStTipUsua, pStCodUsua, out object[] pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                throw new System.Runtime.InteropServices.COMException(CommunicationExcep.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + "  " + Message);

            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// Forwards an input array and returns the service's integer result; error handling matches
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] VARpDataIN = (object[])pDataIN;
                return com.GenerarRMT(VARpDataIN);
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                throw new System.Runtime.InteropServices.COMException(CommunicationExcep.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + "  " + Message);

            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// Forwards an input array and returns nothing; error handling matches GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] VARpDataIN = (object[])pDataIN;
                com.AsignaEmpresa(VARpDataIN);
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                throw new System.Runtime.InteropServices.COMException(CommunicationExcep.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException TimeoutExcep)
            {
                throw new System.Runtime.InteropServices.COMException(TimeoutExcep.GetType().FullName + "  " + Message);

            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// Runs the request through the service's EjecutarSQL and returns its status, output array
        /// and error text; on a lost connection or a timeout it reconnects and runs it once more.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] VARpDataIN = (object[])pDataIN;
                int valor = com.EjecutarSQL(VARpDataIN, out object[] pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return valor;
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                InicializaServer();
                // The array is cast again because the one from the try block is out of scope here.
                object[] VARpDataIN = (object[])pDataIN;
                int valor = com.EjecutarSQL(VARpDataIN, out object[] pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return valor;
            }
            catch (TimeoutException TimeoutExcep)
            {
                InicializaServer();
                object[] VARpDataIN = (object[])pDataIN;
                int valor = com.EjecutarSQL(VARpDataIN, out object[] pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return valor;
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }
        #endregion
        #region ProcesoProgress
        /// <summary>
        /// Like ProgramLogin, connection failures and timeouts neither throw nor reconnect: the
        /// caller gets 0 as the result, 0 in pDataOut and the exception message in pStError.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] VARpDataIn = (object[])pDataIn;
                int valor = com.Procesar(VARpDataIn, out object[] pDataOut2, out pStError);
                pDataOut = pDataOut2;
                return valor;
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                pDataOut = 0;
                pStError = CommunicationExcep.Message;
                return 0;
            }
            catch (TimeoutException TimeoutExcep)
            {
                pDataOut = 0;
                pStError = TimeoutExcep.Message;
                return 0;
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }
        /// <summary>
        /// Unlike Procesar, it reconnects and calls the service once more on a lost connection or a
        /// timeout.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] VARpDataIn = (object[])pDataIn;
                int valor = com.Progreso(VARpDataIn, out object[] pDataOut2, out pStError);
                pDataOut = pDataOut2;
                return valor;
            }
            catch (FaultException Faultexcep)
            {
                throw new COMException(Faultexcep.Message);
            }
            catch (CommunicationException CommunicationExcep)
            {
                InicializaServer();
                object[] VARpDataIn = (object[])pDataIn;
                int valor = com.Progreso(VARpDataIn, out object[] pDataOut2, out pStError);
                pDataOut = pDataOut2;
                return valor;
            }
            catch (TimeoutException TimeoutExcep)
            {
                InicializaServer();
                object[] VARpDataIn = (object[])pDataIn;
                int valor = com.Progreso(VARpDataIn, out object[] pDataOut2, out pStError);
                pDataOut = pDataOut2;
                return valor;
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        #endregion
        /// <summary>
        /// Closes the channel gracefully but aborts it when it is faulted, because Close on a
        /// faulted channel throws instead of closing it.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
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
