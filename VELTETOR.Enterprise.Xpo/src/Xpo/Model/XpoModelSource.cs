/*
 * Names where an Xpo model comes from, stored in a byte: Project is 0 and every other member,
 * including the long alias list, equals ESENT, 1. Comparisons therefore see only two sources.
 * Parsing any alias name yields 1, and turning 1 back into text may give any of these aliases.
 */
namespace VELTETOR.Enterprise.Xpo.Model
{
    /// <summary>
    	/// Xpo Model Source.
	/// </summary>
	public enum XpoModelSource : byte
    {
        /// <summary>
        /// Project.
        /// </summary>
        Project = 0,

        /// <summary>
        /// ESENT.
        /// </summary>
        ESENT = 1,

        /// <summary>
        /// Other names the Enterprise (ESENT) model classes register with.
        /// </summary>
        All = ESENT,
        App = ESENT,
        Assembly = ESENT,
        AssemblyAttribute = ESENT,
        Attributes = ESENT,
        BaseModel = ESENT,
        Both = ESENT,
        BuiltIn = ESENT,
        Cached = ESENT,
        Code = ESENT,
        CodeAttribute = ESENT,
        Compiled = ESENT,
        ConfigurationModel = ESENT,
        Custom = ESENT,
        DXPersistentAttributes = ESENT,
        DataStore = ESENT,
        Database = ESENT,
        Default = ESENT,
        DefaultModel = ESENT,
        Designer = ESENT,
        Edm = ESENT,
        ElrivioModel = ESENT,
        EnterpriseXpo = ESENT,
        EntityBuilder = ESENT,
        Fluent = ESENT,
        Generated = ESENT,
        InlineAttributesOnly = ESENT,
        Manual = ESENT,
        Merged = ESENT,
        Model = ESENT,
        /// <summary>
        /// None and Unknown also equal 1, so a default, unset value of 0 reads as Project rather
        /// than None.
        /// </summary>
        None = ESENT,
        Package = ESENT,
        Permanent = ESENT,
        Persistent = ESENT,
        Session = ESENT,
        Store = ESENT,
        SystemAndBussinessObject = ESENT,
        Unknown = ESENT,
        XPDictionary = ESENT,
        Xpo = ESENT,
        XpoMetadata = ESENT,
        XpoModel = ESENT
    }
}
