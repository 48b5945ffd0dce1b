/*
 * Consumes the Redis list "Queue:{name}" on a dedicated thread. Each PushData envelope is
 * unwrapped and its body dispatched to the handlers registered for its type name. Start sets the
 * running flag and spawns the loop. Stop only clears the flag, and the loop exits once its current
 * pop returns, within one timeout period.
 */
using Raldatro.Framework.Configuration;
using ServiceStack.Redis;
using ServiceStack.Text;
using System;
using System.Threading;

namespace Raldatro.Framework.Queuing.Redis
{
    public class PushServer : IPushServer
    {
        public event Action<Exception> OnError;
        private string Key { get; set; }
        private PooledRedisClientManager ClientManager { get; set; }
        private DealerSet Dealers { get; set; }
        private Thread InnerRunner { get; set; }
        private bool IsStart { get; set; }
        public int Timeover { get; set; }
        public PushServer(ConnectionString connectionString)
        {
            if (connectionString == null) throw new ArgumentNullException("connectionString");
            this.Dealers = new DealerSet();
            this.ClientManager = Config.Instance.GetManager(connectionString);
            this.Key = string.Format("Queue:{0}", connectionString.Name);
        }
        private void Execute()
        {
            // Each pass takes a fresh pooled client. The pop times out, so IsStart is rechecked at
            // least once per timeout.
            while (this.IsStart)
            {
                using (IRedisClient client = ClientManager.GetClient())
                {
                    try
                    {
                        TimeSpan timeout = TimeSpan.FromSeconds(1);
                        // Timeover is in milliseconds, and zero or a negative value keeps the
                        // one-second default. For example, Timeover 250 waits 250 ms.
                        if (Timeover > 0) timeout = TimeSpan.FromMilliseconds(Timeover);
                        var obj = client.BlockingPopItemFromList(this.Key, timeout);
                        if (obj == null)
                        {
                            // Continue still disposes the client, because it leaves the using
                            // block.
                            continue;
                        }
                        var pushData = JsonSerializer.DeserializeFromString<PushData>(obj);
                        // Envelopes whose type has no registered handler are discarded by
                        // DealerSet.
                        this.Dealers.Execute(pushData.Body, pushData.Type);
                    }
                    catch (Exception err)
                    {
                        // Without an OnError subscriber, the exception escapes the loop thread.
                        // With one, the error is reported and the loop keeps going.
                        if (this.OnError == null) throw;
                        this.OnError(err);
                    }
                }
            }
        }
        public void Start()
        {
            this.IsStart = true;
            // Each Start call creates a new thread, so calling it twice runs two loops over the
            // same list.
            this.InnerRunner = new Thread(Execute);
            this.InnerRunner.Start();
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
            using (IRedisClient client = ClientManager.GetClient())
            {
                // Checks the same list the loop pops from, so it reports messages still waiting.
                return client.GetListCount(this.Key) > 0;
            }
        }
    }
}
