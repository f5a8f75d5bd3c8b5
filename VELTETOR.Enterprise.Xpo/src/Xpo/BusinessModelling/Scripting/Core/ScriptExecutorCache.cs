/*
 * Keeps the script definitions for one executor type T, the executor instance created from a
 * compiled assembly, and a per-type cache of matching scripts. Scripts should be complete before
 * FillExecutor runs and before a type is first looked up, because lookups are cached and never
 * refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VELTETOR.Enterprise.BusinessModelling.Scripting;

namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core
{
	internal sealed class ScriptExecutorCache<T> : IDisposable where T : class
	{
		public T Executor { get; private set; }

		public List<ScriptDefinition> Scripts { get; } = new(20);

		private Dictionary<RuntimeTypeHandle, ScriptDefinition[]> CachedScriptsByType { get; } = new(5);

		public void FillExecutor(Assembly assembly, string ns)
		{
			// With no scripts, no executor is created and Executor stays as it was. Otherwise a
			// class named ns plus T's name plus "Core" must exist and be a T.
			if (Scripts.Count > 0)
			{
				string executorName = $"{ns}.{typeof(T).Name}Core";
				Executor = assembly.CreateInstance(executorName) as T;

				if (Executor == null)
				{
					string exceptionMessage = $"Fatal Error! Class '{typeof(T).Name}Core' must be generated in scripting!";

					throw new InvalidOperationException(exceptionMessage);
				}
			}
		}

		public ScriptDefinition[] GetScriptsForType(Type type)
		{
			if (!CachedScriptsByType.TryGetValue(type.TypeHandle, out var scripts))
			{
				// Scripts match when their valid object type is the type itself or one of its base
				// types or interfaces, ordered by OrderIndex.
				var found = Scripts.Where(x => x.ObjectType is { IsValid: true }
											   && x.ObjectType.SystemType.IsAssignableFrom(type))
					.OrderBy(x => x.OrderIndex)
					.ToArray();

				// A type with no matches is cached with the shared empty array, so later calls
				// skip the query.
				scripts = found.Length == 0 ? Array.Empty<ScriptDefinition>() : found;
				CachedScriptsByType[type.TypeHandle] = scripts;
			}

			return scripts;
		}

		public void Dispose()
		{
			Executor = null;
			Scripts.Clear();
			CachedScriptsByType.Clear();

			GC.SuppressFinalize(this);
		}
	}
}
