// Stand-in for ServiceStack.Redis, which NuGet does not serve: only the members that src/Redis/ calls,
// each one Redis command handed on to the FreeRedis client and a real Redis server.
using ServiceStack.Text;

namespace ServiceStack.Redis
{
    public class PooledRedisClientManager
    {
        private FreeRedis.RedisClient Redis { get; set; }
        /// <summary>
        /// hosts are "host:port"; commands go to the first (FreeRedis keeps the connection pool),
        /// with no receive timeout, so that BRPOP with no timeout waits until an item comes.
        /// </summary>
        public PooledRedisClientManager(params string[] hosts)
        {
            this.Redis = new FreeRedis.RedisClient(hosts[0] + ",receiveTimeout=0");
        }
        public IRedisClient GetClient()
        {
            return new RedisClient(this.Redis);
        }
    }
    public interface IRedisClient : System.IDisposable
    {
        void PrependItemToList(string listId, string value);
        void PushItemToList(string listId, string value);
        long GetListCount(string listId);
        string BlockingPopItemFromList(string listId, System.TimeSpan? timeOut);
        RedisTypedClient<T> GetTypedClient<T>();
    }
    internal class RedisClient : IRedisClient
    {
        private FreeRedis.RedisClient Redis { get; set; }
        public RedisClient(FreeRedis.RedisClient redis)
        {
            this.Redis = redis;
        }
        public void PrependItemToList(string listId, string value)
        {
            this.Redis.LPush(listId, value);
        }
        public void PushItemToList(string listId, string value)
        {
            this.Redis.RPush(listId, value);
        }
        public long GetListCount(string listId)
        {
            return this.Redis.LLen(listId);
        }
        /// <summary>
        /// BRPOP: null waits for ever (0); a wait is rounded up to whole seconds, so one under a second never becomes 0.
        /// </summary>
        public string BlockingPopItemFromList(string listId, System.TimeSpan? timeOut)
        {
            var seconds = timeOut.HasValue ? (int)System.Math.Ceiling(timeOut.Value.TotalSeconds) : 0;
            return this.Redis.BRPop(listId, seconds);
        }
        public RedisTypedClient<T> GetTypedClient<T>()
        {
            return new RedisTypedClient<T>(this.Redis);
        }
        public void Dispose()
        {
        }
    }
    public class RedisTypedClient<T>
    {
        private FreeRedis.RedisClient Redis { get; set; }
        public RedisLists<T> Lists { get; private set; }
        internal RedisTypedClient(FreeRedis.RedisClient redis)
        {
            this.Redis = redis;
            this.Lists = new RedisLists<T>(redis);
        }
        public void AddItemToList(RedisList<T> fromList, T value)
        {
            this.Redis.RPush(fromList.Id, JsonSerializer.SerializeToString(value));
        }
    }
    public class RedisLists<T>
    {
        private FreeRedis.RedisClient Redis { get; set; }
        internal RedisLists(FreeRedis.RedisClient redis)
        {
            this.Redis = redis;
        }
        public RedisList<T> this[string listId]
        {
            get { return new RedisList<T>(this.Redis, listId); }
        }
    }
    public class RedisList<T>
    {
        private FreeRedis.RedisClient Redis { get; set; }
        public string Id { get; private set; }
        internal RedisList(FreeRedis.RedisClient redis, string id)
        {
            this.Redis = redis;
            this.Id = id;
        }
        /// <summary>
        /// LPOP, read back from JSON; default(T) when the list is empty.
        /// </summary>
        public T RemoveStart()
        {
            var value = this.Redis.LPop(this.Id);
            return value == null ? default(T) : JsonSerializer.DeserializeFromString<T>(value);
        }
    }
}
