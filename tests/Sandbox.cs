// Runs each test in a fresh load of the game, its stand-ins and the example, as a new process of the
// game would start: the scripts share statics, which Unity keeps across scene loads.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Sandbox
{
	static readonly string[] own = { "Tests", "Assembly-CSharp", "Stubs", "Example" };

	sealed class Fresh : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name) =>
			Array.IndexOf(own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
	}

	/// <summary>Runs the calling test again in a fresh load and returns true; inside that load, false.</summary>
	public static bool Run(object test, [CallerMemberName] string method = null)
	{
		if (AssemblyLoadContext.GetLoadContext(typeof(Sandbox).Assembly) != AssemblyLoadContext.Default) return false;
		// The test's thread plays Unity's main thread, which is not one of the pool's: the database's
		// continuations need free pool threads, as in the game.
		ThreadPool.SetMinThreads(Environment.ProcessorCount + 2, Environment.ProcessorCount + 2);
		Type type = new Fresh().LoadFromAssemblyName(typeof(Sandbox).Assembly.GetName()).GetType(test.GetType().FullName);
		try
		{
			type.GetMethod(method).Invoke(Activator.CreateInstance(type), null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}
}
