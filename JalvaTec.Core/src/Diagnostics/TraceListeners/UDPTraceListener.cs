/*
 * Sends each trace message as one UTF-8 UDP datagram to a host and port. Settings come from the
 * constructor, the properties or the listener's config attributes, and are applied lazily. The
 * first WriteLine or property read runs EnsureInitializeListener, which reads the attributes and
 * connects the UdpClient. When SendBackground is on, it also starts a low-priority thread fed by a
 * locked queue and an auto-reset event; otherwise messages go out on the caller's thread. Close
 * drains the queue, stops the thread and closes the client, and also runs on application thread
 * exit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using JalvaTec.Core.Logs;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace JalvaTec.Core.Diagnostics.TraceListeners
{
    /// <summary>
    /// TraceListener que envia todas as mensagens de TRACE para uma aplicação rodando com UDP aberto.
    /// </summary>
    public class UDPTraceListener : TraceListener
    {
        /// <summary>
        /// Identifica a porta padrão que o listener enviará requisição.
        /// </summary>
        public const int DefaultPortHost = 25011;

        /// <summary>
        /// Decides at initialization whether the queue and thread exist; WriteLine and Close both
        /// branch on it.
        /// </summary>
        private bool _sendBackground;
        private string _addressHost;
        private int _portHost;

        private UdpClient _UDPClient;
        /// <summary>
        /// False until Connect succeeds and again after closing; sends are skipped while it is
        /// false, so messages are dropped rather than failing.
        /// </summary>
        private bool _UDPClientConnected;

        private Thread _threadBackground;
        private Queue<string> _bufferOut;
        private EventWaitHandle _eventNewItemBuffer;
        /// <summary>
        /// Volatile because Close sets it on one thread while the sender loop reads it on another.
        /// </summary>
        private volatile bool _closingBackground;

        /// <summary>
        /// Cria uma nova instancia de UDPTraceListener sem definir o destino UDP.
        /// </summary>
        public UDPTraceListener()
            : base()
        {
        }

        /// <summary>
        /// Cria uma nova instancia de UDPTraceListener definindo o destino UDP.
        /// </summary>
        /// <param name="addressHost">
        /// Server e porta UDP para envio. Caso a porta da forma "servidor:porta" não seja informada na
        /// porta para envio será utilizado o campo PortHost.
        /// </param>
        public UDPTraceListener(string addressHost)
            : this()
        {
            // Goes through the property setter so a "host:port" value is split here;
            // initialization may still replace both from config attributes.
            AddressHost = addressHost;
        }

        /// <summary>
        /// Identifica se este listener deverá enviar todas as chamadas para a saída de trace em uma thread
        /// secundária.
        /// </summary>
        public bool SendBackground
        {
            get
            {
                EnsureInitializeListener();
                return _sendBackground;
            }
            set
            {
                // The background thread and queue are created at initialization only.
                if (!_initializedAttributes)
                    _sendBackground = value;
            }
        }

        /// <summary>
        /// Servidor e porta que os Traces serão enviados.
        /// </summary>
        public string AddressHost
        {
            get
            {
                EnsureInitializeListener();
                return _addressHost;
            }
            set
            {
                // Splits at the first colon. Example: "logs01:9000" gives host "logs01" and port
                // 9000. "logs01:x" gives port 0, because TryParse writes 0 on failure, and
                // initialization then picks 25011. A null value throws at IndexOf.
                if (value.IndexOf(':') >= 0)
                {
                    _addressHost = value.Substring(0, value.IndexOf(':'));
                    int.TryParse(value.Substring(value.IndexOf(':')+1), out _portHost);
                }
                else
                {
                    _addressHost = value;
                }
            }
        }

        /// <summary>
        /// Porta para a qual os Traces serão enviados.
        /// </summary>
        public int PortHost
        {
            get
            {
                EnsureInitializeListener();
                return _portHost;
            }
            set
            {
                _portHost = value;
            }
        }

        #region TraceListener impl {XX}

        protected override string[] GetSupportedAttributes()
        {
            return new string[] { "AddressHost", "PortHost", "SendBackground" };
        }

        /// <summary>
        /// Returns the first attribute whose name matches case-insensitively, converted to T; a
        /// missing attribute or any conversion error yields defaultValue. For bool, a value
        /// starting with a digit is true only when it is exactly "1", so "0" and "2" are false;
        /// other values go through Convert.ChangeType, which accepts "true" or "false".
        /// </summary>
        private T GetAttributeValue<T>(string name, T defaultValue)
        {
            name = name.ToLower();

            try
            {
                foreach (System.Collections.DictionaryEntry item in Attributes)
                {
                    if (item.Key.ToString().ToLower() == name)
                    {
                        string valueString = item.Value.ToString().Trim();
                        if (typeof(T) == typeof(bool))
                        {
                            // converter int 1 ou string "1" para true
                            if (char.IsNumber(item.Value.ToString(), 0))
                                return (T)((object)valueString.Equals("1"));
                            else
                                return (T)Convert.ChangeType(valueString, typeof(bool));
                        }
                        else
                        {
                            return (T)Convert.ChangeType(valueString, typeof(T));
                        }
                    }
                }
            }
            catch { }

            return defaultValue;
        }

        private void InitializeAttributes()
        {
            // Host and port already given (constructor, "host:port" or setters) are kept unless the
            // config attributes name others.
            AddressHost = GetAttributeValue<string>("AddressHost", _addressHost ?? "127.0.0.1");
            // Runs after AddressHost, so a port taken from an attribute like "srv:9000" becomes
            // the default here and survives unless a PortHost attribute is present.
            PortHost = GetAttributeValue<int>("PortHost", _portHost > 0 ? _portHost : DefaultPortHost);
            // Accepted because _initializedAttributes is still false at this point; after
            // initialization the setter ignores changes.
            SendBackground = GetAttributeValue<bool>("SendBackground", false);
        }

        #endregion

        #region Overrides

        public override void Write(string message)
        {
            WriteLine(message);
        }

        public override void WriteLine(string message)
        {
            EnsureInitializeListener();

            if (_sendBackground)
            {
                AddRecordBufferBackground(TraceListenerUtil.GetFormatedMessage(message, true));
            }
            else
            {
                SendTraceRecordUDPClient(TraceListenerUtil.GetFormatedMessage(message, true));
            }
        }

        public override void Close()
        {
            try
            {
                // The background queue is drained before the UDP client is closed.
                if (_sendBackground)
                    FinalizeBackground();

                FinalizeUDPClient();
            }
            catch { }
            base.Close();
        }
        #endregion

        #region Inner methods

        private void InitializeUDPClient()
        {
            try
            {
                _UDPClient = new UdpClient();
                // Connect resolves the host and fixes the default remote endpoint without any
                // handshake, so success here does not mean a receiver is listening; a resolution
                // failure lands in the catch.
                _UDPClient.Connect(_addressHost, _portHost);

                _UDPClientConnected = true;
            }
            catch (Exception ex)
            {
                _UDPClientConnected = false;
                LogHelper.PublishCoreEvent("Não foi possível iniciar UDPTraceListener: " +
                                           ex.Message, EventLogEntryType.Warning);
            }
        }

        private void FinalizeUDPClient()
        {
            if (_UDPClient != null)
            {
                _UDPClient.Close();
                _UDPClientConnected = false;
            }
        }

        private void SendTraceRecordUDPClient(string traceRecordString)
        {
            try
            {
                if (_UDPClientConnected)
                {
                    byte[] byteMessage = Encoding.UTF8.GetBytes(traceRecordString);
                    // Uses the endpoint fixed by Connect; a failed send is swallowed and drops
                    // only that record.
                    _UDPClient.Send(byteMessage, byteMessage.Length);
                }
            }
            catch { }
        }

        private void InitializeBackground()
        {
            try
            {
                _bufferOut = new Queue<string>();
                _eventNewItemBuffer = new AutoResetEvent(false);

                // Registers Close for application thread exit so queued records are flushed;
                // FinalizeBackground removes the handler again.
                Application.ThreadExit += new EventHandler(Application_ApplicationExit);
                _threadBackground = new Thread(new ThreadStart(ThreadBackground));
                _threadBackground.Priority = ThreadPriority.Lowest;
                _threadBackground.IsBackground = true;
                _threadBackground.Start();
            }
            catch (Exception ex)
            {
                LogHelper.PublishCoreEvent("Não foi possível iniciar FileTraceListener: " +
                                           ex.Message, EventLogEntryType.Warning);
            }
        }

        private void FinalizeBackground()
        {
            // The sender is stopped between records, not aborted in the middle of one.
            if (_threadBackground != null) 
            {
                _closingBackground = true;
                _eventNewItemBuffer.Set();
                // Set wakes the sender, which sees the flag after WaitOne and leaves its loop;
                // Join waits for it, so the drain below is the only reader of the queue.
                _threadBackground.Join();
            }

            SendRecordsBufferBackground();
            Application.ThreadExit -= new EventHandler(Application_ApplicationExit);
        }

        private void ThreadBackground()
        {
            // The flag is checked after each wake-up, so records enqueued alongside the closing
            // signal are left for the drain in FinalizeBackground.
            while (_eventNewItemBuffer.WaitOne() && !_closingBackground)
            {
                SendRecordsBufferBackground();
            }
        }

        private void AddRecordBufferBackground(string sendRecordString)
        {
            lock (_bufferOut)
            {
                _bufferOut.Enqueue(sendRecordString);
            }
            _eventNewItemBuffer.Set();
        }

        /// <summary>
        /// Dequeues one record at a time under the lock and sends it outside, so writers can keep
        /// enqueuing during a slow send; stops when the queue is empty.
        /// </summary>
        private void SendRecordsBufferBackground()
        {
            while (true)
            {
                string message;
                lock (_bufferOut)
                {
                    if (_bufferOut.Count < 1) break;

                    message = _bufferOut.Dequeue();
                }
                SendTraceRecordUDPClient(message);
            }
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Initialize and Atributes

        #region Private

        private object _sync = new object();
        private bool _initializedAttributes;

        private void EnsureInitializeListener()
        {
            if (!_initializedAttributes)
            {
                lock (_sync)
                {
                    if (!_initializedAttributes)
                    {
                        InitializeAttributes();
                        InitializeUDPClient();
                        if (_sendBackground)
                            InitializeBackground();
                        // Set before the first WriteLine so that call, which re-enters
                        // EnsureInitializeListener, skips initialization instead of repeating it.
                        _initializedAttributes = true;

                        // imprimir primeira linha do Trace
                        WriteLine(TraceListenerUtil.TraceInitializeMessage);
                    }
                }
            }
        }
        #endregion

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Close does the flushing and socket release, so disposing without closing first still
            // sends queued records.
            Close();
            base.Dispose(disposing);
        }
    }
}
