/*
 * Looks connection settings up in the application configuration file and wraps each one in a
 * ConnectionString whose DataSource adds the given default port to bare hosts. The type-based
 * overload tries the type's full name first, then the category name. Failing both, it builds an
 * entry with an empty provider and origin.
 */
using System;
using System.Configuration;

namespace Raldatro.Framework.Configuration
{
    public static class Config
    {
        /// <summary>
        /// 应用程序配置文件 &lt;connectionStrings&gt; 中该名称的连接字符串，没有则为 null
        /// </summary>
        public static ConnectionString GetConnectionString(string name, int defaultPort)
        {
            // An unknown name gives null here, and the method passes that null on to its caller.
            var setting = ConfigurationManager.ConnectionStrings[name];
            if (setting == null) return null;
            return new ConnectionString
            {
                Name = setting.Name,
                ProviderName = setting.ProviderName,
                DataSource = new DataSource(setting.ConnectionString, defaultPort)
            };
        }
        /// <summary>
        /// 先取以类型全名命名的连接字符串，再取以类别命名的，都没有则为空提供程序（进程内）
        /// </summary>
        public static ConnectionString GetConnectionString(ConnectionStringCategory category, Type type, int defaultPort)
        {
            // In the tests, LocalNote has no entry of its own and gets the "Queue" entry, so Name
            // is "Queue"; the type's short name appears only in the empty fallback.
            return GetConnectionString(type.FullName, defaultPort)
                ?? GetConnectionString(category.ToString(), defaultPort)
                ?? new ConnectionString
                {
                    Name = type.Name,
                    ProviderName = string.Empty,
                    DataSource = new DataSource(string.Empty, defaultPort)
                };
        }
    }
}
