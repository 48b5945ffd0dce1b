/*
 * Routes incoming message bodies to handlers by type name. Bind files each handler under its data
 * type's full name. Execute looks up the content type and hands the body to the matching
 * DealerList. Content types with no registered list are dropped silently.
 */
using System.Collections.Concurrent;

namespace Raldatro.Framework.Queuing
{
    internal class DealerSet
    {
        private ConcurrentDictionary<string, DealerList> Dealers { get; set; }
        public DealerSet()
        {
            this.Dealers = new ConcurrentDictionary<string, DealerList>();
        }
        public void Bind<TData>(IPushDeal<TData> deal)
        {
            var type = typeof(TData);
            var key = type.FullName;
            // If two threads race here, TryAdd fails for one of them. Both then bind to the single
            // list that was stored.
            if (!this.Dealers.ContainsKey(key))
            {
                this.Dealers.TryAdd(key, new DealerList(type));
            }
            // The wrapper casts the deserialized object back to TData. The cast matches because
            // the DealerList under this key was created with typeof(TData).
            this.Dealers[key].Bind((data) =>
            {
                deal.Execute((TData)data);
            });
        }
        public void Execute(string content, string contentType)
        {
            if (this.Dealers.ContainsKey(contentType))
            {
                this.Dealers[contentType].Execute(content);
            }
        }
    }
}
