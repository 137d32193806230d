using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using JalvaTec.Core.Diagnostics.TraceListeners;

namespace JalvaTec.Core.Diagnostics.TraceManager.Remoting
{
    /// <summary>
    /// Hosted as a well-known singleton under "TraceProfilerURI"; every call is handed to the
    /// process-wide TraceRemotingServer.
    /// </summary>
    internal class TraceRemoting : MarshalByRefObject, ITraceRemoting
    {
        private TraceRemotingServer _profilerServer;
        internal TraceRemoting()
        {
            _profilerServer = TraceRemotingServer.Instance();
        }


        #region ITraceRemoting Members

        public void SendTraceRecord(string recordString)
        {
            // A malformed string makes the TraceRecord constructor throw
            // ArgumentOutOfRangeException, which travels back to the remote caller.
            TraceRecord traceRecord = new TraceRecord(recordString);
            _profilerServer.PushNewRecord(traceRecord);
        }

        /// <summary>
        /// Activator.GetObject only builds a proxy, so this round trip is what shows the server is
        /// reachable.
        /// </summary>
        public bool TestConnection()
        {
            return true;
        }



        #endregion
    }
    class TraceRemotingClient
    {

        private ITraceRemoting _remoteProfiler;
        private bool _connected;

        /// <summary>
        /// Cria conexão com servidor remoto para recepção de trace
        /// </summary>
        /// <param name="serverAddress">
        /// Endereço do servidor no formato host:porta ou host como a porta pre-definida (25010)
        /// <example>
        /// localhost
        /// localhost:25010
        /// </example>
        /// </param>
        /// <returns>
        /// True caso a conexão seja válida, caso contrário false.
        /// </returns>
        internal bool Connect(string serverAddress)
        {
            try
            {
                string servidorRemoto;
                // A colon after the first character marks a host:port address. "localhost:25010"
                // is used as given, while "localhost" gets the default listener port. The path
                // must match the URI registered in StartListen.
                if (serverAddress.IndexOf(':') > 0)
                    servidorRemoto = "tcp://" + serverAddress + "/TraceProfilerURI";
                else
                    servidorRemoto = "tcp://" + serverAddress + ":" + RemotingTraceListener.DefaultPortListen.ToString() + "/TraceProfilerURI";

                _remoteProfiler = (ITraceRemoting)Activator.GetObject(typeof(ITraceRemoting), servidorRemoto);
                _connected = _remoteProfiler.TestConnection();

            }
            catch (Exception ex)
            {
                // Failures, including a null address, are logged as a warning and reported as
                // false rather than thrown.
                _connected = false;
                Logs.LogHelper.PublishCoreEvent("Não foi possível iniciar TraceProfilerClient, é possível que o endereço do servidor esteja informado incorretamente ou não esteja iniciado. Detalhes: " + ex.Message, EventLogEntryType.Warning);
            }

            return _connected;
        }
        /// <summary>
        /// Grava registro de trace no servidor remoto.
        /// </summary>
        /// <param name="recordString">
        /// Registro do trace.
        /// </param>
        internal void WriteRecord(string recordString)
        {
            // While not connected, and on any send failure, the record is discarded; nothing
            // reconnects.
            if (_connected)
            {
                try
                {
                    _remoteProfiler.SendTraceRecord(recordString);
                }
                catch { }
            }
        }
    }
    public class TraceRemotingServer
    {
        private static TraceRemotingServer _currentTraceProfilerServer;
        private int _portListen;

        /// <summary>
        /// Obtém ou define a porta utilizada pelo socket.
        /// </summary>
        /// <value>
        /// Porta utilizada pelo socket.
        /// </value>
        public int PortListen
        {
            get { return _portListen; }
            set { _portListen = value; }
        }

        /// <summary>
        /// Retorna a instância da classe (Singleton)
        /// </summary>
        /// <returns></returns>
        public static TraceRemotingServer Instance()
        {
            // The lock stops concurrent first calls from creating two instances. The public
            // constructor can still create others, but only this instance receives remote records.
            lock (_sync)
            {
                if (_currentTraceProfilerServer == null)
                    _currentTraceProfilerServer = new TraceRemotingServer();
            }
            return _currentTraceProfilerServer;
        }

        public TraceRemotingServer()
        {
            _portListen = RemotingTraceListener.DefaultPortListen;
        }
        private static object _sync = new Object();

        public class NewRecordEventArgs : EventArgs
        {
            private TraceRecord _record;
            /// <summary>
            /// Obtém ou define o <see cref="TraceRecord"/> recebido via Remoting
            /// </summary>
            /// <value>
            /// <see cref="TraceRecord"/> recebido via Remoting.
            /// </value>
            public TraceRecord Record
            {
                get { return _record; }
                set { _record = value; }
            }
        }

        /// <summary>
        /// Delegate para manipulador do evento de disparado ao receber novo registro de trace
        /// </summary>
        public delegate void NewRecordHandler(object sender, NewRecordEventArgs e);

        /// <summary>
        /// Disparado ao receber novo registro de trace
        /// </summary>
        public event NewRecordHandler NewRecord;

        private void OnNewRecord(TraceRecord record)
        {
            // Handlers run synchronously on the thread that calls PushNewRecord. For remote
            // records, that is the thread serving the remoting call.
            if (NewRecord != null)
            {
                var args = new NewRecordEventArgs();
                args.Record = record;
                NewRecord(this, args);
            }
        }


        public void PushNewRecord(TraceRecord record)
        {
            OnNewRecord(record);
        }


        /// <summary>
        /// Inicia a escuta para obtenção de novos registros de trace.
        /// </summary>
        public void StartListen()
        {
            // Set PortListen before calling. This registers a process-wide channel and service, so
            // call it once per process.
            var canal = new TcpChannel(_portListen);
            ChannelServices.RegisterChannel(canal,false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(TraceRemoting), "TraceProfilerURI", WellKnownObjectMode.Singleton);
        }

    }
}
