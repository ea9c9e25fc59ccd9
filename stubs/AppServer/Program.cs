// Stand-in for the app server (a whole back end with its database, which can't be had here): it hosts
// IAppServerService on NetTcpBinding without security, one instance a session, and answers every call
// from its arguments and its session's login and company, so that KNmLiprs can run against it.
// Usage: mono AppServer.exe <baseAddress> <name>; prints "listening", then a line a call, and stops
// when its standard input ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmLiprsBD.ServiceReference;

namespace AppServer
{
    // Mono hands a FaultException's text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        string user;
        string company;
        readonly List<string> providers = new List<string>();

        static IEnumerable<object> Flatten(object[] parts)
        {
            return parts.SelectMany(p => p is object[] items ? Flatten(items) : new[] { p });
        }

        static string Join(params object[] parts)
        {
            return string.Join("|", Flatten(parts).Select(p => Convert.ToString(p, CultureInfo.InvariantCulture)));
        }

        /// <summary>Prints the call's line and refuses it when the session has no accepted login.</summary>
        void Call(string operation, params object[] arguments)
        {
            Console.WriteLine(Join(operation, arguments));
            if (user == null)
                throw new FaultException(operation + ": no user has logged in on this session");
        }

        void Provider(string operation, string providerName, params object[] arguments)
        {
            Call(operation, providerName, arguments);
            if (string.IsNullOrEmpty(providerName))
                throw new FaultException(operation + ": the provider name is empty");
            if (!providers.Contains(providerName))
                providers.Add(providerName);
        }

        byte[] Packet(string operation, string providerName, params object[] arguments)
        {
            Provider(operation, providerName, arguments);
            return Encoding.UTF8.GetBytes(Join(operation, providerName, arguments, user, company));
        }

        /// <summary>The input items followed by the session's user and company.</summary>
        object[] Output(object[] input)
        {
            return Flatten(new object[] { input, user, company }).ToArray();
        }

        int Answer(string operation, object[] input, out object[] output)
        {
            Call(operation, input);
            output = Output(input);
            return input.Length;
        }

        int Answer(string operation, object[] input, out object[] output, out string error)
        {
            error = "";
            return Answer(operation, input, out output);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine(Join("ProgramLogin", pDataIN));
            string login = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            if (login == "")
            {
                pStError = "ProgramLogin: the user is empty";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Packet("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Packet("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Packet("AS_GetParams", ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Packet("AS_RowRequest", ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            return Answer("Generic", pDataIN, out pDataOUT);
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Output(pArrPrograma);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0], CultureInfo.InvariantCulture);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Answer("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("Procesar", pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("Progreso", pDataIn, out pDataOut, out pStError);
        }

        public int CargarDatos(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("CargarDatos", pDataIn, out pDataOut, out pStError);
        }

        public int AsignarLotes(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("AsignarLotes", pDataIn, out pDataOut, out pStError);
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), args[0] + args[1]);
            host.Open();
            Console.WriteLine("listening");
            Console.In.ReadToEnd();
            host.Close();
        }
    }
}
