/*
 * Two calls that subscribe or unsubscribe the implementer's event handlers together.
 */
namespace Addin.Logic
{
    public interface IEventSubscriber
    {
        void SubscribeAll();
        void UnSubscribeAll();
    }
}
