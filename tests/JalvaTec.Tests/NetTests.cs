/*
 * Checks the SNMP packet code by encoding each PDU kind with a fixed set of variables and decoding
 * it back, and by feeding it malformed bytes. It reads values from a local snmpd through
 * SnmpManager, with expected strings that are what that agent returns. It drives HttpInspector
 * against an HttpListener that Serve starts for each call. Serve runs the request on the test
 * thread and stops the listener afterwards, so each HTTP test holds port 18801 only while it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using JalvaTec.Core.Net.Protocols;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3;
using JalvaTec.Core.Net.Protocols.SnmpWindows;
using Xunit;
using V3 = JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3;

namespace JalvaTec.Tests
{
    // Needs Debian's snmpd on 127.0.0.1 as .ci/install starts it (community "jalvatec") and ports 18800-18899.
    public class NetTests
    {
        const string Agent = "127.0.0.1", Community = "jalvatec";

        /// <summary>
        /// Nine variables with values at edges: a non-ASCII UTF-8 string, a negative integer,
        /// unsigned 32-bit values of 3000000000 and 4294967295 (above Int32.MaxValue), a Counter64
        /// of 2^40, and a last one with only a name given.
        /// </summary>
        static readonly SnmpVariable[] Variables =
        {
            new SnmpVariable("1.3.6.1.2.1.1.1.0", SnmpVariableType.OctetString, Encoding.UTF8.GetBytes("Impressora ção")),
            new SnmpVariable("1.3.6.1.2.1.1.7.0", SnmpVariableType.Integer, -5),
            new SnmpVariable("1.3.6.1.2.1.1.2.0", SnmpVariableType.ObjectIdentifier, "1.3.6.1.4.1.8072.3.2.10"),
            new SnmpVariable("1.3.6.1.2.1.4.20.1.1.192.168.0.1", SnmpVariableType.IPAddress, IPAddress.Parse("192.168.0.1")),
            new SnmpVariable("1.3.6.1.2.1.2.2.1.10.1", SnmpVariableType.Counter32, 3000000000u),
            new SnmpVariable("1.3.6.1.2.1.2.2.1.5.1", SnmpVariableType.Gauge32, 4294967295u),
            new SnmpVariable("1.3.6.1.2.1.1.3.0", SnmpVariableType.TimerTicks, 123456u),
            new SnmpVariable("1.3.6.1.2.1.31.1.1.1.6.1", SnmpVariableType.Counter64, 1UL << 40),
            new SnmpVariable("1.3.6.1.2.1.1.5.0"),
        };

        [Theory]
        [InlineData(typeof(GetPdu))]
        [InlineData(typeof(GetNextPdu))]
        [InlineData(typeof(ResponsePdu))]
        [InlineData(typeof(SetPdu))]
        [InlineData(typeof(ReportPdu))]
        [InlineData(typeof(TrapVersion2Pdu))]
        [InlineData(typeof(GetBulkPdu))]
        [InlineData(typeof(TrapVersion1Pdu))]
        public void Pdu_RoundTripsWithItsFieldsAndVariables(Type kind)
        {
            // Each PDU kind is built with its parameterless constructor; the fields set next
            // depend on which base class it derives from.
            PDUBase pdu = (PDUBase) Activator.CreateInstance(kind);
            if (pdu is CommonPDUBase common)
            {
                common.RequestID = 424242;
                common.ErrorStatus = SnmpErrorStatus.NoSuchName;
                common.ErrorIndex = 2;
            }
            // BulkPduBase's request id and repetition fields are set separately from
            // CommonPDUBase's error fields.
            if (pdu is BulkPduBase bulk)
            {
                bulk.RequestID = 424242;
                bulk.NonRepeaters = 1;
                bulk.MaxRepetitions = 25;
            }
            if (pdu is TrapVersion1Pdu trap)
            {
                trap.Enterprise = "1.3.6.1.4.1.8072.3.2.10";
                trap.AgentAddress = IPAddress.Parse("10.1.2.3");
                trap.GenericTrap = GenericTrapType.EnterpriseSpecific;
                // A negative SpecificTrap and a TimeStamp of 4000000000, above Int32.MaxValue,
                // check the signed and unsigned handling of both fields.
                trap.SpecificTrap = -7;
                trap.TimeStamp = 4000000000;
            }
            foreach (SnmpVariable variable in Variables)
                pdu.Variables.Add(variable);
            // Every kind, the version 1 trap included, is wrapped here in a version 2 community
            // packet.
            byte[] bytes = new SnmpPacket { Version = V3.SnmpVersion.Ver2, Community = Community, Pdu = pdu }.Encode();

            SnmpPacket packet = new SnmpPacket();
            packet.Decode(bytes, bytes.Length);

            Assert.Equal(V3.SnmpVersion.Ver2, packet.Version);
            Assert.Equal(Community, packet.Community);
            Assert.IsType(kind, packet.Pdu);
            if (packet.Pdu is CommonPDUBase c)
                Assert.Equal((424242, SnmpErrorStatus.NoSuchName, 2), (c.RequestID, c.ErrorStatus, c.ErrorIndex));
            if (packet.Pdu is BulkPduBase b)
                Assert.Equal((424242, 1, 25), (b.RequestID, b.NonRepeaters, b.MaxRepetitions));
            if (packet.Pdu is TrapVersion1Pdu t)
                Assert.Equal(("1.3.6.1.4.1.8072.3.2.10", IPAddress.Parse("10.1.2.3"), GenericTrapType.EnterpriseSpecific, -7, 4000000000u),
                    (t.Enterprise, t.AgentAddress, t.GenericTrap, t.SpecificTrap, t.TimeStamp));
            // Names and types are compared as one string per variable, in order; values are
            // compared one by one, and xUnit's Assert.Equal compares the byte array element by
            // element.
            Assert.Equal(Variables.Select(v => v.Name + " " + v.Type), packet.Pdu.Variables.Select(v => v.Name + " " + v.Type));
            for (int i = 0; i < Variables.Length; i++)
                Assert.Equal(Variables[i].Value, packet.Pdu.Variables[i].Value);
        }

        [Theory]
        // a get whose PDU holds only the request id and the error status
        [InlineData("30 0E 02 01 01 04 01 63 A0 06 02 01 07 02 01 00", "SNMP message incomplete.")]
        // the same message cut short
        [InlineData("30 0E 02 01 01 04 01 63 A0 06 02 01 07", "SNMP message incomplete.")]
        // a request id given as an octet string
        [InlineData("30 13 02 01 01 04 01 63 A0 0B 04 01 07 02 01 00 02 01 00 30 00", "Unexpected SNMP format.")]
        public void Decode_RejectsBadMessages(string hex, string message)
        {
            // Space-separated hex pairs are turned into the message bytes.
            byte[] bytes = hex.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
            SnmpException error = Assert.Throws<SnmpException>(() => new SnmpPacket().Decode(bytes, bytes.Length));
            Assert.Equal(message, error.Message);
        }

        [Theory]
        [InlineData("1.3.6.1.2.1.1.1.0", "JalvaTec test agent")]    // sysDescr
        [InlineData("1.3.6.1.2.1.1.7.0", "72")]                     // sysServices, an integer
        [InlineData("1.3.6.1.2.1.4.20.1.1.127.0.0.1", "127.0.0.1")] // ipAdEntAddr, an IpAddress
        [InlineData("1.3.6.1.4.1.8072.9999.9999.1.0", "3000000000")] // a Counter32 of 2^31 and more
        [InlineData("1.3.6.1.4.1.8072.9999.9999.2.0", "4294967295")] // a Gauge32 of 2^31 and more
        public void ReadOID_ReadsTheAgentsValue(string oid, string expected)
        {
            // The two enterprise OIDs must read as their unsigned decimal, not as negative
            // numbers.
            Assert.Equal(expected, SnmpManager.ReadOID(Agent, Community, oid));
        }

        [Fact]
        public void ReadOID_MissingOidRaises()
        {
            Exception error = Assert.Throws<Exception>(() => SnmpManager.ReadOID(Agent, Community, "1.3.6.1.2.1.1.99.0"));
            Assert.StartsWith("SnmpMgrRequest: variable does not exist", error.Message);
            // The failed get closes its session, so no socket is left open.
            int open = Directory.GetFileSystemEntries("/proc/self/fd").Length;
            Assert.Throws<Exception>(() => SnmpManager.ReadOID(Agent, Community, "1.3.6.1.2.1.1.99.0"));
            Assert.Equal(open, Directory.GetFileSystemEntries("/proc/self/fd").Length);
        }

        [Fact]
        public void ReadOID_SendsOneRequest()
        {
            // Reads the agent's own get-request counter twice: the second value must exceed the
            // first by exactly one, the single get of the first read.
            const string getRequests = "1.3.6.1.2.1.11.15.0"; // snmpInGetRequests of the agent
            long before = long.Parse(SnmpManager.ReadOID(Agent, Community, getRequests));
            Assert.Equal(before + 1, long.Parse(SnmpManager.ReadOID(Agent, Community, getRequests)));
        }

        // 6 UTF-8 bytes a word, so 256-byte reads end inside "ç" or "ã".
        static readonly string Page = string.Concat(Enumerable.Repeat("ação", 250));

        // A page served on 127.0.0.1:18801: /pagina is Page, others answer "<method> <body> <user:password>", asking
        // for a Basic login on /login.
        static string Serve(Func<HttpInspector> inspector)
        {
            // The listener lives only for this call; disposing it after Stop frees the port for
            // the next test.
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:18801/");
                listener.Start();
                Thread server = new Thread(() =>
                {
                    try
                    {
                        // The loop ends when listener.Stop makes GetContext throw, which the catch
                        // below swallows.
                        while (true)
                        {
                            HttpListenerContext context = listener.GetContext();
                            string auth = context.Request.Headers["Authorization"];
                            byte[] page;
                            // An unauthenticated /login gets a 401 with a Basic challenge, so the
                            // inspector must retry with its credentials; any request with an
                            // Authorization header is answered.
                            if (auth == null && context.Request.Url.AbsolutePath == "/login")
                            {
                                context.Response.StatusCode = 401;
                                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"device\"");
                                page = new byte[0];
                            }
                            else
                            {
                                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                                // Drops the six-character "Basic " prefix and decodes the base64
                                // user:password.
                                string user = auth == null ? "" : Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring(6)));
                                page = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/pagina" ? Page : context.Request.HttpMethod + " " + body + " " + user);
                            }
                            // Setting ContentLength64 before writing sends a fixed-length response
                            // rather than a chunked one.
                            context.Response.ContentLength64 = page.Length;
                            context.Response.OutputStream.Write(page, 0, page.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true };
                server.Start();
                // The inspector is built inside the try, so a constructor failure still stops the
                // listener; Join then waits up to 5 s for the server thread to leave.
                try { return inspector().RequestHTML(); }
                finally { listener.Stop(); server.Join(5000); }
            }
        }

        [Fact]
        public void RequestHTML_ReturnsThePageWithNonAsciiTextIntact()
        {
            // Equality with Page shows that characters split across the inspector's reads are
            // joined back whole.
            Assert.Equal(Page, Serve(() => new HttpInspector("http://127.0.0.1:18801/pagina")));
        }

        /// <summary>
        /// expected is the server's echo of method, posted body and decoded login joined by single
        /// spaces. An empty body and no login leave "GET  " with two trailing spaces, and a
        /// non-empty RawPostVars makes the method POST.
        /// </summary>
        [Theory]
        [InlineData("http://127.0.0.1:18801/status", "", "", "", "GET  ")]
        [InlineData("http://127.0.0.1:18801/", "", "", "<get>1</get>", "POST <get>1</get> ")]
        [InlineData("http://127.0.0.1:18801/login", "admin", "segredo", "", "GET  admin:segredo")]
        public void RequestHTML_SendsGetPostAndBasicLogin(string url, string user, string pass, string post, string expected)
        {
            Assert.Equal(expected, Serve(() => new HttpInspector(url, user, pass) { RawPostVars = post }));
        }

        /// <summary>
        /// The first address has no listener in these tests, and the second is not a URL; each
        /// failure surfaces as a plain Exception whose message starts with the given text.
        /// </summary>
        [Theory]
        [InlineData("http://127.0.0.1:18802/", "Erro ao criar HttpWebResponse.")] // nothing listens there
        [InlineData("endereço inválido", "Erro ao criar URL.")]
        public void RequestHTML_BadAddressRaises(string url, string message)
        {
            Exception error = Assert.Throws<Exception>(() => new HttpInspector(url).RequestHTML());
            Assert.StartsWith(message, error.Message);
        }
    }
}
