using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

// The game keeps its state in statics, as it did under Unity where it ran once per process. Each
// job test therefore runs in a load context of its own, with fresh copies of the game, the engine
// stand-in and the host.
public static class Isolated
{
	public static void Run(Type type, string method)
	{
		Context context = new Context();
		try {
			Assembly tests = context.LoadFromAssemblyPath(type.Assembly.Location);
			tests.GetType(type.FullName).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		} finally {
			context.Unload();
		}
	}

	class Context : AssemblyLoadContext
	{
		public Context() : base(true) { }

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			bool own = name.Name == "Game" || name.Name == "Stubs" || name.Name == "Player" || name.Name == "Game.Tests";
			return own && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
		}
	}
}
