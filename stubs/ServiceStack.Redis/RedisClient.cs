// Stand-in for ServiceStack.Redis, which NuGet does not serve: only the members that src/Redis/ calls,
// each one Redis command handed on to the FreeRedis client and a real Redis server.
using ServiceStack.Text;
using System;

namespace ServiceStack.Redis
{
    public class PooledRedisClientManager
    {
        private string Host { get; set; }
        /// <summary>
        /// hosts are "host:port"; commands go to the first.
        /// </summary>
        public PooledRedisClientManager(params string[] hosts)
        {
            this.Host = hosts[0];
        }
        /// <summary>
        /// A FreeRedis client of its own, disposed with it: a FreeRedis client left open keeps a foreground
        /// thread, and so the process, alive for minutes. No receive timeout, so that BRPOP can wait for ever.
        /// </summary>
        public IRedisClient GetClient()
        {
            return new RedisClient(new FreeRedis.RedisClient(this.Host + ",receiveTimeout=0"));
        }
    }
    public interface IRedisClient : IDisposable
    {
        void PrependItemToList(string listId, string value);
        void PushItemToList(string listId, string value);
        long GetListCount(string listId);
        string BlockingPopItemFromList(string listId, TimeSpan? timeOut);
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
        public string BlockingPopItemFromList(string listId, TimeSpan? timeOut)
        {
            var seconds = timeOut.HasValue ? (int)Math.Ceiling(timeOut.Value.TotalSeconds) : 0;
            return this.Redis.BRPop(listId, seconds);
        }
        public RedisTypedClient<T> GetTypedClient<T>()
        {
            return new RedisTypedClient<T>(this.Redis);
        }
        public void Dispose()
        {
            this.Redis.Dispose();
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
