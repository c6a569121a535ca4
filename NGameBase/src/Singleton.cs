/*
 * Creates one shared instance per type T through reflection, calling T's non-public constructor
 * when the static field is initialized.
 */
namespace NGameBase
{
    public class Singleton<T> where T:class
    {
        public static readonly T Instance = typeof(T).InvokeMember(typeof(T).Name,
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.CreateInstance,
            null,
            null,
            null) as T;
    }
}
