/*
 * Forwards trace messages to a remote trace server through a TraceRemotingClient. The constructor
 * connects once. On success it creates a queue, an auto-reset event and a low-priority background
 * thread. WriteLine then only formats, enqueues and signals, while that thread drains the queue
 * and sends each record. On application thread exit or Dispose the sender is stopped and what is
 * left in the queue is sent from the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JalvaTec.Core.Diagnostics.TraceManager.Remoting;
using System.Threading;
using JalvaTec.Core.Logs;
using System.Reflection;
using System.Windows.Forms;

namespace JalvaTec.Core.Diagnostics.TraceListeners
{
    /// <summary>
    /// TraceListener que envia todas as mensagens de TRACE para uma aplicação rodando como remoting.
    /// </summary>
    public class RemotingTraceListener : TraceListener
    {
        /// <summary>
        /// Identifica a porta padrão que o listener tentará acessar.
        /// </summary>
        public const int DefaultPortListen = 25010;

        private string _serverAddress;

        /// <summary>
        /// Created only when the connection succeeds; it is also the lock shared by writers and the
        /// sender, so every access goes through lock(_bufferOut).
        /// </summary>
        private Queue<string> _bufferOut;
        private EventWaitHandle _eventNewItemBuffer;

        /// <summary>
        /// Takes the result of Connect and is cleared in Dispose; it guards every use of the queue
        /// and event, which stay null when the connection failed.
        /// </summary>
        private bool _profilerServerConnected;
        private TraceRemotingClient _profilerClient;
        private Thread threadSend;

        /// <summary>
        /// Cria uma nova instancia de RemotingTraceListener conectado no servidor passado.
        /// <remarks>
        /// Por padrão este listener enviar as mensagens para porta 25010.
        /// </remarks>
        /// </summary>
        /// <param name="serverAddress">Servidor que recebera o remoting.</param>
        public RemotingTraceListener(string serverAddress)
            : base()
        {
            _serverAddress = serverAddress;

            InitializeSendProfilerBackground();
        }

        /// <summary>
        /// Cria uma nova instancia de RemotingTraceListener conectado no servidor local.
        /// </summary>
        public RemotingTraceListener()
            : base()
        {
            _serverAddress = "localhost";

            InitializeSendProfilerBackground();
        }

        #region Overrides

        public override void Write(string message)
        {
            WriteLine(message);
        }

        public override void WriteLine(string message)
        {
            // Messages are dropped silently when the initial connection failed or after Dispose.
            if (_profilerServerConnected)
            {
                lock (_bufferOut)
                {
                    _bufferOut.Enqueue(TraceListenerUtil.GetFormatedMessage(message, true));
                }
                // Signalled outside the lock; several Sets before the sender wakes collapse into
                // one wake-up, which is enough because the sender drains the whole queue each
                // time.
                _eventNewItemBuffer.Set();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (_profilerServerConnected)
            {
                if (threadSend != null) threadSend.Abort();

                SendRecordBuffer();
                // Cleared after the drain so later WriteLine calls stop enqueuing and a second
                // Dispose skips this block.
                _profilerServerConnected = false;
                Application.ThreadExit -= new EventHandler(Application_ApplicationExit);
            }
            base.Dispose(disposing);
        }

        #region Inner methods

        private void InitializeSendProfilerBackground()
        {
            try
            {
                _profilerClient = new TraceRemotingClient();
                // Assignment inside the condition: the flag takes the Connect result, and nothing
                // else is set up when it is false.
                if (_profilerServerConnected = _profilerClient.Connect(_serverAddress))
                {
                    _bufferOut = new Queue<string>();
                    _eventNewItemBuffer = new AutoResetEvent(false);

                    Application.ThreadExit += new EventHandler(Application_ApplicationExit);
                    threadSend = new Thread(new ThreadStart(ThreadSendProfiler));
                    threadSend.Priority = ThreadPriority.Lowest;
                    threadSend.IsBackground = true;
                    threadSend.Start();

                    // Enqueued like any message since the flag is already true, so it becomes the
                    // first record the server receives.
                    WriteLine(TraceListenerUtil.TraceInitializeMessage);
                }
            }
            catch (Exception ex)
            {
                LogHelper.PublishCoreEvent("Não foi possível iniciar FileTraceListener: " +
                                           ex.Message, EventLogEntryType.Warning);
            }
        }

        private void ThreadSendProfiler()
        {
            // WaitOne blocks until a writer signals and then returns true, so this loop only ends
            // when the thread is aborted.
            while (_eventNewItemBuffer.WaitOne())
            {
                SendRecordBuffer();
            }
        }

        private void SendRecordBuffer()
        {
            while (true)
            {
                string message;
                lock (_bufferOut)
                {
                    // Checks and dequeues under the lock but sends outside it, so writers are not
                    // held up by the remote call.
                    if (_bufferOut.Count < 1) break;

                    message = _bufferOut.Dequeue();
                }

                _profilerClient.WriteRecord(message);
            }
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            try
            {
                Dispose(true);
            }
            catch { }
        }

        #endregion
    }
}
