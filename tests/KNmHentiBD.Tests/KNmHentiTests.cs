using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using KNmHentiBD;
using Xunit;

public class KNmHentiTests : IClassFixture<AppServerProcess>
{
    private readonly AppServerProcess server;

    public KNmHentiTests(AppServerProcess server)
    {
        this.server = server;
    }

    /// <summary>
    /// Hands back the client even when login fails, so a test can assert on code, data and error
    /// and still dispose it.
    /// </summary>
    private static KNmHenti Connect(int port, string user, out int code, out object data, out string error)
    {
        KNmHenti client = new KNmHenti();
        client.Set_Appserver("localhost", port.ToString());
        code = client.ProgramLogin(new object[] { user, "clave" }, out data, out error);
        return client;
    }

    private KNmHenti LoggedIn()
    {
        return Connect(server.Port, "usuario", out _, out _, out _);
    }

    // Logs in on a stand-in of its own, stops it, starts it again on the same port and makes the call.
    private static void AfterARestart(string user, Action<KNmHenti> call)
    {
        AppServerProcess own = new AppServerProcess();
        KNmHenti client = Connect(own.Port, user, out _, out _, out _);
        // The client keeps its session to the killed process, so its next call finds the
        // connection dead.
        own.Dispose();
        // The new process on the same port has no session for this client, so a call passes the
        // login check only if KNmHenti logs in again with the user given to Connect.
        using (new AppServerProcess(own.Port))
        using (client)
        {
            call(client);
        }
    }

    [Fact]
    public void ProgramLoginReturnsTheServersCodeDataAndError()
    {
        int code;
        object data;
        string error;
        using (Connect(server.Port, "usuario", out code, out data, out error))
        {
            Assert.Equal(0, code);
            Assert.Equal(new object[] { "usuario", "clave" }, (object[])data);
        }
        using (Connect(server.Port, "", out code, out data, out error))
        {
            Assert.Equal(1, code);
            Assert.Equal("Usuario no informado", error);
        }
        // FreePort releases its port at once, so nothing listens there; the failed connect must
        // come back as code 1 and an error text, not an exception.
        using (Connect(AppServerProcess.FreePort(), "usuario", out code, out data, out error))
        {
            Assert.Equal(1, code);
            Assert.NotEmpty(error);
        }
    }

    [Fact]
    public void BuscarFechaServidorIsNow()
    {
        using KNmHenti client = LoggedIn();
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void GenericSendsTheDataAndDBNullAsAnEmptyString()
    {
        using KNmHenti client = LoggedIn();
        object data;
        Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out data));
        Assert.Equal(new object[] { "a", 7 }, (object[])data);
        // DBNull.Value as the whole argument must reach the server as { "" }, hence count 1.
        Assert.Equal(1, client.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "" }, (object[])data);
    }

    [Fact]
    public void ActualizarSalidasAndAsignaEmpresaAreAccepted()
    {
        using KNmHenti client = LoggedIn();
        client.ActualizarSalidas("PROG01");
        client.AsignaEmpresa(new object[] { "EMP01", "usuario" });
    }

    [Fact]
    public void GenerarRMTReturnsTheServersCount()
    {
        using KNmHenti client = LoggedIn();
        Assert.Equal(3, client.GenerarRMT(new object[] { "2026", "12", "EMP01" }));
    }

    [Fact]
    public void BuscarPathProgramaArregloReturnsThePaths()
    {
        using KNmHenti client = LoggedIn();
        object paths;
        client.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "param", "A", "usuario", out paths);
        object[] answer = (object[])paths;
        Assert.Equal(new object[] { "P1", "P2" }, (object[])answer[0]);
        Assert.Equal(new object[] { "param", "A", "usuario" }, answer[1..]);
    }

    [Fact]
    public void EjecutarSQLReturnsTheResultOrTheError()
    {
        using KNmHenti client = LoggedIn();
        object result;
        string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out result, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])result);
        Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out result, out error));
        Assert.Equal("Sentencia SQL vacia", error);
    }

    [Fact]
    public void ProviderReadsReachTheServer()
    {
        using KNmHenti client = LoggedIn();
        int recsOut;
        object parameters = DBNull.Value;
        object owner = "dueno";
        object[] records = (object[])client.AS_GetRecords("clientes", 5, out recsOut, 0, null, ref parameters, ref owner);
        Assert.Equal(new object[] { "clientes", "" }, records[..2]);
        Assert.Equal(new object[] { "" }, (object[])records[2]);
        Assert.Equal(5, recsOut);
        Assert.Equal("", parameters);

        parameters = new object[] { "x", 7 };
        records = (object[])client.AS_GetRecords("clientes", 1, out recsOut, 0, "select", ref parameters, ref owner);
        Assert.Equal(new object[] { "x", 7 }, (object[])records[2]);

        Assert.Equal(new object[] { "pedidos", "dueno" }, (object[])client.AS_GetParams("pedidos", ref owner));
        Assert.Equal(new object[] { "pedidos", 3, 1 }, (object[])client.AS_RowRequest("pedidos", 3, 1, ref owner));
        Assert.Equal(new object[] { "" }, (object[])client.AS_DataRequest("pedidos", DBNull.Value));
        Assert.Equal("clientes,pedidos", client.AS_GetProviderNames());
    }

    [Fact]
    public void ProviderWritesReachTheServer()
    {
        using KNmHenti client = LoggedIn();
        int errorCount;
        object owner = "dueno";
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("clientes", new object[] { "delta" }, 0, out errorCount, ref owner));
        Assert.Equal(0, errorCount);

        object parameters = new object[] { "p" };
        client.AS_Execute("clientes", "borrar", ref parameters, ref owner);
        object[] answer = (object[])parameters;
        Assert.Equal(new object[] { "clientes", "borrar" }, answer[..2]);
        Assert.Equal(new object[] { "p" }, (object[])answer[2]);
    }

    [Fact]
    public void ServerFaultsBecomeCOMExceptions()
    {
        using (KNmHenti client = LoggedIn())
        {
            // The text of the server's fault must become the COMException message.
            Assert.Equal("Codigo de programa no informado", Assert.Throws<COMException>(() => client.ActualizarSalidas("")).Message);
        }
        using (KNmHenti client = new KNmHenti())
        {
            client.Set_Appserver("localhost", server.Port.ToString());
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
        }
    }

    [Fact]
    public void ABadArgumentBecomesACOMExceptionNamingTheCastError()
    {
        using KNmHenti client = LoggedIn();
        // A string where an object array belongs must fail with the .NET exception type name
        // inside the COMException message.
        Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => client.GenerarRMT("texto")).Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        KNmHenti client = LoggedIn();
        client.Dispose();
        Assert.Contains("System.ObjectDisposedException", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void ALostConnectionOnACallThatDoesNotRetryIsReported()
    {
        AppServerProcess own = new AppServerProcess();
        KNmHenti client = Connect(own.Port, "usuario", out _, out object data, out _);
        // The server is gone for good; Generic must report the inactivity-timeout text instead of
        // connecting again.
        own.Dispose();
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out data)).Message);
    }

    [Fact]
    public void ARetryingCallLogsInAgainAfterARestart()
    {
        AfterARestart("usuario", client => Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out _, out _)));
    }

    [Fact]
    public void ARefusedLoginAgainBecomesACOMException()
    {
        // With an empty user the repeated login is refused, and its error text must surface as the
        // COMException message.
        AfterARestart("", client => Assert.Equal("Usuario no informado", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "select 1" }, out _, out _)).Message));

        AppServerProcess own = new AppServerProcess();
        KNmHenti unreachable = Connect(own.Port, "usuario", out _, out _, out _);
        own.Dispose();
        Assert.Throws<COMException>(() => unreachable.EjecutarSQL(new object[] { "select 1" }, out _, out _));
    }

    // The server may have applied a write whose answer timed out, so the write is reported, not sent again.
    [Fact]
    public void AWriteThatTimesOutIsNotSentAgain()
    {
        using AppServerProcess own = new AppServerProcess();
        KNmHenti updates = Connect(own.Port, "usuario", out _, out _, out _);
        KNmHenti sql = Connect(own.Port, "usuario", out _, out _, out _);
        // SIGSTOP keeps both connections open, so each call waits for an answer until it times
        // out.
        own.Pause();
        object owner = "dueno";
        // AS_ApplyUpdates runs on a separate task and client so that both calls wait through the
        // same pause.
        Task<COMException> applied = Task.Run(() => Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("clientes", new object[] { "delta" }, 0, out _, ref owner)));
        // EjecutarSQL, which retries after a restart, is expected to report this timeout too.
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "update" }, out _, out _)).Message);
        Assert.Contains("El tiempo de inactividad ha sido superado", applied.Result.Message);
    }
}
