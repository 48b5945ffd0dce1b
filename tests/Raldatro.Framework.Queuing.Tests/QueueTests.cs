/*
 * Checks how queues are chosen and how they behave. One marker subclass of Note per provider gives
 * each its own connection string. RunQueue checks that two queues from Factory.Create share
 * storage, keep order and report length. The file also checks the connection string lookup rules
 * and the message body format of type name plus JSON.
 */
using Raldatro.Framework.Configuration;
using Raldatro.Framework.Queuing.Msmq;
using System;
using System.Linq;
using Xunit;

namespace Raldatro.Framework.Queuing.Tests
{
    public class Note
    {
        public string Text { get; set; }
    }
    /// <summary>
    /// Has no connection string of its own; the first test below expects an in-process queue for
    /// it.
    /// </summary>
    public class LocalNote : Note { }
    public class MsmqNote : Note { }
    public class RedisNote : Note { }

    public class QueueTests
    {
        /// <summary>
        /// What one Factory.Create&lt;T&gt;() enqueues, the next one dequeues, first in first out.
        /// </summary>
        private static void RunQueue<T>(IQueue<T> writer, IQueue<T> reader, long length) where T : Note, new()
        {
            // Drains what earlier runs left, so the length and order checks see only the two items
            // added here.
            while (reader.TryDequeue(out _)) { }
            writer.Enqueue(new T { Text = "a" });
            writer.Enqueue(new T { Text = "b" });
            // The caller passes the expected length because providers count differently: Redis
            // reports 2, while MSMQ reports 1.
            Assert.Equal(length, reader.Length());
            Assert.True(reader.TryDequeue(out var first));
            Assert.True(reader.TryDequeue(out var second));
            // Concatenated so one assertion checks both the contents and the order "a" then "b".
            Assert.Equal("ab", first.Text + second.Text);
            Assert.False(reader.TryDequeue(out _));
            Assert.Equal(0, reader.Length());
        }

        [Fact]
        public void InProcessQueueWhenNoProviderIsConfigured()
        {
            // Writer and reader are separate instances that see each other's items only because
            // the store is static per type.
            RunQueue(Assert.IsType<InProcessQueue<LocalNote>>(Factory.Create<LocalNote>()), Factory.Create<LocalNote>(), 2);
        }

        [Fact]
        public void MsmqQueueByConfiguration()
        {
            // Msmq.Queue.Length only peeks: 1 while any message waits
            RunQueue(Assert.IsType<Msmq.Queue<MsmqNote>>(Factory.Create<MsmqNote>()), Factory.Create<MsmqNote>(), 1);
            // a direct format name, as the push classes take, is opened without the existence check
            new Msmq.Queue<MsmqNote>(Config.GetConnectionString("msmq-thread", 0));
        }

        [Fact]
        public void RedisQueueByConfiguration()
        {
            // A Redis list holds both items, so its length is the full count of 2.
            RunQueue(Assert.IsType<Redis.Queue<RedisNote>>(Factory.Create<RedisNote>()), Factory.Create<RedisNote>(), 2);
        }

        [Fact]
        public void ConnectionStringRules()
        {
            // MsmqNote is found by its type's full name before the "Queue" category is tried.
            Assert.Equal("msmq", Config.GetConnectionString(ConnectionStringCategory.Queue, typeof(MsmqNote), 0).ProviderName);
            var fallback = Config.GetConnectionString(ConnectionStringCategory.Queue, typeof(LocalNote), 6379);
            Assert.Equal("Queue", fallback.Name);
            Assert.Equal(new[] { "localhost:6379", "127.0.0.1:7000" }, fallback.DataSource.ToArray());
            // With port 0 the same entry leaves "localhost" bare.
            Assert.Equal(new[] { "localhost", "127.0.0.1:7000" }, Config.GetConnectionString("Queue", 0).DataSource.ToArray());
            Assert.Null(Config.GetConnectionString("unknown", 0));
        }

        [Fact]
        public void MessageBodyKeepsTypeAndJson()
        {
            var note = new Note { Text = "a,b" };
            // The round trip keeps the type's full name as ContentType and the JSON as Content;
            // the comma inside the text survives parsing.
            var body = MessageBody.Parse(MessageBody.Serialize(note));
            Assert.Equal(typeof(Note).FullName, body.ContentType);
            Assert.Equal("{\"Text\":\"a,b\"}", body.Content);
            // Text without the separator is rejected with FormatException instead of producing a
            // body.
            Assert.Throws<FormatException>(() => MessageBody.Parse("no separator"));
        }
    }
}
