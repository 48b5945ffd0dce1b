/*
 * Builds queue and push endpoints from configuration. Create picks an IQueue implementation from
 * the provider name in the queue connection string for T. Any name other than msmq or redis gets
 * an in-process queue. CreateClient and CreateServer choose MSMQ or Redis from the driver
 * argument, and any value other than Msmq selects Redis.
 */
using Raldatro.Framework.Configuration;
using System;

namespace Raldatro.Framework.Queuing
{
    public class Factory
    {
        public enum PushDriver
        {
            Msmq = 0, Redis = 1
        }
        public static IQueue<T> Create<T>()
        {
            ConnectionString section = Config.GetConnectionString(ConnectionStringCategory.Queue, typeof(T), 0);
            // Lower-casing makes the match case-insensitive, so "Redis" and "MSMQ" both select
            // their providers.
            switch (section.ProviderName.ToLower())
            {
                case "msmq":
                    return new Msmq.Queue<T>(section);
                case "redis":
                    // The Redis queue reads the configuration for T itself, so the section is not
                    // passed on.
                    return new Redis.Queue<T>();
                default:
                    return new InProcessQueue<T>();
            }
        }
        public static IPushClient CreateClient(string configName, PushDriver driver)
        {
            if (driver == PushDriver.Msmq)
            {
                return new Msmq.PushClient(Config.GetConnectionString(configName, 0));
            }
            // Redis endpoints are looked up with 6379, the usual Redis port, as the second
            // argument, while MSMQ ones pass 0.
            return new Redis.PushClient(Config.GetConnectionString(configName, 6379));
        }
        public static IPushServer CreateServer(string configName, PushDriver driver)
        {
            if (driver == PushDriver.Msmq)
            {
                return new Msmq.PushServer(Config.GetConnectionString(configName, 0));
            }
            return new Redis.PushServer(Config.GetConnectionString(configName, 6379));
        }
    }
}
