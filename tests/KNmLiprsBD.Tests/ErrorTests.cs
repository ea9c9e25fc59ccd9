/*
 * Checks how KNmLiprs turns server faults, bad input and dropped or lost connections into a
 * COMException, an error text, or a reconnect that replays the login. Fault cases share the
 * fixture process. Tests that kill or relay the connection start their own StandIn in a using
 * block, so stopping it cannot disturb other tests.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmLiprsBD.Tests
{
    public class ErrorTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// The tests match this text with EndsWith, so the message may carry other text before it.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly StandIn standIn;

        public ErrorTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void ServerFault_ReachesTheCallerAsCOMExceptionWithItsText()
        {
            KNmLiprs client = new KNmLiprs();
            client.Set_Appserver(standIn.Address, StandIn.Name);
            object dataOut;
            Assert.Equal("Generic: no user has logged in on this session", Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut)).Message);
            object ownerData = null;
            // This client is logged in, so the refusal comes from the empty-name check in
            // Provider.
            Assert.Equal("AS_GetParams: the provider name is empty", Assert.Throws<COMException>(() => standIn.Client().AS_GetParams("", ref ownerData)).Message);
        }

        [Fact]
        public void InputThatIsNotAnArray_BecomesCOMExceptionNamingTheCast()
        {
            // A string where the interface expects an array gives an InvalidCastException, whose
            // type name heads the message.
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => standIn.Client().GenerarRMT("not an array")).Message);
        }

        // Under Mono a dropped connection reaches the first call after it as a TimeoutException, at
        // once (its net.tcp channel reads no reply), so these follow the TimeoutException branches.
        [Theory]
        [InlineData("AS_GetRecords")]
        [InlineData("Progreso")]
        public void RetryingCalls_ReconnectAndReplayTheLogin(string call)
        {
            using (StandIn own = new StandIn())
            {
                // Logging in as "luis" tells the replayed ProgramLogin line apart from the default
                // "ana".
                KNmLiprs client = own.Client("luis");
                own.Kill();
                // The restart gives a new process on the same address with no sessions and an
                // empty output list, so the lines checked below can only come from the reconnect.
                own.Start();
                object[] arguments;
                string line;
                switch (call)
                {
                    // The slots follow the parameters of AS_GetRecords: nulls fill RecsOut and
                    // OwnerData, and the empty CommandText gives the empty field in the expected
                    // line.
                    case "AS_GetRecords": arguments = new object[] { "P", 1, null, 0, "", "x", null }; line = "AS_GetRecords|P|1|0||x"; break;
                    default: arguments = new object[] { new object[] { "q" }, null, null }; line = call + "|q"; break;
                }
                typeof(KNmLiprs).GetMethod(call).Invoke(client, arguments);
                Assert.True(own.Printed("ProgramLogin|luis|clave"));
                Assert.True(own.Printed(line));
            }
        }

        // A reply lost after the server acted reaches the client as a TimeoutException; the delta or
        // statement is not sent again, as the server may already have applied it.
        [Theory]
        [InlineData("AS_ApplyUpdates")]
        [InlineData("EjecutarSQL")]
        public void WritingCalls_WhoseReplyIsLost_AreNotSentAgain(string call)
        {
            using (StandIn own = new StandIn())
            using (Relay relay = new Relay(own))
            {
                KNmLiprs client = own.Client(new object[] { "luis", "clave" }, relay.Address);
                relay.LoseNextReply = true;
                object[] arguments = call == "AS_ApplyUpdates" ? new object[] { "P", "delta", 0, null, null } : new object[] { new object[] { "q" }, null, null };
                // Reflection wraps the thrown COMException in a TargetInvocationException, so the
                // test reads InnerException.
                TargetInvocationException thrown = Assert.Throws<TargetInvocationException>(() => typeof(KNmLiprs).GetMethod(call).Invoke(client, arguments));
                Assert.EndsWith(Inactivity, Assert.IsType<COMException>(thrown.InnerException).Message);
            }
        }

        [Fact]
        public void DroppedConnection_GivesTheErrorTextOrTheInactivityMessage_AndDisposeDoesNotThrow()
        {
            using (StandIn own = new StandIn())
            {
                // Each call gets its own client, all logged in before the kill, so each call is
                // the first on its own dropped connection and takes the TimeoutException branch.
                KNmLiprs login = own.Client(), procesar = own.Client(), generic = own.Client(), cargarDatos = own.Client(), dataRequest = own.Client(), execute = own.Client();
                own.Kill();
                object dataOut;
                string error;
                // ProgramLogin and Procesar are expected to return 0 and report the failure
                // through the error text rather than throw.
                Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                Assert.NotEmpty(error);
                Assert.Equal(0, procesar.Procesar(new object[] { "p" }, out dataOut, out error));
                Assert.NotEmpty(error);
                // Generic, CargarDatos, AS_DataRequest and AS_Execute are expected to throw, with
                // the inactivity text ending the message.
                Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => generic.Generic(new object[] { "g" }, out dataOut)).Message);
                Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => cargarDatos.CargarDatos(new object[] { "c" }, out dataOut, out error)).Message);
                Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => dataRequest.AS_DataRequest("P", DBNull.Value)).Message);
                object parameters = "x", ownerData = null;
                Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => execute.AS_Execute("P", "exec", ref parameters, ref ownerData)).Message);
                // Dispose on a client whose connection is gone must not throw.
                generic.Dispose();
            }
        }

        [Fact]
        public void RefusedReplayedLogin_RaisesCOMExceptionWithTheRefusal()
        {
            using (StandIn own = new StandIn())
            {
                object[] login = { "luis", "clave" };
                KNmLiprs client = own.Client(login);
                // The expected refusal below depends on the replayed login reading this same
                // array, which now holds an empty user.
                login[0] = "";
                own.Kill();
                own.Start();
                int recsOut;
                object parameters = "x", ownerData = null;
                Assert.Equal("ProgramLogin: the user is empty", Assert.Throws<COMException>(() => client.AS_GetRecords("P", 1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);
            }
        }
    }
}
