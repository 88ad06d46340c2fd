using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBpAboExBD;
using KBpAboExWCF;
using Xunit;

// Each test drives KBpAboEx as the Delphi host does, against the stand-in server hosted here.
public class KBpAboExTests : IDisposable
{
    const string Service = "KBpAboExBD";
    /// <summary>
    /// Chosen once per test instance and reused by every restart, so the address given to
    /// Set_Appserver stays valid.
    /// </summary>
    readonly int port;
    readonly StringWriter calls = new StringWriter();
    /// <summary>
    /// Captured at construction, before Console.SetOut replaces it, so Dispose can restore it.
    /// </summary>
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// Not readonly because RestartHost replaces it.
    /// </summary>
    ServiceHost host;
    readonly KBpAboEx server = new KBpAboEx();
    /// <summary>
    /// Kept from the constructor's login so a test can check it; xUnit builds a new instance for
    /// every test, so each test has its own host and login.
    /// </summary>
    readonly int loginCode;
    readonly object loginData;
    readonly string loginError;

    public KBpAboExTests()
    {
        // Binding to port 0 makes the system pick a free port, which is read back and then
        // released for the service host to take.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Must come before the login below: RetryingCalls_ReconnectLogInAgainAndRetry counts this
        // first "ProgramLogin(ana)" line among its three.
        Console.SetOut(calls);
        host = KBpAboExService.Host(port, Service, "dmEmpleados", "dmNomina");
        server.Set_Appserver("localhost:" + port, Service);
        loginCode = server.ProgramLogin(new object[] { "ana" }, out loginData, out loginError);
    }

    public void Dispose()
    {
        server.Dispose();
        // Abort tears the host down without waiting, whatever state an earlier test left it in.
        host.Abort();
        Console.SetOut(console);
    }

    /// <summary>
    /// Closing the host ends the client's session, and the new host serves only dmEmpleados, so
    /// tests call that provider after a restart.
    /// </summary>
    void RestartHost()
    {
        host.Close();
        host = KBpAboExService.Host(port, Service, "dmEmpleados");
    }

    [Fact]
    public void ProgramLogin_ReturnsTheServiceCodeDataAndError()
    {
        Assert.Equal(0, loginCode);
        Assert.Equal(new object[] { "ana" }, loginData);
        Assert.Equal("", loginError);

        object data;
        string error;
        Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out data, out error));
        Assert.Equal("Usuario no informado", error);
    }

    [Fact]
    public void ReadCalls_ForwardTheProviderRequests()
    {
        int recsOut;
        object parameters = new object[] { "p1", "p2" }, owner = "own";
        Assert.Equal("dmNomina|5|0|select|[p1,p2]|own", server.AS_GetRecords("dmNomina", 5, out recsOut, 0, "select", ref parameters, ref owner));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
        Assert.Equal("dmNomina|own", server.AS_GetParams("dmNomina", ref owner));
        Assert.Equal("dmNomina|row|3|own", server.AS_RowRequest("dmNomina", "row", 3, ref owner));
        Assert.Equal("dmNomina|[a,b]", server.AS_DataRequest("dmNomina", new object[] { "a", "b" }));
        Assert.Equal("dmEmpleados,dmNomina", server.AS_GetProviderNames());
    }

    [Fact]
    public void ReadCalls_SendDBNullAndNullAsTheDelphiHostExpects()
    {
        int recsOut;
        object parameters = DBNull.Value, owner = "own";
        // The expected text shows DBNull.Value sent as a one-element array that prints as "[]",
        // since RecsOut, the array's length, is 1. A null CommandText prints as an empty field
        // between the bars.
        Assert.Equal("dmNomina|1|0||[]|own", server.AS_GetRecords("dmNomina", 1, out recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(1, recsOut);
        parameters = "single";
        // A single non-array value is sent wrapped as a one-element array, printed as "[single]".
        Assert.Equal("dmNomina|1|0|x|[single]|own", server.AS_GetRecords("dmNomina", 1, out recsOut, 0, "x", ref parameters, ref owner));
        Assert.Equal("dmNomina|[]", server.AS_DataRequest("dmNomina", DBNull.Value));
        object data;
        // Generic echoes its data, which shows the DBNull.Value was sent as { "" }.
        Assert.Equal(1, server.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "" }, data);
    }

    [Fact]
    public void WriteCalls_ReachTheService()
    {
        int errorCount;
        object owner = "own", parameters = "p";
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dmNomina", "delta", -1, out errorCount, ref owner));
        Assert.Equal(0, errorCount);
        server.AS_Execute("dmNomina", "update", ref parameters, ref owner);
        Assert.Contains("AS_Execute(dmNomina|update|p|own)", calls.ToString());
        // an update that timed out may have been applied: it is not sent again
        RestartHost();
        // With no retry, the lost session reaches the caller as a COMException whose message has
        // this text.
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => server.AS_ApplyUpdates("dmEmpleados", "delta", -1, out errorCount, ref owner)).Message);
    }

    [Fact]
    public void Generic_ReturnsTheServiceAnswer()
    {
        object data;
        Assert.Equal(2, server.Generic(new object[] { "a", "b" }, out data));
        Assert.Equal(new object[] { "a", "b" }, data);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServerClock()
    {
        Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_SendsTheProgramCode()
    {
        server.ActualizarSalidas("PRG01");
        // The method returns nothing, so only the logged line shows the call arrived.
        Assert.Contains("ActualizarSalidas(PRG01)", calls.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsTheServiceData()
    {
        object data;
        server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "prm", "A", "ana", out data);
        Assert.Equal(new object[] { "P1", "P2" }, data);
        Assert.Contains("BuscarPathProgramaArreglo([P1,P2]|prm|A|ana)", calls.ToString());
    }

    [Fact]
    public void GenerarRMT_ReturnsTheServiceCode()
    {
        Assert.Equal(3, server.GenerarRMT(new object[] { "x", "y", "z" }));
    }

    [Fact]
    public void AsignaEmpresa_SendsTheData()
    {
        server.AsignaEmpresa(new object[] { "EMP1" });
        Assert.Contains("AsignaEmpresa(EMP1)", calls.ToString());
    }

    [Fact]
    public void EjecutarSQL_ReturnsTheServiceCodeDataAndError()
    {
        object data;
        string error;
        Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out data, out error));
        Assert.Equal(new object[] { "select 1" }, data);
        Assert.Equal("", error);
        // a statement that timed out may have run: it is not run again
        RestartHost();
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out data, out error)).Message);
    }

    [Fact]
    public void Progreso_ReturnsTheServiceCodeDataAndError()
    {
        object data;
        string error;
        Assert.Equal(2, server.Progreso(new object[] { "job", "7" }, out data, out error));
        Assert.Equal(new object[] { "job", "7" }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void Procesar_ReturnsTheServiceCodeDataAndError()
    {
        object data;
        string error;
        Assert.Equal(1, server.Procesar(new object[] { "lote" }, out data, out error));
        Assert.Equal(new object[] { "lote" }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void RetryingCalls_ReconnectLogInAgainAndRetry()
    {
        RestartHost();
        object parameters = DBNull.Value, owner = "own";
        int recsOut;
        // After the restart this call still succeeds, because the client reconnects, logs in again
        // and repeats the call.
        Assert.Equal("dmEmpleados|1|0|x|[]|own", server.AS_GetRecords("dmEmpleados", 1, out recsOut, 0, "x", ref parameters, ref owner));
        RestartHost();
        object data;
        string error;
        Assert.Equal(1, server.Progreso(new object[] { "q" }, out data, out error));
        // Three logins: the constructor's, plus one for each of the two restarts. The occurrences
        // are counted as the number of split pieces minus one.
        Assert.Equal(3, calls.ToString().Split(new[] { "ProgramLogin(ana)" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void RetryingCalls_ThrowWhenTheLoginAgainIsRefusedOrItsConnectionIsLost()
    {
        object data;
        string error;
        // The refused login's data is what the client resends when it logs in again after the
        // restart.
        server.ProgramLogin(new object[] { "" }, out data, out error);
        RestartHost();
        // The error text of the refused second login becomes the exception message.
        Assert.Equal("Usuario no informado", Assert.Throws<COMException>(() => server.Progreso(new object[] { "q" }, out data, out error)).Message);
        // in the host's place a listener that drops each connection: the login again is lost
        host.Close();
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        // Only the first accepted connection is closed, which is the login attempt made by the
        // call below.
        listener.AcceptTcpClientAsync().ContinueWith(accepted => accepted.Result.Close());
        Assert.Throws<COMException>(() => server.Progreso(new object[] { "q" }, out data, out error));
        listener.Stop();
    }

    [Fact]
    public void ServiceFaults_BecomeCOMExceptionsWithTheirMessage()
    {
        int count;
        object owner = "own", parameters = "p";
        const string Message = "Provider dmOtro is not served";
        Assert.Equal(Message, Assert.Throws<COMException>(() => server.AS_ApplyUpdates("dmOtro", "d", -1, out count, ref owner)).Message);
        Assert.Equal(Message, Assert.Throws<COMException>(() => server.AS_GetRecords("dmOtro", 1, out count, 0, "x", ref parameters, ref owner)).Message);
        Assert.Equal(Message, Assert.Throws<COMException>(() => server.AS_DataRequest("dmOtro", new object[] { "a" })).Message);
        Assert.Equal(Message, Assert.Throws<COMException>(() => server.AS_GetParams("dmOtro", ref owner)).Message);
        Assert.Equal(Message, Assert.Throws<COMException>(() => server.AS_RowRequest("dmOtro", "row", 1, ref owner)).Message);
        Assert.Equal(Message, Assert.Throws<COMException>(() => server.AS_Execute("dmOtro", "x", ref parameters, ref owner)).Message);
    }

    [Fact]
    public void LostConnection_WithoutRetry_BecomesCOMExceptionOrLoginError()
    {
        host.Close();
        object data;
        string error;
        // Procesar reports the lost connection through its results, code 0, data 0 and a non-empty
        // error, where Generic below throws.
        Assert.Equal(0, server.Procesar(new object[] { "a" }, out data, out error));
        Assert.Equal(0, data);
        Assert.NotEmpty(error);
        RestartHost();
        // Points the client at the restarted host and logs in again, so that Generic's failure
        // comes from the second close.
        server.Set_Appserver("localhost:" + port, Service);
        server.ProgramLogin(new object[] { "ana" }, out data, out error);
        host.Close();
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out data)).Message);
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        server.Dispose();
        object data;
        // The fixture's Dispose then disposes the same server a second time.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out data)).Message);
    }
}
