// Does a COM client's part: creates the wrapper, connects, logs in and calls the server.
// Run: mono Example.exe HOST PORT USER PASSWORD
using System;
using KactusComClient;

class Example
{
    static void Main(string[] args)
    {
        AppServerComWrapper server = new AppServerComWrapper();
        server.Set_Appserver(args[0], args[1]);
        object datos;
        string error;
        int login = server.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);
        if (login == 1) return;

        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        int filas = server.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error);
        Console.WriteLine("EjecutarSQL: " + filas + " " + ((object[])datos)[0]);
        int recsOut;
        object parametros = DBNull.Value, owner = "";
        object registros = server.AS_GetRecords("clientes", -1, out recsOut, 0, "SELECT * FROM clientes", ref parametros, ref owner);
        Console.WriteLine("AS_GetRecords: " + registros + " (" + recsOut + ")");
        server.Dispose();
    }
}
