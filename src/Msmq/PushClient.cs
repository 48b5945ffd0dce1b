/*
 * Sends typed messages to an MSMQ queue as MessageBody strings, using an XML formatter that treats
 * bodies as plain strings. The constructor creates a missing queue path. SendFirst sets the
 * highest priority, so MSMQ delivers that message ahead of normal-priority ones.
 */
using Raldatro.Framework.Configuration;
using System;
using System.Messaging;

namespace Raldatro.Framework.Queuing.Msmq
{
    public class PushClient : IPushClient
    {
        private MessageQueue MQ { get; set; }
        public PushClient(ConnectionString connectionString)
        {
            var origin = connectionString.DataSource.Origin;
            // Direct format names cannot be checked with Exists or created, so only other paths
            // are created when missing.
            if (origin.ToLower().IndexOf("formatname:direct") == -1 && !MessageQueue.Exists(origin))
            {
                MessageQueue.Create(origin);
            }
            MQ = new MessageQueue(origin);
            MQ.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
        }
        public void Send<T>(T item)
        {
            // Null items raise an exception here, whereas the Redis client ignores them.
            if (item == null) throw new ArgumentNullException("item");
            var body = MessageBody.Serialize(item);
            MQ.Send(body);
        }
        public void SendFirst<T>(T item)
        {
            if (item == null) throw new ArgumentNullException("item");
            Message msg = new Message();
            msg.Body = MessageBody.Serialize(item);
            msg.Priority = MessagePriority.Highest;
            MQ.Send(msg);
        }
    }
}
