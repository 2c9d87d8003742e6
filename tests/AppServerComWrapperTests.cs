using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using KactusComClient;
using Xunit;

public class AppServerComWrapperTests : IDisposable
{
    /// <summary>
    /// Text the tests expect in the COMException message when a call gets no answer after the
    /// connection is lost.
    /// </summary>
    private const string Inactividad = "El tiempo de inactividad ha sido superado";
    private readonly string port;
    private ServiceHost host;
    private readonly AppServerComWrapper server = new AppServerComWrapper();
    private readonly Registro llamadas = new Registro();
    /// <summary>
    /// Passed by ref to the AS_ calls; tests check it comes back unchanged and appears in the
    /// printed line.
    /// </summary>
    private object owner = "dueño";

    // What the stand-in prints; AlRecibir runs once a call has reached it, before it answers.
    private class Registro : StringWriter
    {
        public Action AlRecibir;

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            // Taken and cleared before it runs, so it runs once even if it prints or later calls
            // print.
            Action accion = AlRecibir;
            AlRecibir = null;
            if (accion != null) accion();
        }
    }

    public AppServerComWrapperTests()
    {
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        port = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
        libre.Stop();
        host = AppServer.AppServerService.Open(port);
        Console.SetOut(llamadas);
        server.Set_Appserver("127.0.0.1", port);
    }

    public void Dispose()
    {
        // Closes the current host, which PerderConexion may have replaced.
        host.Close();
    }

    private void Ingresar()
    {
        object datos;
        string error;
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
    }

    /// <summary>
    /// The new host on the same port lets the wrapper connect again, but its session starts with no
    /// login.
    /// </summary>
    private void PerderConexion()
    {
        host.Close();
        host = AppServer.AppServerService.Open(port);
    }

    [Fact]
    public void ProgramLogin_IngresaYRechazaClaveVacia()
    {
        object datos;
        string error;
        Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
        Assert.Equal("Usuario o clave vacíos, ingrese ambos", error);
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        Assert.Equal(new object[] { "ana" }, (object[])datos);
        Assert.Equal("", error);
    }

    [Fact]
    public void Generic()
    {
        Ingresar();
        object datos;
        Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out datos));
        Assert.Equal(new object[] { "a", 7 }, (object[])datos);
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        Ingresar();
        // Duration ignores the sign, so a server clock slightly ahead or behind still passes.
        Assert.True((DateTime.Now - server.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas()
    {
        Ingresar();
        server.ActualizarSalidas("NOM01");
        Assert.Contains("ActualizarSalidas NOM01", llamadas.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo()
    {
        Ingresar();
        object datos;
        server.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "p", "A", "ana", out datos);
        Assert.Equal(new object[] { "NOM01", "p", "A", "ana" }, (object[])datos);
    }

    [Fact]
    public void GenerarRMT()
    {
        Ingresar();
        Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void AsignaEmpresa()
    {
        Ingresar();
        server.AsignaEmpresa(new object[] { "EMP1" });
        Assert.Contains("AsignaEmpresa EMP1", llamadas.ToString());
    }

    [Fact]
    public void EjecutarSQL()
    {
        Ingresar();
        object datos;
        string error;
        Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
        Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
        Assert.Equal("", error);
    }

    [Fact]
    public void AS_GetRecords_Y_AS_GetProviderNames()
    {
        Ingresar();
        int recsOut;
        object parametros = new object[] { "a", "b" };
        Assert.Equal("SELECT *", server.AS_GetRecords("clientes", -1, out recsOut, 0, "SELECT *", ref parametros, ref owner));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parametros);
        Assert.Equal("dueño", owner);
        server.AS_GetParams("empresas", ref owner);
        Assert.Equal("clientes,empresas", server.AS_GetProviderNames());
    }

    [Fact]
    public void AS_ApplyUpdates()
    {
        Ingresar();
        int errores;
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", new byte[] { 1, 2 }, 0, out errores, ref owner));
        Assert.Equal(0, errores);
        Assert.Contains("AS_ApplyUpdates clientes | 01-02 | 0 | dueño", llamadas.ToString());
    }

    [Fact]
    public void AS_DataRequest()
    {
        Ingresar();
        Assert.Equal("a,b", server.AS_DataRequest("clientes", new object[] { "a", "b" }));
    }

    [Fact]
    public void AS_GetParams()
    {
        Ingresar();
        Assert.Equal("clientes", server.AS_GetParams("clientes", ref owner));
        Assert.Equal("dueño", owner);
    }

    [Fact]
    public void AS_RowRequest()
    {
        Ingresar();
        Assert.Equal(new byte[] { 9, 8 }, server.AS_RowRequest("clientes", new byte[] { 9, 8 }, 1, ref owner));
    }

    [Fact]
    public void AS_Execute()
    {
        Ingresar();
        object parametros = "x";
        server.AS_Execute("clientes", "DELETE", ref parametros, ref owner);
        Assert.Contains("AS_Execute clientes | DELETE | x | dueño", llamadas.ToString());
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        Ingresar();
        server.Dispose();
        COMException ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        Assert.Contains("ObjectDisposedException", ex.Message);
    }

    [Fact]
    public void FallaDelServidor_LlegaComoCOMException()
    {
        Assert.Equal("Sesión sin ingreso: Generic requiere ProgramLogin",
            Assert.Throws<COMException>(() => { object d; server.Generic(new object[] { "a" }, out d); }).Message);
        Assert.Equal("Sesión sin ingreso: AS_GetProviderNames requiere ProgramLogin",
            Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);
        Assert.Equal("Sesión sin ingreso: BuscarFechaServidor requiere ProgramLogin",
            Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
    }

    // Under Mono a lost connection reaches the first call as a TimeoutException: AS_GetRecords,
    // which retries on it, reconnects, logs in again with the saved data and answers.
    [Fact]
    public void ConexionPerdida_ReconectaIngresaYReintenta()
    {
        Ingresar();
        int n;
        object parametros = "";
        PerderConexion();
        Assert.Equal("SELECT", server.AS_GetRecords("clientes", -1, out n, 0, "SELECT", ref parametros, ref owner));
    }

    // The connection is lost after the server ran the call, before its answer: the call times out
    // and is reported, not sent again.
    [Fact]
    public void ConexionPerdidaTrasEjecutar_NoReenvia()
    {
        int n;
        object datos;
        string error;
        // Calls that change data on the server; each must reach it once.
        Action[] sinReenvio =
        {
            () => server.AS_ApplyUpdates("clientes", "delta", 0, out n, ref owner),
            () => server.EjecutarSQL(new object[] { "UPDATE t" }, out datos, out error),
        };
        Ingresar();
        foreach (Action llamada in sinReenvio)
        {
            llamadas.AlRecibir = () => { lock (llamadas) { host.Abort(); host = AppServer.AppServerService.Open(port); } };
            Assert.Contains(Inactividad, Assert.Throws<COMException>(llamada).Message);
            // The call can only fail after Abort, which runs inside the lock, so this waits until
            // the new host is open.
            lock (llamadas) { } // until the stand-in listens again
            server.Set_Appserver("127.0.0.1", port);
            Ingresar();
        }
        Assert.Single(Regex.Matches(llamadas.ToString(), "AS_ApplyUpdates clientes"));
        Assert.Single(Regex.Matches(llamadas.ToString(), "EjecutarSQL UPDATE t"));
    }

    [Fact]
    public void ConexionPerdida_SinReintento_AvisaInactividad()
    {
        object datos;
        string error;
        object parametros = "";
        Action[] sinReintento =
        {
            () => server.Generic(new object[] { "a" }, out datos),
            () => server.BuscarFechaServidor(),
            () => server.ActualizarSalidas("NOM01"),
            () => server.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "", "", "", out datos),
            () => server.GenerarRMT(new object[] { "a" }),
            () => server.AsignaEmpresa(new object[] { "EMP1" }),
            () => server.AS_DataRequest("clientes", new object[] { "a" }),
            () => server.AS_GetProviderNames(),
            () => server.AS_GetParams("clientes", ref owner),
            () => server.AS_RowRequest("clientes", "fila", 1, ref owner),
            () => server.AS_Execute("clientes", "DELETE", ref parametros, ref owner),
        };
        foreach (Action llamada in sinReintento)
        {
            // The stand-in under Mono serves one session at a time: the live one is dropped first.
            PerderConexion();
            server.Set_Appserver("127.0.0.1", port);
            Ingresar();
            PerderConexion();
            // None of these calls reconnects, so each fails with the inactivity message.
            Assert.Contains(Inactividad, Assert.Throws<COMException>(llamada).Message);
        }
        server.Set_Appserver("127.0.0.1", port);
        Ingresar();
        PerderConexion();
        // After a lost connection ProgramLogin is expected to return 0 while error carries the
        // timeout text.
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        Assert.Equal("The operation has timed out.", error);
    }

    [Fact]
    public void Formas_DeLosValoresCOM()
    {
        Ingresar();
        object datos;
        Assert.Equal(1, server.Generic(DBNull.Value, out datos));
        Assert.Equal(new object[] { "" }, (object[])datos);
        // Here DBNull arrives as an empty array: it prints as "{}" and joins to "".
        Assert.Equal("", server.AS_DataRequest("clientes", DBNull.Value));
        Assert.Contains("AS_DataRequest clientes | {}", llamadas.ToString());
        int recsOut;
        object parametros = 5;
        // A null CommandText arrives as "" (null would print as "null"), and the scalar 5 arrives
        // as {5}, so RecsOut is 1.
        Assert.Equal("", server.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parametros, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Equal("", parametros);
        Assert.Contains("AS_GetRecords clientes | -1 | 0 |  | {5}", llamadas.ToString());
    }
}
