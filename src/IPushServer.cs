/*
 * Contract for a push consumer that runs a receive loop and dispatches messages to handlers
 * registered per type.
 */
using System;

namespace Raldatro.Framework.Queuing
{
    public interface IPushServer
    {
        int Timeover { get; set; }
        void Start();
        void Stop();
        void Register<TData>(IPushDeal<TData> deal);
        bool HasData();
        event Action<Exception> OnError;
    }
}
