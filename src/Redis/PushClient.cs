/*
 * Publishes typed messages to the Redis list "Queue:{name}". Each message is a JSON PushData
 * envelope holding the type's full name and the item's JSON, which the Redis PushServer unwraps
 * and dispatches. The pool comes from the shared Config cache, keyed by connection-string name.
 */
using Raldatro.Framework.Configuration;
using ServiceStack.Redis;
using System;

namespace Raldatro.Framework.Queuing.Redis
{
    public class PushClient : IPushClient
    {
        private string Key { get; set; }
        private PooledRedisClientManager ClientManager { get; set; }
        public PushClient(ConnectionString connectionString)
        {
            if (connectionString == null) throw new ArgumentNullException("connectionString");
            this.ClientManager = Config.Instance.GetManager(connectionString);
            this.Key = string.Format("Queue:{0}", connectionString.Name);
        }

        public void Send<T>(T item)
        {
            // Null items are dropped without error.
            if (item == null) return;
            var data = new PushData();
            data.Type = typeof(T).FullName;
            data.Body = ServiceStack.Text.JsonSerializer.SerializeToString(item);
            using (IRedisClient client = ClientManager.GetClient())
            {
                // Prepending puts the item at the left end, while the server's blocking pop takes
                // from the right end. Normal sends are therefore consumed first-in, first-out.
                client.PrependItemToList(this.Key, ServiceStack.Text.JsonSerializer.SerializeToString(data));
            }
        }

        public void SendFirst<T>(T item)
        {
            if (item == null) return;
            var data = new PushData();
            data.Type = typeof(T).FullName;
            data.Body = ServiceStack.Text.JsonSerializer.SerializeToString(item);
            using (IRedisClient client = ClientManager.GetClient())
            {
                // Pushing to the right end places the item where the next blocking pop takes it,
                // so it is consumed before everything already waiting.
                client.PushItemToList(this.Key, ServiceStack.Text.JsonSerializer.SerializeToString(data));
            }
        }
    }
}
