/*
 * Backs IQueue with one static ConcurrentQueue per closed type T. Every InProcessQueue<T> in the
 * process therefore reads and writes the same items, first in, first out.
 */
using System.Collections.Concurrent;

namespace Raldatro.Framework.Queuing
{
    /// <summary>
    /// 进程内队列：同一类型的所有实例共用一个先进先出的存储
    /// </summary>
    public class InProcessQueue<T> : IQueue<T>
    {
        private static ConcurrentQueue<T> Items { get; } = new ConcurrentQueue<T>();
        public bool TryDequeue(out T item)
        {
            return Items.TryDequeue(out item);
        }

        public void Enqueue(T item)
        {
            Items.Enqueue(item);
        }

        public long Length()
        {
            // A snapshot only; other threads can change the count right after it is read.
            return Items.Count;
        }
    }
}
