// Stand-in for the Kactus application server, which is not in this repository: it hosts
// IKNmPlaboWCF over net.tcp with one instance a session and answers each call from what
// the call sent, with no database behind it. Usage: AppServer.exe host:port service-name
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmPlaboBD.ServiceReference;

namespace AppServer
{
    // Mono sends a FaultException's own reason to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusAppServer : IKNmPlaboWCF
    {
        private bool loggedIn;
        private readonly List<string> providers = new List<string>();

        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("Listening on net.tcp://" + args[0] + "/" + args[1]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public static ServiceHost Open(string hostAndPort, string serviceName)
        {
            var host = new ServiceHost(typeof(KactusAppServer));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmPlaboWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + hostAndPort + "/" + serviceName);
            KactusDiscovery.KnownTypesSerializer.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        private static string Show(object value)
        {
            var array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", Array.ConvertAll(array, Show)) + "]";
        }

        private void Received(string call, params object[] args)
        {
            Console.WriteLine(call + " " + Show(args));
            if (!loggedIn)
            {
                throw new FaultException("La sesion no ha iniciado: ingrese nuevamente");
            }
        }

        private void ReceivedAs(string call, string ProviderName, params object[] args)
        {
            Received(call + " " + ProviderName, args);
            if (string.IsNullOrEmpty(ProviderName))
            {
                throw new FaultException(call + ": falta ProviderName");
            }
            if (!providers.Contains(ProviderName))
            {
                providers.Add(ProviderName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Show(pDataIN));
            pDataOUT = pDataIN;
            loggedIn = !string.IsNullOrEmpty(Convert.ToString(pDataIN[0]));
            pStError = loggedIn ? "" : "Usuario no valido";
            return loggedIn ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ReceivedAs("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ReceivedAs("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return new object[] { ProviderName, Count, Options, CommandText, Params };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ReceivedAs("AS_DataRequest", ProviderName, Data);
            return new object[] { ProviderName, Data };
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ReceivedAs("AS_GetParams", ProviderName, OwnerData);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ReceivedAs("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return new object[] { ProviderName, Row, RequestType, OwnerData };
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ReceivedAs("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = new object[] { CommandText, Params };
            OwnerData = new object[] { ProviderName, OwnerData };
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[] { pArrPrograma, pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
