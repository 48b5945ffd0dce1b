// Stand-in for Windows Message Queuing (System.Messaging), which .NET 10 lacks: the message types
// that src/Msmq/ uses. Bodies stay objects inside the process, so the formatter has nothing to do.
namespace System.Messaging
{
    public class Message
    {
        public object Body { get; set; }
        public MessagePriority Priority { get; set; }
    }
    public enum MessagePriority
    {
        Normal, Highest
    }
    public class XmlMessageFormatter
    {
        /// <summary>
        /// targetTypes is ignored; System.Messaging deserializes XML with them.
        /// </summary>
        public XmlMessageFormatter(Type[] targetTypes)
        {
        }
    }
    public enum MessageQueueErrorCode
    {
        IOTimeout
    }
    public class MessageQueueException : Exception
    {
        public MessageQueueErrorCode MessageQueueErrorCode { get; private set; }
        public MessageQueueException(MessageQueueErrorCode code) : base(code.ToString())
        {
            this.MessageQueueErrorCode = code;
        }
    }
}
