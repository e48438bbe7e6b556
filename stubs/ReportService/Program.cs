// Stand-in for the remote report service, which is a whole application server and can't be had
// here. It hosts IReportService on net.tcp://localhost:{port}/ and answers from what it receives:
// each operation prints one line naming the session's user and company, the operation and its
// arguments, and the operations that return data send that same text back.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ReportBridge.ServiceReference;

namespace ReportService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioReportes : IReportService
    {
        private string usuario;
        private string empresa;

        /// <summary>Milliseconds each operation after login waits before it answers; 0 unless a test sets it.</summary>
        public static int Demora;

        /// <summary>Starts the service on the given port; Close() on the host stops it.</summary>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioReportes));
            host.AddServiceEndpoint(typeof(IReportService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("Servicio de reportes en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Valor(object valor)
        {
            object[] arreglo = valor as object[];
            if (valor == null)
                return "null";
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Valor)) + "}";
        }

        /// <summary>Prints and returns the line for one operation.</summary>
        private string Linea(string operacion, object[] argumentos)
        {
            string texto = "[" + usuario + "/" + empresa + "] " + operacion + "(" + string.Join(", ", argumentos.Select(Valor)) + ")";
            Console.WriteLine(texto);
            return texto;
        }

        /// <summary>As Linea, refusing a session without login.</summary>
        private string Registrar(string operacion, params object[] argumentos)
        {
            string texto = Linea(operacion, argumentos);
            if (usuario == null)
                throw new FaultException("La sesión no ha iniciado sesión con ProgramLogin");
            Thread.Sleep(Demora);
            return texto;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string nombre = Convert.ToString(pDataIN[0]);
            Linea("ProgramLogin", new object[] { pDataIN });
            if (nombre == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacío: ingreso rechazado";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Registrar("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Registrar("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Registrar("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN.Concat(new object[] { Registrar("Generic", (object)pDataIN) }).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Registrar("EjecutarSQL", (object)pDataIN) };
            pStError = "";
            return pDataIN.Length;
        }
    }
}
