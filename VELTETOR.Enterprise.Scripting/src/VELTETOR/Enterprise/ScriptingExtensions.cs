/*
 * Reports whether an assembly name may be used for scripting: false if its full name starts with
 * any configured unsupported prefix, otherwise true.
 */
using VELTETOR.Enterprise.Scripting;
using System.Reflection;

namespace VELTETOR.Enterprise
{
	public static class ScriptingExtensions
	{
		public static bool IsSupportedAssemblyNameForScripting(this AssemblyName assembly)
		{
			foreach(var unsupportedAssemblyName in ScriptingConfiguration.UnsupportedAssemblyNames)
			{
				if(assembly.FullName.StartsWith(unsupportedAssemblyName))
				{
					return false;
				}
			}

			return true;
		}
	}
}
