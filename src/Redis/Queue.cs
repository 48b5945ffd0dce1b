/*
 * Implements IQueue<T> as a Redis list named by T's full name, using ServiceStack's typed client.
 * The pool comes from the shared Config cache, keyed the same way. Enqueue appends to the end and
 * TryDequeue removes from the start, so items leave in first-in, first-out order.
 */
using Raldatro.Framework.Configuration;
using ServiceStack.Redis;

namespace Raldatro.Framework.Queuing.Redis
{
    public class Queue<T> : IQueue<T>
    {
        private PooledRedisClientManager ClientManager { get; set; }
        private string Name { get; set; }
        public Queue()
        {
            this.ClientManager = Config.Instance.GetManager(typeof(T));
            this.Name = typeof(T).FullName;
        }
        public bool TryDequeue(out T item)
        {
            using (IRedisClient client = ClientManager.GetClient())
            {
                item = client.GetTypedClient<T>().Lists[this.Name].RemoveStart();
            }
            // Success is judged by the removed item being non-null.
            return item != null;
        }

        public void Enqueue(T item)
        {
            using (IRedisClient client = ClientManager.GetClient())
            {
                var items = client.GetTypedClient<T>();
                items.AddItemToList(items.Lists[this.Name], item);
            }
        }

        public long Length()
        {
            using (IRedisClient client = ClientManager.GetClient())
            {
                // Unlike the MSMQ queue, this returns the actual element count of the list.
                return client.GetListCount(this.Name);
            }
        }
    }
}
