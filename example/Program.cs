// Does what a COM client does with the bridge: Example <host> <port> <user>.
using System;
using ReportBridge;

class Program
{
    static string Texto(object valor)
    {
        object[] arreglo = valor as object[];
        return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo) + "}";
    }

    static void Main(string[] args)
    {
        ReportComBridge bridge = new ReportComBridge();
        // args[0] is the host and args[1] the port, both passed as text; with fewer than three
        // arguments the indexing throws before anything is sent.
        bridge.Set_Appserver(args[0], args[1]);
        // owner and parametros go by ref to several calls below, so any call may replace them and
        // later calls then send the replaced value.
        object salida, owner = "owner", parametros = "p1";
        string error;
        int recs, errores;
        // Login comes first: the tests expect every other call made before it to fail with a
        // COMException.
        Console.WriteLine("ProgramLogin: " + bridge.ProgramLogin(new object[] { args[2] }, out salida, out error) + " " + Texto(salida) + " " + error);
        bridge.AsignaEmpresa(new object[] { "EMP01" });
        Console.WriteLine("AS_GetProviderNames: " + bridge.AS_GetProviderNames());
        Console.WriteLine("AS_GetParams: " + bridge.AS_GetParams("dspNomina", ref owner));
        Console.WriteLine("AS_GetRecords: " + bridge.AS_GetRecords("dspNomina", -1, out recs, 0, "select 1", ref parametros, ref owner) + " RecsOut " + recs);
        Console.WriteLine("AS_RowRequest: " + bridge.AS_RowRequest("dspNomina", "fila", 1, ref owner));
        Console.WriteLine("AS_DataRequest: " + bridge.AS_DataRequest("dspNomina", new object[] { "dato" }));
        // The tests expect DBNull here; any other result, null included, prints "?".
        Console.WriteLine("AS_ApplyUpdates: " + (bridge.AS_ApplyUpdates("dspNomina", "delta", 0, out errores, ref owner) is DBNull ? "DBNull" : "?") + " ErrorCount " + errores);
        bridge.AS_Execute("dspNomina", "update t set c = 1", ref parametros, ref owner);
        Console.WriteLine("AS_Execute: hecho");
        Console.WriteLine("Generic: " + bridge.Generic(new object[] { "a", "b" }, out salida) + " " + Texto(salida));
        Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
        bridge.ActualizarSalidas("PRG01");
        Console.WriteLine("ActualizarSalidas: hecho");
        bridge.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "params", "A", args[2], out salida);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
        Console.WriteLine("GenerarRMT: " + bridge.GenerarRMT(new object[] { "r1", "r2", "r3" }));
        Console.WriteLine("EjecutarSQL: " + bridge.EjecutarSQL(new object[] { "select * from t where id = ?", 7 }, out salida, out error) + " " + Texto(salida));
        // After Dispose the tests expect further calls to fail with a COMException naming
        // ObjectDisposedException.
        bridge.Dispose();
    }
}
