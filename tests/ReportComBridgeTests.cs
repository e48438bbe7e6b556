using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using ReportBridge;
using ReportService;
using Xunit;

// The stand-in service prints to the console, which the tests read, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ReportComBridgeTests : IDisposable
{
    /// <summary>
    /// Shared by all instances; Interlocked.Increment gives the first test 18701, the next 18702,
    /// and so on, so no two tests in a run open the same port.
    /// </summary>
    private static int ultimoPuerto = 18700;
    private readonly int puerto = Interlocked.Increment(ref ultimoPuerto);
    private readonly StringWriter consola = new StringWriter();
    private readonly ReportComBridge bridge = new ReportComBridge();
    private ServiceHost host;
    private object salida, owner = "o";
    private string error;
    private int cuenta;

    public ReportComBridgeTests()
    {
        // Console.SetOut is process-wide and the service runs in this process, so its lines land
        // in this writer too. It must happen before the host opens so that no line is lost.
        Console.SetOut(consola);
        host = ServicioReportes.Abrir(puerto);
        bridge.Set_Appserver("localhost", puerto.ToString());
    }

    public void Dispose()
    {
        // Demora is static; without this reset, the tests that run later would each wait 1000 ms
        // per call.
        ServicioReportes.Demora = 0;
        host.Close();
    }

    /// <summary>
    /// Returns the service's code: 0 when accepted, 1 for an empty name.
    /// </summary>
    private int Login(string usuario)
    {
        return bridge.ProgramLogin(new object[] { usuario }, out salida, out error);
    }

    /// <summary>Makes the service answer after the bridge's channel has given up waiting.</summary>
    private void Demorar()
    {
        // Reads the bridge's private field "com" by reflection, so renaming that field or changing
        // its type breaks this helper. The 300 ms timeout is shorter than the 1000 ms delay, and
        // the service prints its line before sleeping. The call therefore reaches the service but
        // its answer comes too late.
        IContextChannel canal = (IContextChannel)typeof(ReportComBridge).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bridge);
        canal.OperationTimeout = TimeSpan.FromMilliseconds(300);
        ServicioReportes.Demora = 1000;
    }

    private void Reiniciar()
    {
        // ServicioReportes is PerSession, so the new host keeps no user or company, and the
        // bridge's old channel points at a closed connection.
        host.Close();
        host = ServicioReportes.Abrir(puerto);
    }

    private object GetRecords(string commandText, object parametros)
    {
        // parametros is a copy, so the caller's value is never changed by ref; cuenta receives
        // RecsOut.
        return bridge.AS_GetRecords("prov", 10, out cuenta, 0, commandText, ref parametros, ref owner);
    }

    [Fact]
    public void ProgramLogin_ConectaEIngresa()
    {
        Assert.Equal(0, Login("ana"));
        Assert.Equal(new object[] { "ana" }, salida);
        Assert.Equal("", error);
    }

    [Fact]
    public void ProgramLogin_UsuarioVacioRechazado()
    {
        Assert.Equal(1, Login(""));
        Assert.Equal("Usuario vacío: ingreso rechazado", error);
    }

    [Fact]
    public void Lectura_PorProveedor()
    {
        Login("ana");
        Assert.Equal("[ana/] AS_GetProviderNames()", bridge.AS_GetProviderNames());
        Assert.Equal("[ana/] AS_GetParams(prov, o)", bridge.AS_GetParams("prov", ref owner));
        // The service sets RecsOut to the length of Params, so {1, 2} gives 2.
        Assert.Equal("[ana/] AS_GetRecords(prov, 10, 0, sql, {1, 2}, o)", GetRecords("sql", new object[] { 1, 2 }));
        Assert.Equal(2, cuenta);
        Assert.Equal("[ana/] AS_RowRequest(prov, fila, 3, o)", bridge.AS_RowRequest("prov", "fila", 3, ref owner));
        Assert.Equal("[ana/] AS_DataRequest(prov, {d})", bridge.AS_DataRequest("prov", new object[] { "d" }));
    }

    [Fact]
    public void Escritura_PorProveedor()
    {
        Login("ana");
        int errores;
        // The service returns null, and the test expects the bridge to turn it into DBNull.Value.
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("prov", "delta", 5, out errores, ref owner));
        Assert.Equal(0, errores);
        object parametros = "p";
        bridge.AS_Execute("prov", "update", ref parametros, ref owner);
        Assert.Contains("[ana/] AS_ApplyUpdates(prov, delta, 5, o)", consola.ToString());
        Assert.Contains("[ana/] AS_Execute(prov, update, p, o)", consola.ToString());
        Demorar();
        Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("prov", "otro", 5, out errores, ref owner));
        // Exactly one echoed line means the write that timed out was sent once and was not
        // repeated.
        Assert.Single(Regex.Matches(consola.ToString(), "AS_ApplyUpdates\\(prov, otro"));
    }

    [Fact]
    public void Generic_DevuelveLoEnviado()
    {
        Login("ana");
        Assert.Equal(2, bridge.Generic(new object[] { "a", "b" }, out salida));
        // The service appends its own line to the array it received, giving the two inputs plus
        // the echo.
        Assert.Equal(new object[] { "a", "b", "[ana/] Generic({a, b})" }, salida);
    }

    [Fact]
    public void BuscarFechaServidor_DevuelveLaFecha()
    {
        Login("ana");
        Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_LlegaAlServicio()
    {
        Login("ana");
        bridge.ActualizarSalidas("PRG");
        Assert.Contains("[ana/] ActualizarSalidas(PRG)", consola.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_DevuelveRespuesta()
    {
        Login("ana");
        bridge.BuscarPathProgramaArreglo(new object[] { "PRG" }, "par", "A", "ana", out salida);
        Assert.Equal(new object[] { "[ana/] BuscarPathProgramaArreglo({PRG}, par, A, ana)" }, salida);
    }

    [Fact]
    public void GenerarRMT_CuentaLoEnviado()
    {
        Login("ana");
        Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void AsignaEmpresa_SeVeEnLasRespuestas()
    {
        Login("ana");
        bridge.AsignaEmpresa(new object[] { "EMP" });
        // Before AsignaEmpresa the company prints as empty, because the null field concatenates as
        // "".
        Assert.Equal("[ana/EMP] AS_GetProviderNames()", bridge.AS_GetProviderNames());
    }

    [Fact]
    public void EjecutarSQL_DevuelveRespuesta()
    {
        Login("ana");
        Assert.Equal(2, bridge.EjecutarSQL(new object[] { "select ?", 7 }, out salida, out error));
        Assert.Equal(new object[] { "[ana/] EjecutarSQL({select ?, 7})" }, salida);
        Assert.Equal("", error);
        Demorar();
        Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "insert ?", 8 }, out salida, out error));
        Assert.Single(Regex.Matches(consola.ToString(), "EjecutarSQL\\(\\{insert"));
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        Login("ana");
        bridge.Dispose();
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => bridge.AS_GetProviderNames()).Message);
    }

    [Fact]
    public void AS_GetRecords_FormaLosArgumentos()
    {
        Login("ana");
        object parametros = DBNull.Value;
        // The test expects a null command text to arrive as empty text, DBNull parameters to
        // arrive as an empty array, and parametros to come back as "".
        Assert.Equal("[ana/] AS_GetRecords(prov, 10, 0, , {}, o)", bridge.AS_GetRecords("prov", 10, out cuenta, 0, null, ref parametros, ref owner));
        Assert.Equal(1, cuenta);
        Assert.Equal("", parametros);
        // A single non-array value is expected to arrive wrapped as a one-element array.
        Assert.Equal("[ana/] AS_GetRecords(prov, 10, 0, sql, {5}, o)", GetRecords("sql", 5));
    }

    [Fact]
    public void ArgumentosQueNoSonArreglo()
    {
        Login("ana");
        Assert.Equal("[ana/] AS_DataRequest(prov, {})", bridge.AS_DataRequest("prov", DBNull.Value));
        Assert.Equal(1, bridge.Generic(DBNull.Value, out salida));
        // A non-array other than DBNull is expected to throw InvalidCastException directly for
        // AS_DataRequest and Generic, but wrapped in a COMException for EjecutarSQL.
        Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("prov", "x"));
        Assert.Throws<InvalidCastException>(() => bridge.Generic("x", out salida));
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => bridge.EjecutarSQL("x", out salida, out error)).Message);
    }

    [Fact]
    public void FallaDelServicio_LlegaComoCOMException()
    {
        // Without a login the service throws a FaultException, and the test expects its message
        // unchanged in the COMException.
        Assert.Equal("La sesión no ha iniciado sesión con ProgramLogin", Assert.Throws<COMException>(() => bridge.AS_GetProviderNames()).Message);
    }

    [Fact]
    public void TrasReinicio_ReconectanYRepitenElIngreso()
    {
        Login("ana");
        bridge.AsignaEmpresa(new object[] { "EMP" });
        Reiniciar();
        // A read after the restart succeeds as "ana" but without the company, so the reconnection
        // repeats the login but not AsignaEmpresa.
        Assert.Equal("[ana/] AS_GetRecords(prov, 10, 0, sql, {1}, o)", GetRecords("sql", 1));
        // Mono reports the dropped connection as a timeout, so a write is not sent again, but
        // the channel is rebuilt for the next call.
        Reiniciar();
        int errores;
        // The first write after a restart is expected to fail, and the same write repeated is
        // expected to succeed on the rebuilt channel.
        Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("prov", "delta", 0, out errores, ref owner));
        Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("prov", "delta", 0, out errores, ref owner));
        Reiniciar();
        Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
        Assert.Equal(1, bridge.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
        Assert.Equal(new object[] { "[ana/] EjecutarSQL({select 1})" }, salida);
    }

    [Fact]
    public void TrasReinicio_GenericYProgramLoginNoReconectan()
    {
        Login("ana");
        Reiniciar();
        // Generic does not reconnect; it fails with the inactivity message, and Set_Appserver is
        // needed before logging in again.
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out salida)).Message);
        bridge.Set_Appserver("localhost", puerto.ToString());
        Login("ana");
        Reiniciar();
        // A login after a restart is expected to return 0, yet with 0 as its output instead of an
        // array and with a non-empty error.
        Assert.Equal(0, Login("ana"));
        Assert.Equal(0, salida);
        Assert.NotEqual("", error);
    }

    [Fact]
    public void TrasReinicio_IngresoRechazadoLanzaCOMException()
    {
        // The rejected empty login is repeated when the bridge reconnects, so the read fails with
        // the service's rejection message.
        Login("");
        Reiniciar();
        Assert.Equal("Usuario vacío: ingreso rechazado", Assert.Throws<COMException>(() => GetRecords("sql", 1)).Message);
    }
}
