/*
 * Creates one shared T with its parameterless constructor on the first read of Instance, then
 * returns that same object. The private constructor blocks creating Singleton2 itself.
 */
using System;

namespace NGameBase
{
    public class Singleton2<T> where T : class, new() {
        
        // hide constructor
        private Singleton2()
        {
        }
        
        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = Activator.CreateInstance<T>();
                }
                return m_Instance;
            }
        }
        private static T m_Instance = null;
    }
}
