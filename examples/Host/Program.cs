// Example host: does the desktop client's part, which COM would do on Windows. It creates KNmLiprs
// and calls it through its two interfaces, as a COM client sees it.
// Usage: mono Host.exe <baseAddress> <name> <user> <password> <provider>
using System;
using System.Text;
using KNmLiprsBD;

namespace Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            KNmLiprs liprs = new KNmLiprs();
            IKNmLiprs client = liprs;
            Midas.IAppServer appServer = liprs;

            client.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = null;
            object packet = appServer.AS_GetRecords(args[4], -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + Encoding.UTF8.GetString((byte[])packet));

            liprs.Dispose();
        }
    }
}
