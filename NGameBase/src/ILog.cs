/*
 * Minimal logging contract that takes one piece of text per call.
 */
namespace NGameBase
{
    public interface ILog
    {
        void Log(string text);
    }
}
