// Stand-in for the Kactus application server behind IKBpAboExWCF, which can't be had here.
// Each answer is made from the call's own inputs; every call is printed as one line.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBpAboExBD.ServiceReference;

namespace KBpAboExWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class KBpAboExService : IKBpAboExWCF
    {
        readonly string[] providers;

        public KBpAboExService(string[] providers)
        {
            this.providers = providers;
        }

        /// <summary>Hosts the stand-in at net.tcp://localhost:{port}/{service} and opens it.</summary>
        public static ServiceHost Host(int port, string service, params string[] providers)
        {
            var host = new ServiceHost(new KBpAboExService(providers));
            host.AddServiceEndpoint(typeof(IKBpAboExWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + port + "/" + service);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Host(int.Parse(args[0]), args[1], args.Skip(2).ToArray());
            Console.WriteLine("Listening on net.tcp://localhost:{0}/{1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Text(object value)
        {
            var array = value as object[];
            return array != null ? "[" + string.Join(",", array.Select(Text)) + "]" : Convert.ToString(value);
        }

        /// <summary>Prints the call and returns its inputs joined as one string.</summary>
        static string Log(string operation, params object[] inputs)
        {
            var joined = string.Join("|", inputs.Select(Text));
            Console.WriteLine("{0}({1})", operation, joined);
            return joined;
        }

        /// <summary>Prints the call and answers with the data as sent, its length and no error.</summary>
        static int Answer(string operation, object[] dataIn, out object[] dataOut, out string error)
        {
            Log(operation, dataIn);
            dataOut = dataIn;
            error = "";
            return dataIn.Length;
        }

        void Serve(string providerName)
        {
            if (!providers.Contains(providerName))
                throw new FaultException("Provider " + providerName + " is not served");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Serve(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var result = Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Serve(ProviderName);
            RecsOut = Params.Length;
            return result;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            var result = Log("AS_DataRequest", ProviderName, Data);
            Serve(ProviderName);
            return result;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            var result = Log("AS_GetParams", ProviderName, OwnerData);
            Serve(ProviderName);
            return result;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            var result = Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Serve(ProviderName);
            return result;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Serve(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            pDataOUT = pDataIN;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario no informado";
                return 1;
            }
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Answer("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("Progreso", pDataIn, out pDataOut, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("Procesar", pDataIn, out pDataOut, out pStError);
        }
    }
}
