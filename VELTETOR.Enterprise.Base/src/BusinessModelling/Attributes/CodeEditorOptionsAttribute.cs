/*
 * Property attribute that records which code editor syntax a property uses and, optionally, a
 * keywords string. The one-argument constructor leaves Keywords null.
 */
using System;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CodeEditorOptionsAttribute : Attribute
    {
        public CodeEditorSyntax SyntaxType { get; set; }

        public string Keywords { get; set; }

        public CodeEditorOptionsAttribute(CodeEditorSyntax syntaxType)
        {
            SyntaxType = syntaxType;
        }

        public CodeEditorOptionsAttribute(CodeEditorSyntax syntaxType, string keywords)
        {
            SyntaxType = syntaxType;
            Keywords = keywords;
        }
    }
}
