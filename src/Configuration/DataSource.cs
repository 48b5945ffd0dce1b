/*
 * Keeps a connection string's raw text and enumerates it as a list of hosts, adding the default
 * port where a host has none.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Raldatro.Framework.Configuration
{
    /// <summary>
    /// 连接字符串的数据源：原文（如 MSMQ 路径），及以 ',' 分隔的各主机 "host:port"
    /// </summary>
    public class DataSource : IEnumerable<string>
    {
        public string Origin { get; private set; }
        private int DefaultPort { get; set; }
        public DataSource(string origin, int defaultPort)
        {
            this.Origin = origin;
            this.DefaultPort = defaultPort;
        }
        public IEnumerator<string> GetEnumerator()
        {
            // Empty pieces are dropped and spaces trimmed, so " a,,b " yields "a" and "b", and an
            // empty Origin yields no hosts.
            foreach (var host in this.Origin.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // With port 6379, "localhost" becomes "localhost:6379"; with 0 it stays
                // "localhost". A host already holding ':' is never changed.
                yield return this.DefaultPort > 0 && host.IndexOf(':') == -1 ? host + ":" + this.DefaultPort : host;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
