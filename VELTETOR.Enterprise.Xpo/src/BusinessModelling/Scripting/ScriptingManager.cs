/*
 * Supplies helper text for script editing: a default block of namespaces for References, and the
 * parameter list a script body receives for each ScriptEvent. Both mirror what ScriptingContext
 * uses when it builds the generated executor source.
 */
using VELTETOR.Enterprise.Xpo;
using global::DevExpress.Xpo;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    public static class ScriptingManager
    {

        /// <summary>
        /// Joins with Environment.NewLine, the separator ScriptingContext.GetUsings splits on, so
        /// the result can be stored directly as References; GetUsings accepts bare namespaces
        /// without "using" or a semicolon.
        /// </summary>
        public static string GetDefaultUsings()
        {
            return string.Join(Environment.NewLine, new string[] { "System", "System.Collections.Generic", "System.Linq", "System.Text",

                                                                    // _ESENT
                                                                    "VELTETOR.Enterprise",
                                                                    "VELTETOR.Enterprise.Xpo", // IElrivioSession,
                                                                    "VELTETOR.Enterprise.Logging",
                                                                    "VELTETOR.Enterprise.BusinessModelling",
                                                                    "DevExpress.Xpo", // SessionManipulationEventArgs
                                                                    "VELTETOR.Utils",
                                                                    "VELTETOR.Utils.Logging",
                                                                    "Microsoft.Extensions.Logging"});
        }

        /// <summary>
        /// Gives the same parameter names as the methods ScriptingContext generates, so these are
        /// the identifiers a script body may use; for QuartzJob the token type is written
        /// unqualified here. An event without a case returns null.
        /// </summary>
        public static string ComposeScriptParametersForGUI(ScriptEvent scriptEvent)
        {
            string parameters = null;

            switch (scriptEvent)
            {
                case ScriptEvent.SessionBeforeCommitTransaction:
                    parameters = $"{nameof(IElrivioSession)} session, {nameof(SessionManipulationEventArgs)} e";
                    break;
                case ScriptEvent.SessionAfterCommitTransaction:
                    parameters = $"{nameof(IElrivioSession)} session, {nameof(SessionManipulationEventArgs)} e";
                    break;
                case ScriptEvent.ObjectAfterConstruction:
                    parameters = $"{nameof(ElrivioBaseObject)} targetObject";
                    break;
                case ScriptEvent.ObjectOnSaving:
                    parameters = $"{nameof(ElrivioBaseObject)} targetObject";
                    break;
                case ScriptEvent.ObjectOnDeleting:
                    parameters = $"{nameof(ElrivioBaseObject)} targetObject";
                    break;
                case ScriptEvent.ObjectOnChanged:
                    parameters = $"{nameof(ElrivioBaseObject)} targetObject, string propertyName, object oldValue, object newValue";
                    break;
                case ScriptEvent.QuartzJob:
                    parameters = $"{nameof(IUnitOfWorkFactory)} factory, CancellationToken cancellationToken";
                    break;
                case ScriptEvent.ObjectOnSaved:
                    parameters = $"{nameof(ElrivioBaseObject)} targetObject";
                    break;
                case ScriptEvent.ObjectOnCodeExtendedValidation:
                    parameters = $"{nameof(ElrivioBaseObject)} targetObject";
                    break;
            }

            return parameters;
        }

    }
}
