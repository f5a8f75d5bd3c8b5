#if NETFRAMEWORK
namespace VELTETOR.Xpo.Postgres
{
	using System;
	using System.Reflection;

	/// <summary>
	/// .NET Framework lacks Type.GetMethod(string, BindingFlags, Type[]) (added in .NET 6), which
	/// ElrivioPostgresConnectionProvider uses to find ConnectionProviderSql.SelectData.
	/// </summary>
	internal static class ReflectionExtension
	{
		public static MethodInfo GetMethod(this Type type, string name, BindingFlags bindingAttr, Type[] types)
		{
			return type.GetMethod(name, bindingAttr, null, types, null);
		}
	}
}
#endif
