namespace Raldatro.Framework.Queuing
{
    /// <summary>
    /// Producer side of the push channel; pair it with an IPushServer of the same driver and
    /// configuration name.
    /// </summary>
    public interface IPushClient
    {
        /// <summary>
        /// 将消息推入队尾
        /// </summary>
        /// <typeparam name="T">推送的消息类型</typeparam>
        /// <param name="item">要推送的消息</param>
        void Send<T>(T item);
        /// <summary>
        /// 将消息推入队首
        /// </summary>
        /// <typeparam name="T">推送的消息类型</typeparam>
        /// <param name="item">要推送的消息</param>
        void SendFirst<T>(T item);
    }
}
