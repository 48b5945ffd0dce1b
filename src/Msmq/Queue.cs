/*
 * Implements IQueue<T> over one MSMQ queue and stores each item as bare JSON, without the type
 * prefix that MessageBody adds. The queue path comes from the connection string for T unless one
 * is passed in. A path that is not a direct format name is created when missing.
 */
using Raldatro.Framework.Configuration;
using ServiceStack.Text;
using System;
using System.Messaging;
using Config = Raldatro.Framework.Configuration.Config;

namespace Raldatro.Framework.Queuing.Msmq
{
    public class Queue<T> : IQueue<T>
    {
        private MessageQueue MQ { get; set; }
        public Queue() : this(Config.GetConnectionString(ConnectionStringCategory.Queue, typeof(T), 0)) { }
        public Queue(ConnectionString connectionString)
        {
            var origin = connectionString.DataSource.Origin;
            if (origin.ToLower().IndexOf("formatname:direct") == -1 && !MessageQueue.Exists(origin))
            {
                MessageQueue.Create(origin);
            }
            MQ = new MessageQueue(origin);
            MQ.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
        }

        public bool TryDequeue(out T item)
        {
            Message msg = null;
            try
            {
                // Waits at most 100 ms. An IOTimeout means no message arrived and becomes a false
                // return. Any other MSMQ error is rethrown.
                msg = MQ.Receive(new TimeSpan(0, 0, 0, 0, 100));
            }
            catch (MessageQueueException exe)
            {
                if (exe.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout)
                {
                    item = default(T);
                    return false;
                }
                throw exe;
            }
            // The string cast relies on the string-only formatter set in the constructor.
            item = JsonSerializer.DeserializeFromString<T>((string)msg.Body);
            return true;
        }

        public void Enqueue(T item)
        {
            // Null items are ignored without error.
            if (item == null) return;
            MQ.Send(JsonSerializer.SerializeToString(item));
        }

        /// <summary>
        /// This does not count messages. It peeks for up to one second and returns 1 if any message
        /// is present, or 0 on any MSMQ exception, so it only works as an emptiness test.
        /// </summary>
        public long Length()
        {
            try
            {
                MQ.Peek(new TimeSpan(0, 0, 1));
                return 1;
            }
            catch (MessageQueueException)
            {
                return 0;
            }
        }
    }
}
