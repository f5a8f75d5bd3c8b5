/*
 * Describes one user script: its body, the event that runs it, its namespaces, and identifiers
 * that the scripting context uses to dispatch it and to report errors.
 */
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    public class ScriptDefinition
    {
        /// <summary>
        /// Formatted as N, this value names the generated method and is the dispatch key, so it
        /// must be unique within one event.
        /// </summary>
        public Guid Guid
        {
            get;
            set;
        }

        /// <summary>
        /// Pasted verbatim as a method body with the event's parameters.
        /// </summary>
        public string SourceCode
        {
            get;
            set;
        }

        public ScriptEvent ScriptEvent
        {
            get;
            set;
        }

        public string References
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int OrderIndex
        {
            get;
            set;
        }

        public BusinessModelType ObjectType
        {
            get;
            set;
        }

        public string Code
        {
            get;
            set;
        }
    }
}
