namespace Raldatro.Framework.Queuing.Redis
{
    /// <summary>
    /// Envelope stored in the Redis list: the type full name picks the handler, and Body is the
    /// JSON of the message.
    /// </summary>
    internal class PushData
    {
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 数据体
        /// </summary>
        public string Body { get; set; }
    }
}
