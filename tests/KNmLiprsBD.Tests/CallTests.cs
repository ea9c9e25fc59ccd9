using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KNmLiprsBD.Tests
{
    public class CallTests : IClassFixture<StandIn>
    {
        readonly StandIn standIn;

        public CallTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            // A new client with no login is used here, so both the accepted and the refused answer
            // of ProgramLogin can be seen.
            KNmLiprs client = new KNmLiprs();
            client.Set_Appserver(standIn.Address, StandIn.Name);
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, client.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("ProgramLogin: the user is empty", error);
        }

        [Fact]
        public void Generic_SendsItsItemsAndDBNullAsOneEmptyItem()
        {
            KNmLiprs client = standIn.Client();
            object dataOut;
            Assert.Equal(2, client.Generic(new object[] { "a", 5 }, out dataOut));
            // The output is the input items followed by the session's user and company, and the
            // company is null because this session never called AsignaEmpresa.
            Assert.Equal(new object[] { "a", 5, "ana", null }, dataOut);
            // DBNull.Value is expected to arrive as a one-item array holding "", so the count is
            // 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "", "ana", null }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            Assert.InRange(standIn.Client().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            standIn.Client().ActualizarSalidas("P042");
            Assert.True(standIn.Printed("ActualizarSalidas|P042"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_AndGenerarRMT_AnswerFromTheirItems()
        {
            KNmLiprs client = standIn.Client();
            object dataOut;
            client.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P1", "P2", "ana", null }, dataOut);
            // GenerarRMT answers with the number of items, here 3.
            Assert.Equal(3, client.GenerarRMT(new object[] { "r1", "r2", "r3" }));
        }

        [Fact]
        public void AsignaEmpresa_ShowsInALaterAnswer()
        {
            KNmLiprs client = standIn.Client();
            // AsignaEmpresa stores the first item as this session's company, so only later calls
            // on this same client see it.
            client.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            client.Generic(new object[] { "x" }, out dataOut);
            Assert.Equal(new object[] { "x", "ana", "EMP01" }, dataOut);
        }

        [Theory]
        [InlineData("EjecutarSQL")]
        [InlineData("Procesar")]
        [InlineData("Progreso")]
        [InlineData("CargarDatos")]
        [InlineData("AsignarLotes")]
        public void DataCalls_ReturnTheServersAnswer(string call)
        {
            // Invoke passes out arguments through this array: index 0 holds the input, and indexes
            // 1 and 2 receive the output array and the error text.
            object[] arguments = { new object[] { "q1", "q2" }, null, null };
            Assert.Equal(2, typeof(IKNmLiprs).GetMethod(call).Invoke(standIn.Client(), arguments));
            Assert.Equal(new object[] { "q1", "q2", "ana", null }, arguments[1]);
            Assert.Equal("", arguments[2]);
        }

        [Fact]
        public void AS_GetRecords_WrapsASingleValueOrDBNull_AndClearsParams()
        {
            Midas.IAppServer appServer = standIn.Client();
            int recsOut;
            object ownerData = null;
            object parameters = "7";
            // The packet joins operation, provider, Count, Options, CommandText, the flattened
            // params, user and company with "|", and the null company leaves the trailing "|". The
            // single "7" is expected to travel as a one-item array, which gives RecsOut 1, and
            // parameters are expected to come back as "".
            Assert.Equal("AS_GetRecords|CLIENTES|10|0|select|7|ana|", Text(appServer.AS_GetRecords("CLIENTES", 10, out recsOut, 0, "select", ref parameters, ref ownerData)));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            // A null CommandText and DBNull params each give an empty field, and DBNull still
            // counts as one item.
            Assert.Equal("AS_GetRecords|CLIENTES|10|0|||ana|", Text(appServer.AS_GetRecords("CLIENTES", 10, out recsOut, 0, null, ref parameters, ref ownerData)));
            Assert.Equal(1, recsOut);
            parameters = new object[] { "a", "b" };
            appServer.AS_GetRecords("CLIENTES", 10, out recsOut, 0, "", ref parameters, ref ownerData);
            // An array is sent as it is, so RecsOut is its length, 2.
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdates_GivesDBNullForANullResult()
        {
            int errorCount;
            object ownerData = null;
            Assert.Same(DBNull.Value, ((Midas.IAppServer)standIn.Client()).AS_ApplyUpdates("CLIENTES", "delta", 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void ProviderCalls_ReachTheServer()
        {
            Midas.IAppServer appServer = standIn.Client();
            object ownerData = null;
            Assert.Equal("AS_DataRequest|P||ana|", Text(appServer.AS_DataRequest("P", DBNull.Value)));
            Assert.Equal("AS_GetParams|P|ana|", Text(appServer.AS_GetParams("P", ref ownerData)));
            Assert.Equal("AS_RowRequest|P|r|2|ana|", Text(appServer.AS_RowRequest("P", "r", 2, ref ownerData)));
            object parameters = "x";
            appServer.AS_Execute("Q", "exec", ref parameters, ref ownerData);
            Assert.True(standIn.Printed("AS_Execute|Q|exec|x"));
            // Provider names come back in the order this session first used them: P from the three
            // calls above, then Q from AS_Execute.
            Assert.Equal("P,Q", appServer.AS_GetProviderNames());
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KNmLiprs client = standIn.Client();
            client.Dispose();
            object dataOut;
            // A call after Dispose is expected to fail as a COMException whose message begins with
            // the inner exception's type name.
            Assert.StartsWith("System.ObjectDisposedException", Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut)).Message);
        }
    }
}
