using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;

namespace Game.Tests
{
    // The game keeps static singletons and events: each test that boots it runs its body in a new
    // load context holding fresh copies of the game, the engine stand-in and this assembly.
    public static class Isolated
    {
        static readonly string[] Fresh = { "Game", "UnityEngine", "Game.Tests", "Start", "System.Runtime.Serialization.Formatters" };

        sealed class Context : AssemblyLoadContext
        {
            public Context() : base(isCollectible: true) { }
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return Array.IndexOf(Fresh, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        // Runs a lambda that captures nothing in a fresh context, on a thread of its own that ends with
        // it: a pooled thread that outlives an unloaded context kept its thread statics, and a later
        // context's read of them crashed the runtime (AccessViolationException in GetGCThreadStaticBase).
        public static void Run(Action body)
        {
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() => { try { RunHere(body); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } });
            thread.Start();
            thread.Join();
            error?.Throw();
        }

        static void RunHere(Action body)
        {
            var context = new Context();
            string data = Directory.CreateTempSubdirectory("game-test-").FullName;
            try
            {
                // Saves (player prefs, save files) go to a fresh folder, so no test reads another's.
                context.LoadFromAssemblyName(new AssemblyName("UnityEngine")).GetType("UnityEngine.EngineHost").GetProperty("PersistentDataPath").SetValue(null, data);
                Assembly tests = context.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName());
                MethodInfo m = body.Method;
                Type type = tests.GetType(m.DeclaringType.FullName, true);
                object target = m.IsStatic ? null : type.GetField("<>9", BindingFlags.Static | BindingFlags.Public)?.GetValue(null) ?? Activator.CreateInstance(type, true);
                using (context.EnterContextualReflection())
                    type.GetMethod(m.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null);
            }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            finally { context.Unload(); Directory.Delete(data, true); }
        }
    }
}
