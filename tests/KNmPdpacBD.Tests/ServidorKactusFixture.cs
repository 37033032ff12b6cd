/*
 * Runs the stub server under mono on a loopback port chosen at construction and keeps it running
 * for the test class. Iniciar and Detener start and kill the process on that same port. They must
 * alternate, since Iniciar replaces proceso, and Dispose stops the server at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace KNmPdpacBD.Tests
{
    //Inicia el stand-in del servidor Kactus bajo mono en un puerto libre de loopback.
    public class ServidorKactusFixture : IDisposable
    {
        public int Puerto { get; }
        Process proceso;

        public ServidorKactusFixture()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped at once so the server
            // can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "KactusServer", "KactusServer.exe");
            // Redirecting stdin gives the server a pipe that stays open, so its ReadToEnd keeps it
            // running until Kill.
            proceso = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Puerto) { RedirectStandardInput = true, RedirectStandardOutput = true });
            Task<string> linea = proceso.StandardOutput.ReadLineAsync();
            // The server prints its first line only after host.Open, so reading that line means
            // the endpoint is listening. A null result means the process ended first.
            if (!linea.Wait(TimeSpan.FromSeconds(30)) || linea.Result == null)
            {
                Detener();
                throw new InvalidOperationException("El servidor Kactus no inició");
            }
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
            proceso.Dispose();
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
