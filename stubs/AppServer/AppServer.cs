// Stand-in for the application server, which can't be had here: it hosts the contract
// IAppServerService on net.tcp://127.0.0.1:{port}/ and answers each call from what it received.
// No data store, no SQL, no business rules. Run: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusComClient.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private string usuario;
        private readonly List<string> proveedores = new List<string>();

        public static ServiceHost Open(string port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(args[0]);
            Console.WriteLine("AppServer escuchando en net.tcp://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null) return "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
            byte[] bytes = valor as byte[];
            return bytes != null ? BitConverter.ToString(bytes) : valor == null ? "null" : valor.ToString();
        }

        // Prints the call and, unless it is ProgramLogin, refuses it in a session with no login.
        private void Llamada(string operacion, params object[] recibido)
        {
            Console.WriteLine(operacion + " " + string.Join(" | ", recibido.Select(Texto)));
            if (usuario == null && operacion != "ProgramLogin")
                throw new FaultException("Sesión sin ingreso: " + operacion + " requiere ProgramLogin");
        }

        private void Proveedor(string nombre)
        {
            if (!proveedores.Contains(nombre)) proveedores.Add(nombre);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Proveedor(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            RecsOut = Params.Length;
            return CommandText;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            Proveedor(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName, OwnerData);
            Proveedor(ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Proveedor(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", pDataIN);
            string usuarioIN = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string clave = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(usuarioIN) || string.IsNullOrEmpty(clave))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos, ingrese ambos";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
