/*
 * Runs KNmPlabo against the stub KactusAppServer, hosted in the same process on a free loopback
 * port, and checks that each call reaches the server and that its results, ref and out values and
 * faults come back as expected. xUnit builds a new instance for each test, so every test gets its
 * own host and its own KNmPlabo, and Dispose closes both. Most tests log in first, because the
 * stub faults every call but ProgramLogin until a non-empty user has logged in on that session.
 * RestartServer replaces the host on the same address, which drops the open session.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPlaboBD;
using Xunit;

namespace KNmPlaboBD.Tests
{
    public class KNmPlaboTests : IDisposable
    {
        private readonly string address;
        private ServiceHost host;
        private readonly KNmPlabo server = new KNmPlabo();

        public KNmPlaboTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped at once so the
            // host can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KactusAppServer.Open(address, "KNmPlaboWCF");
            server.Set_Appserver(address, "KNmPlaboWCF");
        }

        /// <summary>
        /// xUnit calls this after every test. In DisposeClosesTheChannel the KNmPlabo has already
        /// been disposed, so this second Dispose must not throw.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            host.Close();
        }

        private void LogIn(string user)
        {
            object dataOut;
            string error;
            // The result is ignored. The stub marks the session logged in only for a non-empty
            // user, so LogIn("") leaves it logged out.
            server.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
        }

        private void RestartServer()
        {
            // Closing the host loses the session together with the stub's per-session login flag
            // and provider list.
            host.Close();
            host = KactusAppServer.Open(address, "KNmPlaboWCF");
        }

        [Fact]
        public void ProgramLoginAnswersZeroForAUserAndOneWithTheErrorForAnEmptyUser()
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "admin", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "admin", "clave" }, dataOut);
            // An empty user makes the stub return 1 and set the error text.
            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", error);
        }

        [Fact]
        public void GetRecordsSendsParamsAsAnArrayAndClearsThem()
        {
            LogIn("admin");
            // The stub answers { ProviderName, Count, Options, CommandText, Params } and sets
            // RecsOut to Params.Length. The expected values therefore require a null CommandText
            // to arrive as "" and DBNull Params as { "" }, giving RecsOut 1, with parameters
            // reading "" afterwards.
            object parameters = DBNull.Value, ownerData = "owner";
            int recsOut;
            var records = (object[])server.AS_GetRecords("dspEmpleados", 5, out recsOut, 1, null, ref parameters, ref ownerData);
            Assert.Equal(new object[] { "dspEmpleados", 5, 1, "", new object[] { "" } }, records);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            parameters = "valor";
            records = (object[])server.AS_GetRecords("dspEmpleados", 5, out recsOut, 1, "select", ref parameters, ref ownerData);
            Assert.Equal(new object[] { "valor" }, records[4]);
            // A nested array is expected to arrive whole. RecsOut counts only its two top-level
            // elements.
            parameters = new object[] { new object[] { "codigo", 7 }, "b" };
            records = (object[])server.AS_GetRecords("dspEmpleados", 5, out recsOut, 1, "select", ref parameters, ref ownerData);
            Assert.Equal(new object[] { new object[] { "codigo", 7 }, "b" }, records[4]);
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void ApplyUpdatesHandsANullResultBackAsDBNull()
        {
            LogIn("admin");
            object ownerData = "owner";
            int errorCount;
            // The stub returns null here.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspEmpleados", new object[] { "delta" }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void ProviderCallsReachTheServerAndBringTheirAnswersBack()
        {
            LogIn("admin");
            object ownerData = "owner";
            Assert.Equal(new object[] { "dspA", "owner" }, server.AS_GetParams("dspA", ref ownerData));
            Assert.Equal(new object[] { "dspB", new object[] { "fila" }, 2, "owner" }, server.AS_RowRequest("dspB", new object[] { "fila" }, 2, ref ownerData));
            Assert.Equal(new object[] { "dspA", new object[] { "" } }, server.AS_DataRequest("dspA", DBNull.Value));
            Assert.Equal(new object[] { "dspA", new object[] { 1, 2 } }, server.AS_DataRequest("dspA", new object[] { 1, 2 }));
            // Within one session the stub records each provider name once, in first-use order:
            // dspA from AS_GetParams, then dspB from AS_RowRequest.
            Assert.Equal("dspA,dspB", server.AS_GetProviderNames());
            object parameters = new object[] { "p" };
            server.AS_Execute("dspA", "update", ref parameters, ref ownerData);
            // The stub sets Params to { CommandText, old Params } and OwnerData to { ProviderName,
            // old OwnerData }.
            Assert.Equal(new object[] { "update", new object[] { "p" } }, parameters);
            Assert.Equal(new object[] { "dspA", "owner" }, ownerData);
        }

        [Fact]
        public void KactusCallsReachTheServerAndBringTheirAnswersBack()
        {
            LogIn("admin");
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, dataOut);
            // The stub's Generic returns the element count. A DBNull argument is expected to
            // arrive as the one-element array { "" }, giving 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(2, server.Generic(new object[] { "a", 3 }, out dataOut));
            Assert.Equal(new object[] { "a", 3 }, dataOut);
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.BuscarPathProgramaArreglo(new object[] { "NMPLABO" }, "params", "A", "admin", out dataOut);
            Assert.Equal(new object[] { new object[] { "NMPLABO" }, "params", "A", "admin" }, dataOut);
            Assert.Equal(2, server.GenerarRMT(new object[] { "2026", "12" }));
            // These two calls return nothing, so the test captures the line the in-process stub
            // writes to the console. AsignaEmpresa passes its object[] as the params array itself,
            // which prints "[01]" rather than "[[01]]". The finally block restores the console
            // even if a call throws.
            var output = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                server.ActualizarSalidas("NMPLABO");
                server.AsignaEmpresa(new object[] { "01" });
            }
            finally
            {
                Console.SetOut(output);
            }
            Assert.Contains("ActualizarSalidas [NMPLABO]", printed.ToString());
            Assert.Contains("AsignaEmpresa [01]", printed.ToString());
        }

        [Fact]
        public void ALostSessionIsOpenedAgainWithTheKeptLogin()
        {
            LogIn("admin");
            RestartServer();
            object parameters = "valor", ownerData = "owner";
            int recsOut;
            // This call is expected to succeed on the new session, so the login kept from before
            // must be replayed there.
            var records = (object[])server.AS_GetRecords("dspEmpleados", 5, out recsOut, 0, "select", ref parameters, ref ownerData);
            Assert.Equal("dspEmpleados", records[0]);
            LogIn("");
            RestartServer();
            // The kept login now has an empty user, so the replay is expected to fail with the
            // stub's login error as the message.
            var ex = Assert.Throws<COMException>(() => server.AS_GetRecords("dspEmpleados", 5, out recsOut, 0, "select", ref parameters, ref ownerData));
            Assert.Equal("Usuario no valido", ex.Message);
            RestartServer();
            object dataOut;
            // After a further restart, the expected message contains this text instead.
            ex = Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void ServerFaultsReachTheCallerAsCOMExceptions()
        {
            // No login has happened yet, so the stub's fault reason is expected to come back as
            // the COMException message.
            var ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Equal("La sesion no ha iniciado: ingrese nuevamente", ex.Message);
            LogIn("admin");
            object parameters = "valor", ownerData = "owner";
            int recsOut;
            ex = Assert.Throws<COMException>(() => server.AS_GetRecords("", 5, out recsOut, 0, "select", ref parameters, ref ownerData));
            Assert.Equal("AS_GetRecords: falta ProviderName", ex.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            LogIn("admin");
            server.Dispose();
            var ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            // After Dispose, the message is expected to begin with
            // "System.ObjectDisposedException".
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, ex.Message);
        }
    }
}
