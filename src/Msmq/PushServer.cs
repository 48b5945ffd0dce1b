using Raldatro.Framework.Configuration;
using System;
using System.Messaging;

namespace Raldatro.Framework.Queuing.Msmq
{
    public class PushServer : IPushServer
    {
        public event Action<Exception> OnError;
        private MessageQueue MQ { get; set; }
        private bool IsStart { get; set; }
        private DealerSet Dealers { get; set; }
        public int Timeover { get; set; }
        public PushServer(ConnectionString connectionString)
        {
            this.Dealers = new DealerSet();
            var origin = connectionString.DataSource.Origin;
            if (origin.ToLower().IndexOf("formatname:direct") == -1 && !MessageQueue.Exists(origin))
            {
                MessageQueue.Create(origin);
            }
            MQ = new MessageQueue(origin);
            MQ.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
            // Each completed receive calls Continue, which posts the next BeginReceive, so only
            // one receive is outstanding at a time.
            MQ.ReceiveCompleted += MQ_ReceiveCompleted;
        }
        private void Continue()
        {
            // After Stop, the pending receive still completes, but no new one is posted.
            if (!IsStart) return;
            if (Timeover > 0)
            {
                // The receive window is Timeover milliseconds, or one second when Timeover is zero
                // or less.
                MQ.BeginReceive(TimeSpan.FromMilliseconds(Timeover));
            }
            else
            {
                MQ.BeginReceive(TimeSpan.FromSeconds(1));
            }
        }
        private void MQ_ReceiveCompleted(object sender, ReceiveCompletedEventArgs e)
        {
            Message msg;
            try
            {
                msg = e.Message;
            }
            catch (MessageQueueException exe)
            {
                // A timeout only means the window passed with no message; any other queue error is
                // rethrown.
                if (exe.MessageQueueErrorCode != MessageQueueErrorCode.IOTimeout) throw;
                this.Continue();
                return;
            }
            // A body that does not parse throws here, outside the try, so OnError does not see it.
            var body = MessageBody.Parse(msg.Body as string);
            try
            {
                this.Dealers.Execute(body.Content, body.ContentType);
            }
            catch (Exception err)
            {
                // Handler errors are rethrown when no OnError subscriber exists.
                if (this.OnError == null) throw;
                this.OnError(err);
            }
            this.Continue();
        }
        public void Start()
        {
            this.IsStart = true;
            this.Continue();
        }
        public void Stop()
        {
            this.IsStart = false;
        }
        public void Register<TData>(IPushDeal<TData> deal)
        {
            this.Dealers.Bind(deal);
        }
        /// <summary>
        /// Waits up to one second for a message; any queue error counts as no data.
        /// </summary>
        public bool HasData()
        {
            try
            {
                this.MQ.Peek(new TimeSpan(0, 0, 1));
                return true;
            }
            catch (MessageQueueException)
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Same protocol as PushServer, but receives synchronously on a dedicated thread.
    /// </summary>
    public class PushServerThread : IPushServer
    {
        public event Action<Exception> OnError;
        private MessageQueue MQ { get; set; }
        private DealerSet Dealers { get; set; }
        private System.Threading.Thread InnerRunner { get; set; }
        private bool IsStart { get; set; }
        public int Timeover { get; set; }
        public PushServerThread(ConnectionString connectionString)
        {
            this.Dealers = new DealerSet();
            var origin = connectionString.DataSource.Origin;
            if (origin.ToLower().IndexOf("formatname:direct") == -1 && !MessageQueue.Exists(origin))
            {
                MessageQueue.Create(origin);
            }
            MQ = new MessageQueue(origin);
            MQ.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
        }
        private void Execute()
        {
            // Stop takes effect only after the current Receive returns, up to Timeover
            // milliseconds later.
            while (this.IsStart)
            {
                Message msg = null;
                try
                {
                    msg = MQ.Receive(TimeSpan.FromMilliseconds(Timeover > 0 ? Timeover : 1000));
                }
                catch (MessageQueueException exe)
                {
                    // A timeout just restarts the loop; other queue errors end the thread.
                    if (exe.MessageQueueErrorCode != MessageQueueErrorCode.IOTimeout) throw;
                    continue;
                }
                var body = MessageBody.Parse(msg.Body as string);
                try
                {
                    this.Dealers.Execute(body.Content, body.ContentType);
                }
                catch (Exception err)
                {
                    if (this.OnError == null) throw;
                    this.OnError(err);
                }
            }
        }
        public void Start()
        {
            this.IsStart = true;
            // Each Start creates a new thread.
            InnerRunner = new System.Threading.Thread(Execute);
            InnerRunner.Start();
        }
        public void Stop()
        {
            this.IsStart = false;
        }
        public void Register<TData>(IPushDeal<TData> deal)
        {
            this.Dealers.Bind(deal);
        }
        public bool HasData()
        {
            try
            {
                this.MQ.Peek(new TimeSpan(0, 0, 1));
                return true;
            }
            catch (MessageQueueException)
            {
                return false;
            }
        }
    }
}
