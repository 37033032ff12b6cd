// Stand-in for the Kactus application server (which can't be had): hosts IKNmPdpacWCF over net.tcp with in-memory tables, replies computed from each call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using KNmPdpacBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServidorKactus : IKNmPdpacWCF
    {
        static readonly Dictionary<string, List<object[]>> tablas = new Dictionary<string, List<object[]>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        string usuario;
        string empresa;
        readonly List<string> salidas = new List<string>();

        static void Main(string[] args)
        {
            string puerto = args.Length > 0 ? args[0] : "8734";
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmPdpacWCF), new NetTcpBinding(SecurityMode.None), new Uri("net.tcp://localhost:" + puerto + "/KNmPdpacWCF"), new Uri("net.tcp://127.0.0.1:" + puerto + "/KNmPdpacWCF"));
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorArreglos(operacion));
            }
            host.Description.Behaviors.Add(new ManejadorFallas());
            host.Open();
            Console.WriteLine("Servidor Kactus escuchando en " + endpoint.Address);
            Console.In.ReadToEnd();
            host.Close();
        }

        void ValidarSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        static string Campo(object[] pDataIN, int indice)
        {
            return pDataIN != null && pDataIN.Length > indice ? Convert.ToString(pDataIN[indice]) : "";
        }

        //Copia de las filas del proveedor, como object[] que se pueda serializar.
        static object[] Filas(string ProviderName)
        {
            lock (tablas)
            {
                List<object[]> filas;
                if (!tablas.TryGetValue(ProviderName, out filas))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                return filas.ToArray<object>();
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            lock (tablas)
            {
                if (!tablas.ContainsKey(ProviderName))
                {
                    tablas[ProviderName] = new List<object[]>();
                }
                tablas[ProviderName].AddRange(((object[])Delta).Cast<object[]>());
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            object[] filas = Filas(ProviderName);
            if (Count >= 0)
            {
                filas = filas.Take(Count).ToArray();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (tablas)
            {
                return string.Join(",", tablas.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            lock (tablas)
            {
                object valores;
                parametros.TryGetValue(ProviderName, out valores);
                return valores;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Filas(ProviderName).Cast<object[]>().FirstOrDefault(fila => fila.Length > 0 && Equals(fila[0], Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            lock (tablas)
            {
                parametros[ProviderName] = Params;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string pUsuario = Campo(pDataIN, 0);
            string pClave = Campo(pDataIN, 1);
            pDataOUT = null;
            if (pUsuario == "" || pClave == "")
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = pUsuario;
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Código de programa vacío");
            }
            salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            string pEmpresa = Campo(pDataIN, 0);
            if (pEmpresa == "")
            {
                throw new FaultException("Empresa vacía");
            }
            empresa = pEmpresa;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            string sentencia = Convert.ToString(pDataIN[0]).Trim();
            const string consulta = "SELECT * FROM ";
            pDataOUT = null;
            pStError = "";
            if (!sentencia.StartsWith(consulta, StringComparison.OrdinalIgnoreCase))
            {
                pStError = "Sentencia no soportada: " + sentencia;
                return 1;
            }
            pDataOUT = Filas(sentencia.Substring(consulta.Length).Trim());
            return 0;
        }
    }

    //Mono ignora [ServiceKnownType(typeof(object[]))] en las operaciones: se agrega al serializar.
    class SerializadorArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorArreglos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
        }
    }

    //Mono responde una falla que el cliente .NET no relaciona con su pedido: se arma con RelatesTo.
    class ManejadorFallas : IServiceBehavior, IErrorHandler
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            MessageFault falla = new FaultException(new FaultReason(error.Message), new FaultCode("Receiver")).CreateMessageFault();
            fault = Message.CreateMessage(version, falla, null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
