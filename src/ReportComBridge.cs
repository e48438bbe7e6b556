/*
 * Exposes a WCF service to COM clients. Each forwarding method casts its variant arguments into
 * the object arrays the service contract expects, calls the channel held in com, and turns
 * failures into COMException. Set_Appserver must run first to build the channel, and ProgramLogin
 * should follow so its input is kept for replay. On a dropped connection some methods call
 * InicializaServer, which rebuilds the channel and replays that login, and then retry the call
 * once. The others only report the failure, so the caller decides whether to reconnect.
 */
using System;

using System.Runtime.InteropServices;

using ReportBridge.ServiceReference;
using System.ServiceModel;

namespace ReportBridge
{
    // Nota: para generar código administrado invocable por COM para esta clase, debe utilizar la opción Registrar para interoperabilidad con COM en la página Compilar
    // del Diseñador de proyectos.

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("81EB88AF-0A4F-4862-91FD-73E98BB314AB")]
    [ProgId("KNmRptVaBD.KNmRptVa")]
    public class ReportComBridge : IReportComBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A forwarding call made before that dereferences null, and
        /// the NullReferenceException reaches the caller as a COMException through the catch-all.
        /// </summary>
        private ServiceReference.IReportService com;
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can send the same login
        /// again after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This field and g_Txterror receive the output and error text of the login that
        /// InicializaServer replays. When the replay returns 1, the error text becomes the
        /// COMException message.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The host and port last passed to Set_Appserver. InicializaServer reuses them to
        /// rebuild the channel.
        /// </summary>
        private string g_servidor, g_puerto;
        /// <summary>
        /// Spanish text telling the user that the idle time was exceeded and to log in again. The
        /// AS_ methods and Generic append it directly after the exception type name, for example
        /// "System.TimeoutException" immediately followed by "El tiempo...". The later methods
        /// insert two spaces between the two.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        
        #region  "AppServer"


        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. No channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public ReportComBridge()
        {

        }

        /// <summary>
        /// Rebuilds the channel and replays the stored login. This only works after Set_Appserver
        /// and ProgramLogin have each succeeded once. Otherwise g_servidor, g_puerto or g_data_in is
        /// still null. Only a login result of 1 is treated as failure. ProgramLogin reports a
        /// transport failure as 0, so that case does not throw here.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // ProgramLogin stores its input in g_data_in again, so the replayed login stays the
            // same across repeated reconnects.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string servidor, string puerto)
        {
            // Host and port are saved before the wrapper is built. If construction throws, a later
            // InicializaServer still retries with these new values.
            g_servidor = servidor;
            g_puerto = puerto;
            KactusDiscovery.ServiceWrapper<ServiceReference.IReportService> SW;
            SW = new KactusDiscovery.ServiceWrapper<ServiceReference.IReportService>(servidor, puerto);
            // The old channel is aborted rather than closed, because Abort drops it at once and
            // also works when the channel is faulted. This happens only after the new wrapper
            // exists, so a failing constructor leaves the previous channel in place.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Every forwarding method reads com at the moment of the call, so a retry after
            // InicializaServer goes through this new channel.
            com = SW.Channel;
        }


        public Object AS_ApplyUpdates(String ProviderName, Object Delta, System.Int32 MaxErrors, out System.Int32 ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result becomes DBNull.Value so the COM caller receives an empty variant
                // rather than a missing one. The retry path below does the same.
                Object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                return obj;
            }
            catch (FaultException ex)
            {
                // A fault comes from the service itself, so its message is passed on unchanged and
                // no reconnect happens. FaultException derives from CommunicationException, so
                // this catch has to come before that one, which would otherwise also match faults.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex) //Se revienta la conexión
            {
                // Reconnects and sends the delta once more. An exception from this retry is not
                // caught here and reaches the COM caller unwrapped.
                InicializaServer();
                Object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                    return DBNull.Value;
                return obj;
            }
            catch (TimeoutException ex) // Se pasó el tiempo de conexión
            {
                // The service may already have applied the delta, so the channel is rebuilt but
                // the delta is not sent again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                // Anything else is reported with its full type name prefixed to its message, with
                // no separator, for example a NullReferenceException when com is null.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetRecords(String ProviderName, System.Int32 Count, out System.Int32 RecsOut, System.Int32 Options, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // CommandText and Params are normalised in place, so the retries in the catch
                // blocks below reuse the same converted values.
                if (CommandText == null)
                    CommandText = "";
                // DBNull is how a COM caller passes an empty parameter. It becomes an empty
                // string, which the next step wraps.
                if (Params is DBNull)
                    Params = "";
                object[] Param;
                // The contract takes object[] by ref, so a scalar is wrapped in a one-element
                // array. For example, DBNull becomes [""], 5 becomes [5], and an existing object[]
                // is passed through as is.
                if (Params is Object[] && (Params is DBNull == false))
                    Param = (Object[])Params;
                else
                {
                    Param = new object[1];
                    Param[0] = Params;
                }
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                // On success and in both retry paths, the caller's ref Params is reset to an empty
                // string. Whatever the service wrote back into Param is not returned to COM.
                Params = "";

                return obj;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Rebuilds Param from the already normalised Params and repeats the query once. A
                // failure in the repeat propagates unwrapped.
                InicializaServer();
                object[] Param;
                if (Params is Object[] && (Params is DBNull == false))
                    Param = (Object[])Params;
                else
                {
                    Param = new object[1];
                    Param[0] = Params;
                }
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException ex) // Se pasó el tiempo de conexión
            {               
                // Unlike AS_ApplyUpdates and the other AS_ methods, a timeout here reconnects and
                // sends the request again.
                InicializaServer();
                object[] Param;
                if (Params is Object[] && (Params is DBNull == false))
                    Param = (Object[])Params;
                else
                {
                    Param = new object[1];
                    Param[0] = Params;
                }
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            object[] Param;
            // The conversion runs before the try block. A Data value that is neither DBNull nor an
            // object[] therefore throws InvalidCastException straight to the caller instead of a
            // COMException. A null Data passes through as a null array.
            if (Data is DBNull == false)
                Param = (Object[])Data;
            else
            {
                Param = new object[1];
                Param[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Param);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and asks once more with the same Param array. A failure in the retry
                // propagates unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Param);
            }
            catch (TimeoutException ex)
            {
                // A timeout is only reported. The channel is left as it is and the request is not
                // repeated.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// AS_GetProviderNames, AS_GetParams and AS_RowRequest share one shape. A dropped
        /// connection triggers one reconnect and retry, and a timeout is reported with Message
        /// without reconnecting.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {

                return com.AS_GetProviderNames();

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {

                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(String ProviderName, Object Row, System.Int32 RequestType, ref System.Object OwnerData)
        {
            try
            {

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Params and OwnerData go to the service unconverted, unlike in AS_GetRecords.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike the other AS_ methods, a dropped connection is neither reconnected nor
                // retried. Only the transport message, without the type name, goes back to the
                // caller.
                throw new COMException(ex.Message);                
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even an input that fails here is the one
                // InicializaServer replays later.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the catch-all turns into a
                // COMException carrying only the bare message.
                Object[] Param = (Object[])p_data_in;
                Object[] data_out; 

                // The service's result code is returned unchanged. InicializaServer treats 1 as a
                // failed login.
                int resul = com.ProgramLogin(Param,out data_out, out p_txtError);
                p_data_out = data_out;
                return resul;
               
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures do not throw. The caller receives 0 as the result, a boxed
                // integer 0 as the data and the transport message as the error. Only p_txtError
                // tells this apart from a service result of 0.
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] Param;
            // Built before the try block, as in AS_DataRequest. DBNull becomes [""], and any other
            // non-array throws InvalidCastException unwrapped.
            if (pDataIN is System.DBNull)
            {
                Param = new object[1];
                Param[0] = "";
            }
            else
                Param = (Object[])pDataIN;
             
             try
            {
                Object [ ] Param2;
                int resul = com.Generic(Param, out Param2);
                 pDataOUT = Param2;
                return resul;
               
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects. Both a dropped connection and a timeout surface as the
                // type name followed directly by Message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
             catch (TimeoutException ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
             }
             catch (System.Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
             }
        }

        /// <summary>
        /// The methods from here on insert two spaces between the type name and the message. Only
        /// EjecutarSQL among them reconnects.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A dropped connection is only reported. The channel is rebuilt by a later
                // Set_Appserver or by a method that calls InicializaServer.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast sits inside the try block, so a non-array argument ends in the
                // catch-all as "System.InvalidCastException", two spaces and its message.
                object[] Param = (object[])pArrPrograma;
                object[] Param2;
                com.BuscarPathProgramaArreglo(Param, pStParams, pStTipUsua, pStCodUsua, out Param2);
                pDataOUT = Param2;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                // Same cast rule as BuscarPathProgramaArreglo. A non-array input surfaces as a
                // wrapped InvalidCastException.
                object[] Param = (object[])pDataIN;
                return com.GenerarRMT(Param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Same cast rule as BuscarPathProgramaArreglo.
                object[] Param = (object[])pDataIN;
                com.AsignaEmpresa(Param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            object[] Param;
            int resul;
            object[] Param2;
            try
            {
                // A non-array input reaches the catch-all and becomes a COMException with the type
                // name prefix.
                Param = (object[])pDataIN;
                resul = com.EjecutarSQL(Param, out Param2, out pStError);
                pDataOUT = Param2;
                return resul;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A dropped connection reconnects and runs the SQL once more. A failure in the
                // retry propagates unwrapped.
                InicializaServer();
                // pDataIN is cast again because the compiler does not treat Param as definitely
                // assigned inside a catch block.
                Param = (object[])pDataIN;
                resul = com.EjecutarSQL(Param, out Param2, out pStError);
                pDataOUT = Param2;
                return resul;
            }
            catch (TimeoutException ex)
            {
                // The service may already have run the SQL, so the channel is rebuilt but the
                // SQL is not sent again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        public void Dispose()
        {
            // Nothing happens if Set_Appserver never ran. A faulted channel is aborted because
            // Close on a faulted WCF channel throws. A channel in any other state is closed
            // normally.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
        }
        #endregion
    }
}
