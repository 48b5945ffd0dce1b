/*
 * Drives push servers end to end with one script, RunPush. The test class itself is the deal: it
 * records each note's text and throws for "bad". MSMQ is run through the factory and through a
 * PushServerThread built from a connection string. Redis is run through the factory after its list
 * is cleared. A server pointed at a host with no Redis must report the failure through OnError.
 */
using Raldatro.Framework.Configuration;
using System;
using System.Collections.Concurrent;
using System.Threading;
using Xunit;

namespace Raldatro.Framework.Queuing.Tests
{
    public class PushTests : IPushDeal<Note>
    {
        private ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        void IPushDeal<Note>.Execute(Note data)
        {
            // Throws before recording, so the failure reaches OnError and "bad" never appears in
            // Received.
            if (data.Text == "bad") throw new InvalidOperationException(data.Text);
            this.Received.Enqueue(data.Text);
        }

        /// <summary>
        /// Send in order, SendFirst ahead of what waits, a deal's exception to OnError, HasData,
        /// and no delivery after Stop, also while it waits with no Timeover.
        /// </summary>
        private void RunPush(IPushServer server, IPushClient client)
        {
            var errors = new ConcurrentQueue<Exception>();
            server.OnError += errors.Enqueue;
            server.Register(this);
            server.Timeover = 100;
            // Checked before any send, so the later true comes from the four sends below.
            Assert.False(server.HasData());
            client.Send(new Note { Text = "a" });
            client.Send(new Note { Text = "bad" });
            client.Send(new Note { Text = "b" });
            // Sent last but expected first: the server is not started yet, so "a", "bad" and "b"
            // still wait and SendFirst can go ahead of them.
            client.SendFirst(new Note { Text = "first" });
            Assert.True(server.HasData());
            server.Start();
            // Three, not four, because "bad" throws before it is recorded.
            Assert.True(SpinWait.SpinUntil(() => this.Received.Count == 3, 10000));
            Assert.Equal(new[] { "first", "a", "b" }, this.Received);
            Assert.IsType<InvalidOperationException>(Assert.Single(errors));
            Assert.False(server.HasData());
            // No Timeover from here on, so the Stop below must end a wait that has no time limit.
            server.Timeover = 0;
            Thread.Sleep(1500);
            server.Stop();
            Thread.Sleep(1500);
            // Sent after Stop: it must stay undelivered, leaving the count at three and HasData
            // true.
            client.Send(new Note { Text = "late" });
            Thread.Sleep(1500);
            Assert.Equal(3, this.Received.Count);
            Assert.True(server.HasData());
        }

        [Fact]
        public void MsmqPushServer()
        {
            this.RunPush(Factory.CreateServer("msmq-push", Factory.PushDriver.Msmq), Factory.CreateClient("msmq-push", Factory.PushDriver.Msmq));
        }

        [Fact]
        public void MsmqPushServerThread()
        {
            this.RunPush(new Msmq.PushServerThread(Config.GetConnectionString("msmq-thread", 0)), Factory.CreateClient("msmq-thread", Factory.PushDriver.Msmq));
        }

        [Fact]
        public void RedisPushServer()
        {
            // Deletes the list left from earlier runs so the first HasData check sees an empty
            // queue.
            new FreeRedis.RedisClient("127.0.0.1:6379").Del("Queue:redis-push");
            this.RunPush(Factory.CreateServer("redis-push", Factory.PushDriver.Redis), Factory.CreateClient("redis-push", Factory.PushDriver.Redis));
            // no Redis at redis-down's port: the failed pop goes to OnError
            var down = Factory.CreateServer("redis-down", Factory.PushDriver.Redis);
            var errors = new ConcurrentQueue<Exception>();
            down.OnError += errors.Enqueue;
            down.Start();
            Assert.True(SpinWait.SpinUntil(() => !errors.IsEmpty, 10000));
            down.Stop();
        }
    }
}
