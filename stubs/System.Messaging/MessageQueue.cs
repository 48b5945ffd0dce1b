// Stand-in for Windows Message Queuing (System.Messaging), which .NET 10 lacks: a queue server
// inside this process, with only the members that src/Msmq/ calls.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace System.Messaging
{
    public class MessageQueue
    {
        private static ConcurrentDictionary<string, List<Message>> Queues { get; } = new ConcurrentDictionary<string, List<Message>>(StringComparer.OrdinalIgnoreCase);
        private List<Message> Messages { get; set; }
        public XmlMessageFormatter Formatter { get; set; }
        public event EventHandler<ReceiveCompletedEventArgs> ReceiveCompleted;
        public MessageQueue(string path)
        {
            // Keyed by the text as given, so a format name and the path of the same queue get
            // separate lists here; MSMQ resolves both to one queue.
            this.Messages = Queues.GetOrAdd(path, key => new List<Message>());
        }
        /// <summary>
        /// As in MSMQ, a format name cannot be looked up.
        /// </summary>
        public static bool Exists(string path)
        {
            if (path.StartsWith("FormatName:", StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException("Exists takes a path, not a format name: " + path);
            return Queues.ContainsKey(path);
        }
        public static MessageQueue Create(string path)
        {
            return new MessageQueue(path);
        }
        /// <summary>
        /// Highest priority first, first in first out within one priority.
        /// </summary>
        public void Send(object body)
        {
            var message = body as Message ?? new Message { Body = body };
            lock (this.Messages)
            {
                var index = this.Messages.FindIndex(item => item.Priority < message.Priority);
                this.Messages.Insert(index == -1 ? this.Messages.Count : index, message);
                Monitor.PulseAll(this.Messages);
            }
        }
        public Message Receive()
        {
            return this.Take(Timeout.InfiniteTimeSpan, true);
        }
        public Message Receive(TimeSpan timeout)
        {
            return this.Take(timeout, true);
        }
        public Message Peek(TimeSpan timeout)
        {
            return this.Take(timeout, false);
        }
        public IAsyncResult BeginReceive()
        {
            return this.BeginReceive(Timeout.InfiniteTimeSpan);
        }
        /// <summary>
        /// Returns at once; ReceiveCompleted is raised once, on another thread, when the receive ends.
        /// </summary>
        public IAsyncResult BeginReceive(TimeSpan timeout)
        {
            var receive = Task.Run(() => this.Receive(timeout));
            receive.ContinueWith(done => this.ReceiveCompleted?.Invoke(this, new ReceiveCompletedEventArgs(done)));
            return receive;
        }
        private Message Take(TimeSpan timeout, bool remove)
        {
            var watch = Stopwatch.StartNew();
            lock (this.Messages)
            {
                while (this.Messages.Count == 0)
                {
                    var left = timeout == Timeout.InfiniteTimeSpan ? timeout : timeout - watch.Elapsed;
                    if (timeout != Timeout.InfiniteTimeSpan && left <= TimeSpan.Zero)
                    {
                        throw new MessageQueueException(MessageQueueErrorCode.IOTimeout);
                    }
                    Monitor.Wait(this.Messages, left);
                }
                var message = this.Messages[0];
                if (remove) this.Messages.RemoveAt(0);
                return message;
            }
        }
    }
    public class ReceiveCompletedEventArgs : EventArgs
    {
        private Task<Message> Receive { get; set; }
        internal ReceiveCompletedEventArgs(Task<Message> receive)
        {
            this.Receive = receive;
        }
        /// <summary>
        /// The received message; throws the receive's MessageQueueException when it timed out.
        /// </summary>
        public Message Message
        {
            get { return this.Receive.GetAwaiter().GetResult(); }
        }
    }
}
