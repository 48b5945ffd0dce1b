/*
 * Caches one pooled Redis client manager per key in a process-wide singleton, so endpoints with
 * the same key share one pool. Typed queues are keyed by the type's full name and push endpoints
 * by connection-string name. Both kinds of key live in the same dictionary, so a connection name
 * equal to a type's full name shares its entry.
 */
using Raldatro.Framework.Configuration;
using ServiceStack.Redis;
using System;
using System.Collections.Generic;

namespace Raldatro.Framework.Queuing.Redis
{
    internal class Config
    {
        public static readonly Config Instance = new Config();
        private Dictionary<string, PooledRedisClientManager> Servers { get; set; }

        private Config()
        {
            this.Servers = new Dictionary<string, PooledRedisClientManager>();
        }

        public PooledRedisClientManager GetManager(Type type)
        {
            var fullName = type.FullName;
            // The unlocked lookup is a fast path. The lock below rechecks before adding, so two
            // threads creating the same key both return the one stored manager. The manager built
            // by the losing thread is not stored.
            if (this.Servers.ContainsKey(fullName))
            {
                return this.Servers[fullName];
            }
            var datasource = new List<string>();
            // Every data source entry in the queue connection string for the type becomes one host
            // handed to the pool.
            foreach (var item in Raldatro.Framework.Configuration.Config.GetConnectionString(ConnectionStringCategory.Queue, type, 6379).DataSource)
            {
                datasource.Add(item);
            }
            // The manager is built outside the lock, so a concurrent caller may build one that is
            // then discarded.
            var manager = new PooledRedisClientManager(datasource.ToArray());
            lock (this.Servers)
            {
                if (this.Servers.ContainsKey(fullName))
                {
                    return this.Servers[fullName];
                }
                this.Servers.Add(fullName, manager);
                return manager;
            }
        }
        /// <summary>
        /// Follows the same check, build, lock and recheck pattern, keyed by the connection-string
        /// name.
        /// </summary>
        public PooledRedisClientManager GetManager(ConnectionString connectionString)
        {
            var name = connectionString.Name;
            if (this.Servers.ContainsKey(name))
            {
                return this.Servers[name];
            }
            var datasource = new List<string>();
            foreach (var item in connectionString.DataSource)
            {
                datasource.Add(item);
            }
            var manager = new PooledRedisClientManager(datasource.ToArray());
            lock (this.Servers)
            {
                if (this.Servers.ContainsKey(name))
                {
                    return this.Servers[name];
                }
                this.Servers.Add(name, manager);
                return manager;
            }
        }
    }
}
