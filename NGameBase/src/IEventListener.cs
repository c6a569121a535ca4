/*
 * Contract for objects that receive GameEvent instances through HandleEvent.
 */
using NGameBase.Managers;

namespace NGameBase
{
    public interface IEventListener
    {
        void HandleEvent(GameEvent ev);
    }
}
