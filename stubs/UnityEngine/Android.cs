// Stand-in for Unity's Android Java bridge: a "Java class" is the loaded C# type whose full name
// is the Java class name, and its methods are called by reflection.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal object target;
        internal Type type;
        internal AndroidJavaObject() { }
        internal AndroidJavaObject(object target) { this.target = target; type = target.GetType(); }

        public void Call(string method, params object[] args) => Invoke(method, args, false);
        public T CallStatic<T>(string method, params object[] args) => Wrap<T>(Invoke(method, args, true));
        /// <summary>
        /// Does nothing here, whereas Unity's Dispose releases the reference held to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
        public override string ToString() => "AndroidJavaObject(" + type?.FullName + ")";

        static T Wrap<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && r != null && !(r is AndroidJavaObject)) return (T)(object)new AndroidJavaObject(r);
            return r == null ? default : (T)r;
        }

        object Invoke(string name, object[] args, bool isStatic)
        {
            args = args ?? new object[0];
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            foreach (var m in type.GetMethods(flags))
            {
                var ps = m.GetParameters();
                if (m.Name != name || ps.Length != args.Length) continue;
                var conv = new object[args.Length];
                bool ok = true;
                for (int i = 0; i < args.Length && ok; i++)
                {
                    object a = args[i] is AndroidJavaObject j ? j.target : args[i];
                    ok = Engine.TryConvert(a, ps[i].ParameterType, out conv[i], true);
                }
                if (!ok) continue;
                try { return m.Invoke(isStatic ? null : target, conv); }
                catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException.ToString()); }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + name + " in " + type.FullName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            // Only this engine's load context: a test may hold several copies of the game.
            var context = AssemblyLoadContext.GetLoadContext(typeof(AndroidJavaClass).Assembly);
            foreach (var asm in context.Assemblies.ToArray())
                if ((type = asm.GetType(className)) != null) return;
            // Assemblies not touched yet are not loaded: load what the loaded ones reference.
            foreach (var asm in context.Assemblies.ToArray())
                foreach (var n in asm.GetReferencedAssemblies())
                {
                    try { if ((type = context.LoadFromAssemblyName(n).GetType(className)) != null) return; } catch (Exception) { }
                }
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }
    }
}
