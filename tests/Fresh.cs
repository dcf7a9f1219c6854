using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

// Runs a test in a load context of its own, so the game's and the engine's static state starts
// fresh each time, as it does in a new player process.
public static class Fresh
{
    private sealed class Context : AssemblyLoadContext
    {
        private readonly string m_dir;

        public Context(string dir) : base("fresh", false)
        {
            m_dir = dir;
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(m_dir, name.Name + ".dll");
            if (name.Name == "Game" || name.Name == "UnityEngine" || name.Name == "Tests" || name.Name == "GameServer" || name.Name.StartsWith("xunit.assert"))
                return LoadFromAssemblyPath(path);
            return null;
        }
    }

    /// <summary>True in the test runner's own context: the caller then returns, its body having run isolated.</summary>
    public static bool Isolate(object test, object[] args = null, [CallerMemberName] string method = null)
    {
        if (AssemblyLoadContext.GetLoadContext(typeof(Fresh).Assembly) != AssemblyLoadContext.Default)
            return false;
        string dir = Path.GetDirectoryName(typeof(Fresh).Assembly.Location);
        Assembly tests = new Context(dir).LoadFromAssemblyPath(typeof(Fresh).Assembly.Location);
        Type type = tests.GetType(test.GetType().FullName);
        object instance = Activator.CreateInstance(type);
        try
        {
            type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(instance, args);
        }
        catch (TargetInvocationException e)
        {
            throw new Exception(e.InnerException.Message, e.InnerException);
        }
        finally
        {
            IDisposable d = instance as IDisposable;
            if (d != null)
                d.Dispose();
        }
        return true;
    }
}
