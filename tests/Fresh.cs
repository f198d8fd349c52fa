using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

/// <summary>
/// Runs a test body in a load context of its own: the game and the engine keep their state in
/// statics, so each body starts from a fresh game, as a new process would.
/// The body must not capture locals (it is found again by its metadata token).
/// </summary>
public static class Fresh
{
	class Context : AssemblyLoadContext
	{
		public Context() : base(isCollectible: true) {}
		protected override Assembly Load(AssemblyName name)
		{
			// xunit stays shared, so that a failed Assert reaches the runner as it is.
			if (name.Name.StartsWith("xunit")) return null;
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
		}
	}

	public static void Run(Action body)
	{
		var context = new Context();
		try {
			Assembly tests = context.LoadFromAssemblyPath(typeof(Fresh).Assembly.Location);
			MethodBase method = tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
			object target = null;
			if (!method.IsStatic) {
				FieldInfo single = method.DeclaringType.GetField("<>9", BindingFlags.Static | BindingFlags.Public);
				target = single != null ? single.GetValue(null) : Activator.CreateInstance(method.DeclaringType);
			}
			method.Invoke(target, null);
		} catch (TargetInvocationException e) {
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		} finally {
			context.Unload();
		}
	}
}
