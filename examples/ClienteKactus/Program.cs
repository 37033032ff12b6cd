/*
 * A command-line client that logs in to a Kactus application server through KNmPdpac. After login
 * it writes two rows to the EMPLEADOS provider, reads that provider back and prints the server
 * date. When the user or password argument is missing, an empty string is sent in its place. The
 * process exits with 1 when login fails and with 0 otherwise.
 */
using System;
using KNmPdpacBD;

namespace ClienteKactus
{
    //Uso: ClienteKactus <usuario> <clave> [servidor] [servicio]
    class Program
    {
        static int Main(string[] args)
        {
            string usuario = args.Length > 0 ? args[0] : "";
            string clave = args.Length > 1 ? args[1] : "";
            string servidor = args.Length > 2 ? args[2] : "localhost:8734";
            string servicio = args.Length > 3 ? args[3] : "KNmPdpacWCF";
            // The using block disposes kactus at its end, and also on the early return after a
            // failed login.
            using (KNmPdpac kactus = new KNmPdpac())
            {
                kactus.Set_Appserver(servidor, servicio);
                object datosLogin;
                string error;
                // A non-zero result means the login failed, with the reason in error; datosLogin
                // is printed only on success.
                if (kactus.ProgramLogin(new object[] { usuario, clave }, out datosLogin, out error) != 0)
                {
                    Console.WriteLine("Error de ingreso: " + error);
                    return 1;
                }
                Console.WriteLine("Ingreso: " + Texto(datosLogin));

                object ownerData = null;
                object parametros = DBNull.Value;
                int errores;
                int registros;
                object[] filas = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
                // Each row is itself an object[] of id and name, and the provider receives the
                // rows together as one Delta array.
                kactus.AS_ApplyUpdates("EMPLEADOS", filas, 0, out errores, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
                // A Count of -1 asks for all records. parametros starts as DBNull.Value because
                // the ref parameter needs an object.
                object datos = kactus.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + registros + " registros " + Texto(datos));
                Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            }
            return 0;
        }

        /// <summary>
        /// Formats nested object[] values recursively: the rows {1, Ana} and {2, Luis} print as
        /// {{1, Ana}, {2, Luis}}. A null value becomes an empty string.
        /// </summary>
        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "}";
        }
    }
}
