/*
 * The queue contract that the in-process, MSMQ and Redis queues implement: add, try to take, and
 * count.
 */
namespace Raldatro.Framework.Queuing
{
    public interface IQueue<T>
    {
        bool TryDequeue(out T item);
        void Enqueue(T item);
        long Length();
    }
}
