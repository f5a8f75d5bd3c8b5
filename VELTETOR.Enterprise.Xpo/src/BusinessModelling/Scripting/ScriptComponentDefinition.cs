/*
 * Source text of a component compiled with the scripts, plus its newline-separated namespaces.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    public class ScriptComponentDefinition
    {
        public string References
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }
    }
}
