/*
 * Holds the handlers registered for one payload type. Execute deserializes the JSON string once
 * into that type with ServiceStack.Text, then passes the same object to every bound handler in
 * turn.
 */
using System;
using System.Collections.Concurrent;
using ServiceStack.Text;

namespace Raldatro.Framework.Queuing
{
    internal class DealerList
    {
        private Type DealType { get; set; }
        private ConcurrentBag<Action<object>> List { get; set; }
        public DealerList(Type type)
        {
            this.DealType = type;
            this.List = new ConcurrentBag<Action<object>>();
        }
        public void Bind(Action<object> action)
        {
            this.List.Add(action);
        }
        public void Execute(string content)
        {
            // One object is built per message and shared by all handlers. A handler that throws
            // stops the remaining handlers, because the exception leaves the loop.
            var obj = JsonSerializer.DeserializeFromString(content, this.DealType);
            foreach (var action in this.List)
            {
                action(obj);
            }
        }
    }
}
