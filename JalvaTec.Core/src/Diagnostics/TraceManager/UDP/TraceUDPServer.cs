using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using JalvaTec.Core.Logs;
using JalvaTec.Core.Diagnostics.TraceListeners;

namespace JalvaTec.Core.Diagnostics.TraceManager.UDP
{
    public class TraceUDPServer : IDisposable
    {
        public class NewRecordEventArgs : EventArgs
        {
            private TraceRecord _record;
            /// <summary>
            /// Obtém ou define o <see cref="TraceRecord"/> recebido via UDP
            /// </summary>
            /// <value>
            /// <see cref="TraceRecord"/> recebido via UDP.
            /// </value>
            public TraceRecord Record
            {
                get { return _record; }
                set { _record = value; }
            }
        }
        public delegate void NewRecordHandler(TraceUDPServer sender, NewRecordEventArgs e);

        private int _portListen;
        private static TraceUDPServer _currentInstance;
        private static object _sync = new object();

        private System.Threading.Thread _threadListen;
        private UdpClient _udpListen;
        #region :: Properties ::
        /// <summary>
        /// Obtém ou define a porta de comunicação.
        /// </summary>
        /// <value>
        /// Porta utilizada na comunicação.
        /// </value>
        public int PortListen
        {
            get { return _portListen; }
            set { _portListen = value; }
        }
        #endregion

        public static TraceUDPServer Instance()
        {
            lock (_sync)
            {
                if (_currentInstance == null)
                    _currentInstance = new TraceUDPServer();
            }
            return _currentInstance;
        }

        public event NewRecordHandler NewRecord;

        private void OnNewRecord(TraceRecord record)
        {
            if (NewRecord != null)
            {
                var args = new NewRecordEventArgs();
                args.Record = record;
                NewRecord(this, args);
            }
        }

        public TraceUDPServer()
        {
            _portListen = UDPTraceListener.DefaultPortHost;
        }

        public TraceUDPServer(int portListen)
        {
            _portListen = portListen;
        }

        /// <summary>
        /// Inicia a escuta da porta UDP para obtenção dos registros de trace enviados.
        /// </summary>
        public void StartListen()
        {

            try
            {
                _udpListen = new UdpClient(_portListen);
                _threadListen = new Thread(ReadUDPTraceRecords);
                _threadListen.Priority = ThreadPriority.Highest;
                _threadListen.IsBackground = true;
                _threadListen.Start();
            }
            catch (Exception ex)
            {
                LogHelper.PublishCoreEvent(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Para a escuta da porta UDP.
        /// </summary>
        public void StopListen()
        {
            try
            {
                if (_threadListen != null)
                    _threadListen.Abort();

                if (_udpListen != null)
                    _udpListen.Close();
            }
            catch { }
        }

        /// <summary>
        /// Lê os registros UDP que chegam via rede e retorna a eventHandler
        /// </summary>
       private void ReadUDPTraceRecords()
        {
            try
            {
                // Variável separa endereços IP de origem dos dados recebidos.
                IPEndPoint ip = new IPEndPoint(IPAddress.Any, _portListen);

                while (true)
                {
                    //Lê a origem e o pacote de dados via udp

                    byte[] arrayUdp = _udpListen.Receive(ref ip);

                    //converte o arraydata em TraceRecord e retorna a mensagem

                    try
                    {
                        OnNewRecord(new TraceRecord(Encoding.UTF8.GetString(arrayUdp, 0, arrayUdp.Length)));
                    }
                    catch { }
                }

            }
            catch { }
           

        }

        #region IDisposable Members

        public void Dispose()
        {
            this.StopListen();
        }


        #endregion


    }


}
