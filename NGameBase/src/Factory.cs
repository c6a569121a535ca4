/*
 * Builds a name-to-type registry for the concrete subclasses of T, found by scanning loaded
 * assemblies whose names contain "GameBase". Callers list the registered names or create instances
 * by name through Activator, which needs a public parameterless constructor. The scan runs once,
 * when the singleton is built, so only assemblies loaded by then are included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NGameBase
{
    public class Factory<T> : Singleton<Factory<T>>
    {
        private Dictionary<string, Type> m_Types;
        public List<string> GetCreators()
        {
            List<string> list = new List<string>();
            foreach (string name in m_Types.Keys)
            {
                list.Add(name);
            }
            // Returned sorted so a name list shown to a user is in a stable order.
            list.Sort();
            return list;
        }
        public Type GetType(string typename)
        {
            // Throws KeyNotFoundException for an unregistered name.
            return m_Types[typename];
        }
        private Factory()
        {
            m_Types = new Dictionary<string, Type>();
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly assembly in assemblies)
            {
                if (!assembly.GetName().Name.Contains("GameBase"))
                    continue;
                Type[] types = assembly.GetTypes();
                foreach (Type type in types)
                {
                    // IsSubclassOf excludes T itself, so only derived types are registered.
                    if (type.IsAbstract || type.IsInterface || !type.IsSubclassOf(typeof(T)))
                        continue;
                    // Keys are short type names, so two types with the same name in different
                    // namespaces make Add throw and break construction.
                    m_Types.Add(type.Name, type);
                }
            }
        }
        public T Create(string type)
        {
            Type t = m_Types[type];
            return (T)Activator.CreateInstance(t);
        }
        public T Create()
        {
            return (T)Activator.CreateInstance(typeof(T));
        }
    }
}
