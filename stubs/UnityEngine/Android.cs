// Unity engine stand-in: the Java bridge (AndroidJNI, AndroidJavaClass, AndroidJavaObject). There
// is no Java VM: a Java class is a C# class of the same full name ("a/b/C" is the C# type a.b.C),
// or one a test registers. Methods are found by name and by the argument kinds of their JNI
// signature; objects, strings and byte arrays are passed as handles.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct jvalue
    {
        public bool z;
        public sbyte b;
        public char c;
        public short s;
        public int i;
        public long j;
        public float f;
        public double d;
        public IntPtr l;
    }

    public static class AndroidJNI
    {
        private sealed class JavaClass
        {
            public Type type;
        }

        private sealed class JavaMethod
        {
            public MethodBase method;
            public char[] argKinds;
        }

        private static readonly Dictionary<string, Type> s_registered = new Dictionary<string, Type>();
        private static readonly Dictionary<long, object> s_handles = new Dictionary<long, object>();
        private static long s_nextHandle = 1;

        /// <summary>Makes a C# class answer for a Java class name such as "dorlatro/bike/unity/BikeAPI".</summary>
        public static void Register(string javaClassName, Type type)
        {
            s_registered[javaClassName.Replace('.', '/')] = type;
        }

        internal static void Reset()
        {
            s_registered.Clear();
            s_handles.Clear();
        }

        internal static Type FindType(string javaClassName)
        {
            string slashed = javaClassName.Replace('.', '/');
            Type type;
            if (s_registered.TryGetValue(slashed, out type))
                return type;
            string dotted = slashed.Replace('/', '.');
            foreach (Assembly asm in EngineRuntime.Assemblies())
            {
                type = asm.GetType(dotted, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        internal static IntPtr NewHandle(object o)
        {
            if (o == null)
                return IntPtr.Zero;
            long h = s_nextHandle++;
            s_handles[h] = o;
            return new IntPtr(h);
        }

        internal static object Resolve(IntPtr handle)
        {
            object o;
            return s_handles.TryGetValue(handle.ToInt64(), out o) ? o : null;
        }

        public static int AttachCurrentThread()
        {
            return 0;
        }

        public static IntPtr FindClass(string name)
        {
            Type type = FindType(name);
            if (type == null)
            {
                Debug.LogError("java.lang.ClassNotFoundException: " + name);
                return IntPtr.Zero;
            }
            JavaClass cls = new JavaClass();
            cls.type = type;
            return NewHandle(cls);
        }

        private static char[] ArgKinds(string signature)
        {
            List<char> kinds = new List<char>();
            int i = signature.IndexOf('(') + 1;
            while (i > 0 && i < signature.Length && signature[i] != ')')
            {
                char c = signature[i];
                if (c == 'L')
                {
                    i = signature.IndexOf(';', i) + 1;
                    kinds.Add('L');
                }
                else if (c == '[')
                {
                    while (signature[i] == '[')
                        i++;
                    if (signature[i] == 'L')
                        i = signature.IndexOf(';', i);
                    i++;
                    kinds.Add('[');
                }
                else
                {
                    kinds.Add(c);
                    i++;
                }
            }
            return kinds.ToArray();
        }

        private static bool Fits(ParameterInfo[] parameters, char[] kinds)
        {
            if (parameters.Length != kinds.Length)
                return false;
            for (int i = 0; i < kinds.Length; i++)
            {
                Type p = parameters[i].ParameterType;
                switch (kinds[i])
                {
                    case 'Z': if (p != typeof(bool)) return false; break;
                    case 'I': if (p != typeof(int)) return false; break;
                    case 'J': if (p != typeof(long)) return false; break;
                    case 'F': if (p != typeof(float)) return false; break;
                    case 'D': if (p != typeof(double)) return false; break;
                    default: if (p.IsValueType) return false; break;
                }
            }
            return true;
        }

        private static IntPtr FindMethod(IntPtr clazz, string name, string sig, bool isStatic)
        {
            JavaClass cls = Resolve(clazz) as JavaClass;
            if (cls == null)
                return IntPtr.Zero;
            char[] kinds = ArgKinds(sig);
            MethodBase found = null;
            if (name == "<init>")
            {
                foreach (ConstructorInfo c in cls.type.GetConstructors())
                {
                    if (Fits(c.GetParameters(), kinds))
                        found = c;
                }
            }
            else
            {
                BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
                foreach (MethodInfo m in cls.type.GetMethods(flags))
                {
                    if (m.Name == name && Fits(m.GetParameters(), kinds))
                        found = m;
                }
            }
            if (found == null)
            {
                Debug.LogError("java.lang.NoSuchMethodError: " + cls.type.FullName + "." + name + sig);
                return IntPtr.Zero;
            }
            JavaMethod jm = new JavaMethod();
            jm.method = found;
            jm.argKinds = kinds;
            return NewHandle(jm);
        }

        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
        {
            return FindMethod(clazz, name, sig, false);
        }

        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig)
        {
            return FindMethod(clazz, name, sig, true);
        }

        private static object[] Arguments(JavaMethod jm, jvalue[] args)
        {
            object[] values = new object[jm.argKinds.Length];
            for (int i = 0; i < values.Length; i++)
            {
                jvalue v = args != null && i < args.Length ? args[i] : new jvalue();
                switch (jm.argKinds[i])
                {
                    case 'Z': values[i] = v.z; break;
                    case 'I': values[i] = v.i; break;
                    case 'J': values[i] = v.j; break;
                    case 'F': values[i] = v.f; break;
                    case 'D': values[i] = v.d; break;
                    default: values[i] = Resolve(v.l); break;
                }
            }
            return values;
        }

        private static object Call(IntPtr obj, IntPtr methodID, jvalue[] args, bool isStatic)
        {
            JavaMethod jm = Resolve(methodID) as JavaMethod;
            if (jm == null)
            {
                Debug.LogError("AndroidJNI: call with no method");
                return null;
            }
            object target = null;
            if (!isStatic)
            {
                target = Resolve(obj);
                if (target == null)
                {
                    Debug.LogError("java.lang.NullPointerException: " + jm.method.Name);
                    return null;
                }
            }
            try
            {
                return jm.method.Invoke(target, Arguments(jm, args));
            }
            catch (TargetInvocationException e)
            {
                EngineRuntime.ReportException(e.InnerException ?? e);
                return null;
            }
            catch (ArgumentException e)
            {
                EngineRuntime.ReportException(e);
                return null;
            }
        }

        public static IntPtr NewObject(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            JavaMethod jm = Resolve(methodID) as JavaMethod;
            ConstructorInfo ctor = jm != null ? jm.method as ConstructorInfo : null;
            if (ctor == null)
            {
                Debug.LogError("AndroidJNI.NewObject: no constructor");
                return IntPtr.Zero;
            }
            try
            {
                return NewHandle(ctor.Invoke(Arguments(jm, args)));
            }
            catch (TargetInvocationException e)
            {
                EngineRuntime.ReportException(e.InnerException ?? e);
                return IntPtr.Zero;
            }
            catch (ArgumentException e)
            {
                EngineRuntime.ReportException(e);
                return IntPtr.Zero;
            }
        }

        public static IntPtr NewGlobalRef(IntPtr obj)
        {
            return NewHandle(Resolve(obj));
        }

        public static void DeleteGlobalRef(IntPtr obj)
        {
            s_handles.Remove(obj.ToInt64());
        }

        public static void DeleteLocalRef(IntPtr obj)
        {
            s_handles.Remove(obj.ToInt64());
        }

        public static IntPtr NewStringUTF(string bytes)
        {
            return NewHandle(bytes);
        }

        public static IntPtr ToByteArray(byte[] array)
        {
            return NewHandle(array);
        }

        public static byte[] FromByteArray(IntPtr array)
        {
            return Resolve(array) as byte[];
        }

        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            Call(obj, methodID, args, false);
        }

        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            object r = Call(obj, methodID, args, false);
            return r is bool && (bool)r;
        }

        public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            object r = Call(obj, methodID, args, false);
            return r is int ? (int)r : 0;
        }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return Call(obj, methodID, args, false) as string;
        }

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return NewHandle(Call(obj, methodID, args, false));
        }

        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            Call(clazz, methodID, args, true);
        }

        public static bool CallStaticBooleanMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            object r = Call(clazz, methodID, args, true);
            return r is bool && (bool)r;
        }
    }

    public class AndroidJavaObject
    {
        internal object m_object;
        internal Type m_type;

        internal AndroidJavaObject()
        {
        }

        internal AndroidJavaObject(object o)
        {
            m_object = o;
            m_type = o.GetType();
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            FieldInfo f = m_type.GetField(fieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (f == null)
            {
                Debug.LogError("java.lang.NoSuchFieldError: " + fieldName);
                return default(FieldType);
            }
            return (FieldType)f.GetValue(m_object);
        }

        protected object CallMethod(string methodName, object[] args, bool isStatic)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            foreach (MethodInfo m in m_type.GetMethods(flags))
            {
                if (m.Name == methodName && m.GetParameters().Length == args.Length)
                {
                    try
                    {
                        return m.Invoke(isStatic ? null : m_object, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        EngineRuntime.ReportException(e.InnerException ?? e);
                        return null;
                    }
                }
            }
            Debug.LogError("java.lang.NoSuchMethodError: " + methodName);
            return null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            m_type = AndroidJNI.FindType(className);
            if (m_type == null)
                Debug.LogError("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (m_type != null)
                CallMethod(methodName, args, true);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (m_type == null)
                return default(ReturnType);
            object r = CallMethod(methodName, args, true);
            if (typeof(ReturnType) == typeof(AndroidJavaObject))
                return (ReturnType)(object)(r == null ? null : new AndroidJavaObject(r));
            return r == null ? default(ReturnType) : (ReturnType)r;
        }
    }
}
