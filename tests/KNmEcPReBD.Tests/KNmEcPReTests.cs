using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmEcPReBD.Tests
{
    // Drives KNmEcPRe as the COM client does, against the stand-in server opened in this process.
    // One class, so its tests run one at a time: ServerLine swaps the process's Console.Out.
    public class KNmEcPReTests : IDisposable
    {
        /// <summary>
        /// Kept for the life of the instance so that LoginThenLoseConnection can reopen the host at
        /// the address the client already uses.
        /// </summary>
        private readonly int port;
        private ServiceHost host;
        private readonly KNmEcPRe client = new KNmEcPRe();

        public KNmEcPReTests()
        {
            // Port 0 makes the system pick a free port; the listener only learns that number and
            // is stopped so that AppServer.Open can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppServer.Open(port);
        }

        public void Dispose()
        {
            client.Dispose();
            host.Abort();
        }

        // Under Mono, closing a channel that never carried a call hangs: each test makes one.
        private void Login()
        {
            client.Set_Appserver("localhost", port.ToString());
            // The code, data and error are not checked here; the tests about login check them.
            client.ProgramLogin(new object[] { "ana", "secreto" }, out object data, out string error);
        }

        // Logs in on a new channel, then closes the host and opens it again on the same port.
        private void LoginThenLoseConnection()
        {
            Login();
            // The session that held the login ends with the old host, and the new host gives each
            // session its own instance whose user starts null, so a call there needs a new login.
            host.Close();
            host = AppServer.AppServer.Open(port);
        }

        // What the server wrote while the call ran: the operation, the user and the arguments.
        private static string ServerLine(Action call)
        {
            TextWriter console = Console.Out;
            StringWriter line = new StringWriter();
            Console.SetOut(line);
            try { call(); } finally { Console.SetOut(console); }
            return line.ToString().Trim();
        }

        [Fact]
        public void SetAppserverConnectsAndProgramLoginReturnsCodeDataAndError()
        {
            client.Set_Appserver("localhost", port.ToString());
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out object data, out string error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLoginRefusedReturnsOneAndTheReason()
        {
            client.Set_Appserver("localhost", port.ToString());
            // An empty password fails the server's check, which answers 1 and gives its reason in
            // the error.
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out object data, out string error));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void MidasCallsForwardTheirArguments()
        {
            Login();
            object parameters = new object[] { 7 }, owner = "own", result = null;
            int errors = -1, recsOut = -1;
            // AS_ApplyUpdates prints its line but returns null, so ServerLine captures the line;
            // the client's result is expected as DBNull.Value, not null.
            Assert.Equal("AS_ApplyUpdates ana \"dsp\" \"delta\" 5 \"own\"",
                ServerLine(() => result = client.AS_ApplyUpdates("dsp", "delta", 5, out errors, ref owner)));
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errors);
            // The calls below return the server's line itself, so it is compared directly; Params
            // [7] is printed in brackets and RecsOut echoes Count, 10.
            Assert.Equal("AS_GetRecords ana \"dsp\" 10 2 \"SELECT 1\" [7] \"own\"",
                client.AS_GetRecords("dsp", 10, out recsOut, 2, "SELECT 1", ref parameters, ref owner));
            Assert.Equal(10, recsOut);
            Assert.Equal("AS_DataRequest ana \"dsp\" [1, \"x\"]", client.AS_DataRequest("dsp", new object[] { 1, "x" }));
            Assert.Equal("AS_GetProviderNames ana", client.AS_GetProviderNames());
            Assert.Equal("AS_GetParams ana \"dsp\" \"own\"", client.AS_GetParams("dsp", ref owner));
            Assert.Equal("AS_RowRequest ana \"dsp\" \"row\" 3 \"own\"", client.AS_RowRequest("dsp", "row", 3, ref owner));
            object single = 4;
            // AS_Execute passes Params as a plain object, so the single value 4 is printed without
            // brackets.
            Assert.Equal("AS_Execute ana \"dsp\" \"DELETE\" 4 \"own\"",
                ServerLine(() => client.AS_Execute("dsp", "DELETE", ref single, ref owner)));
        }

        [Fact]
        public void DBNullAndNullBecomeEmptyValuesAsTheServerReceivesThem()
        {
            Login();
            object parameters = DBNull.Value, owner = null;
            // A null CommandText arrives as an empty string and a DBNull Params as a one-item
            // array holding one, while a null OwnerData still prints null.
            Assert.Equal("AS_GetRecords ana \"dsp\" 1 0 \"\" [\"\"] null",
                client.AS_GetRecords("dsp", 1, out int recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal("AS_DataRequest ana \"dsp\" [\"\"]", client.AS_DataRequest("dsp", DBNull.Value));
            // Generic answers with the length of what it got, so 1 shows that DBNull became a
            // one-item array.
            Assert.Equal(1, client.Generic(DBNull.Value, out object data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void GenericForwardsItsData()
        {
            Login();
            Assert.Equal(2, client.Generic(new object[] { "a", 1 }, out object data));
            Assert.Equal(new object[] { "a", 1 }, data);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerDate()
        {
            Login();
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasForwardsTheProgram()
        {
            Login();
            Assert.Equal("ActualizarSalidas ana \"P01\"", ServerLine(() => client.ActualizarSalidas("P01")));
        }

        [Fact]
        public void BuscarPathProgramaArregloForwardsItsArguments()
        {
            Login();
            object data = null;
            Assert.Equal("BuscarPathProgramaArreglo ana [\"PRG\"] \"p\" \"T\" \"U\"",
                ServerLine(() => client.BuscarPathProgramaArreglo(new object[] { "PRG" }, "p", "T", "U", out data)));
            Assert.Equal(new object[] { "PRG" }, data);
        }

        [Fact]
        public void GenerarRMTForwardsItsData()
        {
            Login();
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaForwardsItsData()
        {
            Login();
            Assert.Equal("AsignaEmpresa ana [\"E01\"]", ServerLine(() => client.AsignaEmpresa(new object[] { "E01" })));
        }

        [Fact]
        public void EjecutarSQLForwardsItsData()
        {
            Login();
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out object data, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProcesarAndProgresoForwardTheirData()
        {
            Login();
            Assert.Equal(1, client.Procesar(new object[] { "P" }, out object data, out string error));
            Assert.Equal(new object[] { "P" }, data);
            Assert.Equal(2, client.Progreso(new object[] { "P", 5 }, out data, out error));
            Assert.Equal(new object[] { "P", 5 }, data);
        }

        [Fact]
        public void ServerFaultReachesTheClientAsCOMException()
        {
            client.Set_Appserver("localhost", port.ToString());
            // No login precedes the call, so the server faults, and the client is expected to
            // throw COMException carrying the fault's message.
            Assert.Equal("Login is needed before AS_GetProviderNames",
                Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);
        }

        // Under Mono a lost net.tcp connection surfaces as a TimeoutException on the next call.
        [Fact]
        public void LostConnectionRetryingCallLogsInAgainAndSucceeds()
        {
            LoginThenLoseConnection();
            // This passes only if the client logs in again on a new channel, since the reopened
            // host holds no logged-in session; 1 is the echoed item count.
            Assert.Equal(1, client.Progreso(new object[] { "P" }, out object data, out string error));
            Assert.Equal(new object[] { "P" }, data);
        }

        [Fact]
        public void LostConnectionOtherCallsAnswerAsTheirCodeSays()
        {
            LoginThenLoseConnection();
            // Each call below meets a freshly broken connection and is expected to answer in its
            // own way: an exception with this message ending, a plain COMException, a zero result
            // with an error text, or a login code of 0 that still carries an error.
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
            LoginThenLoseConnection();
            object parameters = null, owner = null;
            Assert.Throws<COMException>(() => client.AS_Execute("dsp", "DELETE", ref parameters, ref owner));
            LoginThenLoseConnection();
            Assert.Equal(0, client.Procesar(new object[] { "P" }, out object data, out string error));
            Assert.Equal(0, data);
            Assert.NotEmpty(error);
            LoginThenLoseConnection();
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
            Assert.NotEmpty(error);
            client.Dispose();
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            client.Dispose();
            // After Dispose the client is expected to report the closed channel as a COMException
            // naming ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
        }
    }
}
