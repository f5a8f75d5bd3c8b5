/*
 * Holds repository and version facts as nested constants: the dirty flag, branch, commit hashes,
 * tag and version parts. Because they are const, assemblies that reference them copy the values in
 * when they compile and need recompiling to see new ones.
 */
using System.Xml.Serialization;

class ThisAssembly
{
    public class Git
    {
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "git@git.vendor.example:group/SDK/extensions/xpo.git";
        public const string Branch = "master";
        public const string Commit = "9c7dd4f";
        public const string Sha = "9c7dd4f459060882aae88f6e51cf7c6f9e5e4c64";
        public const string CommitDate = "2025-11-18T10:39:41+01:00";
        public const string Commits = "0";
        public const string Tag = "v10.0.3";
        public const string BaseTag = "v10.0.3";
        
        public class BaseVersion
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "3";
        
        }
        /// <summary>
        /// Repeats the base version parts with an empty label; Source names where the numbers came
        /// from, here the tag.
        /// </summary>
        public class SemVer
        {
            public const string Major = "10";
            public const string Minor = "0";
            public const string Patch = "3";
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
        
    }
}
