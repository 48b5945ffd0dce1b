/*
 * Contract for a handler that a push server calls with each received message of type TData.
 */
namespace Raldatro.Framework.Queuing
{
    public interface IPushDeal<TData>
    {
        void Execute(TData data);
    }
}
