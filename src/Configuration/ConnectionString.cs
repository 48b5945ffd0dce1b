/*
 * Holds one named setting: its provider name and a data source that splits into hosts.
 */
namespace Raldatro.Framework.Configuration
{
    public class ConnectionString
    {
        public string Name { get; set; }
        public string ProviderName { get; set; }
        public DataSource DataSource { get; set; }
    }
}
