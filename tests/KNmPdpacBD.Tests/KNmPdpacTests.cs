/*
 * Integration tests that drive KNmPdpac against the stub server process started by
 * ServidorKactusFixture, with one server shared by every test in the class. Each test connects
 * with Conectar and usually logs in through Ingresar, then checks the replies the stub computes:
 * stored rows, echoed arrays, and server faults that reach the client as COMException carrying the
 * fault text. The stub keeps its tables in static fields for the life of its process, so each test
 * writes to its own provider name and row counts don't mix.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmPdpacBD.Tests
{
    public class KNmPdpacTests : IClassFixture<ServidorKactusFixture>
    {
        readonly ServidorKactusFixture servidor;
        /// <summary>
        /// Passed by ref to every MIDAS call. xUnit builds a new instance of the class for each
        /// test, so this starts as null in each one.
        /// </summary>
        object ownerData = null;

        public KNmPdpacTests(ServidorKactusFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Sets only the address, and the service name must match the path under which the stub
        /// registers its endpoint. No login is made, so server calls that validate the session
        /// fail.
        /// </summary>
        KNmPdpac Conectar()
        {
            KNmPdpac kactus = new KNmPdpac();
            kactus.Set_Appserver("localhost:" + servidor.Puerto, "KNmPdpacWCF");
            return kactus;
        }

        /// <summary>
        /// Logs in with fixed non-empty credentials, which the stub accepts. If login fails, the
        /// assertion stops the test here.
        /// </summary>
        KNmPdpac Ingresar()
        {
            KNmPdpac kactus = Conectar();
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin", "clave" }, out datos, out error));
            return kactus;
        }

        /// <summary>
        /// A Count of -1 returns every stored row, and a non-negative Count keeps at most that
        /// many. The cast expects the rows to come back as an object[].
        /// </summary>
        object[] Registros(KNmPdpac kactus, string proveedor, int cantidad, out int registros)
        {
            object parametros = DBNull.Value;
            return (object[])kactus.AS_GetRecords(proveedor, cantidad, out registros, 0, null, ref parametros, ref ownerData);
        }

        void Agregar(KNmPdpac kactus, string proveedor, object[] filas)
        {
            int errores;
            // The stub returns null here, and the assertion expects the client to hand that back
            // as DBNull.Value.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates(proveedor, filas, 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioOError()
        {
            using (KNmPdpac kactus = Conectar())
            {
                object datos;
                string error;
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin", "clave" }, out datos, out error));
                Assert.Equal("admin", ((object[])datos)[0]);
                // An empty password makes the stub return 1 with its own message and no data.
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "admin", "" }, out datos, out error));
                Assert.Equal("Usuario o clave vacíos", error);
            }
        }

        [Fact]
        public void ApplyUpdatesYGetRecords_GuardanYDevuelvenFilas()
        {
            using (KNmPdpac kactus = Ingresar())
            {
                Agregar(kactus, "REGISTROS", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } });
                int registros;
                object[] filas = Registros(kactus, "REGISTROS", -1, out registros);
                Assert.Equal(2, registros);
                // Rows come back in insertion order, so index 1 is the second row added.
                Assert.Equal(new object[] { 2, "Luis" }, filas[1]);
                // A Count of 1 trims the two stored rows to one, and RecsOut reports the trimmed
                // length.
                Assert.Single(Registros(kactus, "REGISTROS", 1, out registros));
                Assert.Equal(1, registros);
            }
        }

        [Fact]
        public void LlamadasMidas_LleganAlProveedor()
        {
            using (KNmPdpac kactus = Ingresar())
            {
                Agregar(kactus, "MIDAS", new object[] { new object[] { 7, "Eva" } });
                Assert.Contains("MIDAS", ((string)kactus.AS_GetProviderNames()).Split(','));
                object parametros = new object[] { "codigo", 7 };
                // AS_Execute makes the stub store Params for this provider, and AS_GetParams
                // returns them, so the pair round-trips.
                kactus.AS_Execute("MIDAS", "UPDATE", ref parametros, ref ownerData);
                Assert.Equal(new object[] { "codigo", 7 }, kactus.AS_GetParams("MIDAS", ref ownerData));
                // AS_RowRequest returns the first row whose first column equals the key, here 7.
                Assert.Equal(new object[] { 7, "Eva" }, kactus.AS_RowRequest("MIDAS", 7, 0, ref ownerData));
                Assert.Equal(new object[] { "a", 1 }, kactus.AS_DataRequest("MIDAS", new object[] { "a", 1 }));
                // The stub echoes Data unchanged, so this expects DBNull.Value to reach it as a
                // one-element array holding an empty string.
                Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("MIDAS", DBNull.Value));
            }
        }

        [Fact]
        public void Generic_DevuelveLosDatosYSuLongitud()
        {
            using (KNmPdpac kactus = Ingresar())
            {
                object datos;
                Assert.Equal(2, kactus.Generic(new object[] { "x", 5 }, out datos));
                Assert.Equal(new object[] { "x", 5 }, datos);
                // The stub returns the length of what it received. A result of 1 together with the
                // {""} output shows DBNull.Value arriving as a one-element array.
                Assert.Equal(1, kactus.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, datos);
            }
        }

        [Fact]
        public void LlamadasKactus_RespondenYRechazanVacios()
        {
            using (KNmPdpac kactus = Ingresar())
            {
                // The server and the test run on the same machine, so a one-minute window either
                // way absorbs call latency.
                Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                object rutas;
                kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-p", "A", "admin", out rutas);
                // The stub builds each path from the program name, then .exe, a space and the
                // parameter string.
                Assert.Equal(new object[] { "NM001.exe -p", "NM002.exe -p" }, rutas);
                Assert.Equal(3, kactus.GenerarRMT(new object[] { 1, 2, 3 }));
                kactus.AsignaEmpresa(new object[] { "420" });
                kactus.ActualizarSalidas("NM001");
                // An empty company code makes the stub throw a FaultException, which the test
                // expects to see on the client as a COMException with the same text.
                Assert.Equal("Empresa vacía", Assert.Throws<COMException>(() => kactus.AsignaEmpresa(new object[] { "" })).Message);
                Assert.Equal("Código de programa vacío", Assert.Throws<COMException>(() => kactus.ActualizarSalidas("")).Message);
            }
        }

        [Fact]
        public void EjecutarSQL_SelectDevuelveFilasYOtraSentenciaError()
        {
            using (KNmPdpac kactus = Ingresar())
            {
                Agregar(kactus, "SQL", new object[] { new object[] { 1, "Ana" } });
                object datos;
                string error;
                // The stub strips the SELECT * FROM prefix, matching it case-insensitively, and
                // reads the rest as a provider name, so this returns the rows of SQL.
                Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT * FROM SQL" }, out datos, out error));
                Assert.Equal(new object[] { new object[] { 1, "Ana" } }, datos);
                // Any statement without that prefix gives return code 1, with the statement echoed
                // in the error.
                Assert.Equal(1, kactus.EjecutarSQL(new object[] { "DELETE FROM SQL" }, out datos, out error));
                Assert.Equal("Sentencia no soportada: DELETE FROM SQL", error);
            }
        }

        [Fact]
        public void LlamadaSinIngreso_LanzaCOMException()
        {
            using (KNmPdpac kactus = Conectar())
            {
                // Without ProgramLogin the stub session has no user, so every call that validates
                // the session faults.
                Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
            }
        }

        [Fact]
        public void SesionPerdida_ReconectaIngresaYRepite()
        {
            using (KNmPdpac kactus = Ingresar())
            {
                // Killing the server process drops both the session and the stub's static tables,
                // so the next call fails.
                servidor.Detener();
                // Record.Exception captures the failure instead of throwing it. Iniciar therefore
                // runs before any assertion, and the shared server is back for later tests even if
                // this test fails.
                Exception sinServidor = Record.Exception(() => Agregar(kactus, "RECONEXION", new object[0]));
                servidor.Iniciar();
                Assert.IsType<COMException>(sinServidor);
                // The new process knows no session, so this call can succeed only if the client
                // reconnects and logs in again on its own. The read then returns only the row
                // written after the restart.
                Agregar(kactus, "RECONEXION", new object[] { new object[] { 9, "Sol" } });
                int registros;
                Assert.Equal(new object[] { new object[] { 9, "Sol" } }, Registros(kactus, "RECONEXION", -1, out registros));
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // The test disposes explicitly rather than through using, then checks that the closed
            // channel turns the next call into a COMException.
            KNmPdpac kactus = Ingresar();
            kactus.Dispose();
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }
    }
}
