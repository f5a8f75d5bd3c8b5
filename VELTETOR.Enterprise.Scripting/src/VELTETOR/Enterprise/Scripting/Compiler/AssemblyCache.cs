/*
 * Holds the metadata references gathered for one entry assembly: Main describes the entry assembly
 * itself, and References holds the others keyed by full assembly name.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.CodeAnalysis;

namespace VELTETOR.Enterprise.Scripting.Compiler
{
	internal sealed class AssemblyCache
	{
		public AssemblyReferenceCache Main { get; set; }
		public Dictionary<string, AssemblyReferenceCache> References { get; } = new Dictionary<string, AssemblyReferenceCache>(10);
	}
	
	internal sealed class AssemblyReferenceCache
	{
		public Assembly Assembly { get; set; }
		public PortableExecutableReference Metadata { get; set; }
		public string FullName { get; set; }
	}
}
