// Stands in for DevExpress.Persistent.Base.CriteriaWrapper (a criteria whose '@This.Member' values are parameters
// filled from an object), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;

namespace DevExpress.Persistent.Base
{
    /// <summary>
    /// Holds the criteria of an object type. A string value "@This" or "@This.Path" in the criteria is a parameter: it
    /// stands for the object the criteria is checked against (or the value of its member path), and
    /// <see cref="UpdateParametersValues"/> puts that value in.
    /// </summary>
    public class CriteriaWrapper
    {
        private const string ThisPrefix = "@This";
        private readonly List<KeyValuePair<string, OperandValue>> parameterOperands = new List<KeyValuePair<string, OperandValue>>();

        public CriteriaWrapper(Type objectType, string criteria)
            : this(objectType, string.IsNullOrWhiteSpace(criteria) ? null : CriteriaOperator.Parse(criteria))
        {
        }

        public CriteriaWrapper(Type objectType, CriteriaOperator criteria)
        {
            ObjectType = objectType;
            CriteriaOperator = ReferenceEquals(criteria, null) ? null : new ParameterCollector(this).Collect(criteria);
            Parameters = new ReadOnlyCollection<string>(parameterOperands.ConvertAll(p => p.Key));
        }

        public Type ObjectType { get; }

        /// <summary>The criteria; its parameters hold the values the last <see cref="UpdateParametersValues"/> put in.</summary>
        public CriteriaOperator CriteriaOperator { get; }

        /// <summary>The member paths of the parameters ("" for "@This" itself), in the order they appear.</summary>
        public ReadOnlyCollection<string> Parameters { get; }

        /// <summary>Puts the values of <paramref name="obj"/> (its member paths) into the parameters.</summary>
        public void UpdateParametersValues(object obj)
        {
            foreach (var parameter in parameterOperands)
            {
                parameter.Value.Value = ReadPath(obj, parameter.Key);
            }
        }

        private static object ReadPath(object obj, string path)
        {
            if (obj == null || string.IsNullOrEmpty(path))
            {
                return obj;
            }

            var member = XafTypesInfo.Instance.FindTypeInfo(obj.GetType())?.FindMember(path);
            if (member == null)
            {
                throw new MemberNotFoundException(obj.GetType(), path);
            }

            return member.GetValue(obj);
        }

        /// <summary>
        /// Checks that every member the criteria names exists: paths from <see cref="ObjectType"/>, inside collection
        /// aggregates from the collection's element type ("^." going back out), inside joins from the joined type.
        /// Throws <see cref="MemberNotFoundException"/> (or an <see cref="InvalidOperationException"/> for an unknown
        /// joined type) on the first one that does not.
        /// </summary>
        public void Validate()
        {
            if (ReferenceEquals(CriteriaOperator, null))
            {
                return;
            }

            var typeInfo = ObjectType == null ? null : XafTypesInfo.Instance.FindTypeInfo(ObjectType);
            new MemberChecker(typeInfo).Check(CriteriaOperator);
        }

        public override string ToString() => CriteriaOperator?.ToString() ?? string.Empty;

        /// <summary>Resolves the member paths of a criteria against a stack of context types.</summary>
        private sealed class MemberChecker : ClientCriteriaVisitorBase
        {
            private readonly List<ITypeInfo> contexts = new List<ITypeInfo>();

            public MemberChecker(ITypeInfo typeInfo)
            {
                contexts.Add(typeInfo);
            }

            public void Check(CriteriaOperator criteria) => Process(criteria);

            private ITypeInfo Resolve(string propertyName, out string path)
            {
                var level = contexts.Count - 1;
                path = propertyName ?? string.Empty;
                while (path.StartsWith("^.", StringComparison.Ordinal))
                {
                    level--;
                    path = path.Substring(2);
                }

                if (level < 0)
                {
                    throw new InvalidOperationException($"The property '{propertyName}' goes above the outermost object of the criteria.");
                }

                return contexts[level];
            }

            private IMemberInfo FindMember(string propertyName)
            {
                var typeInfo = Resolve(propertyName, out var path);
                if (path.Length == 0 || path == "This" || path == "^")
                {
                    return null;
                }

                var member = typeInfo?.FindMember(path);
                if (member == null)
                {
                    throw new MemberNotFoundException(typeInfo?.Type, path);
                }

                return member;
            }

            protected override CriteriaOperator Visit(OperandProperty theOperand)
            {
                FindMember(theOperand.PropertyName);
                return theOperand;
            }

            protected override CriteriaOperator Visit(AggregateOperand theOperand)
            {
                ITypeInfo elementType;
                if (ReferenceEquals(theOperand.CollectionProperty, null))
                {
                    elementType = contexts[contexts.Count - 1];
                }
                else
                {
                    var member = FindMember(theOperand.CollectionProperty.PropertyName);
                    elementType = member == null ? null : member.IsList ? member.ListElementTypeInfo : member.MemberTypeInfo;
                }

                contexts.Add(elementType);
                try
                {
                    Process(theOperand.Condition);
                    Process(theOperand.AggregatedExpression);
                }
                finally
                {
                    contexts.RemoveAt(contexts.Count - 1);
                }

                return theOperand;
            }

            protected override CriteriaOperator Visit(JoinOperand theOperand)
            {
                var joined = XafTypesInfo.Instance.FindTypeInfo(theOperand.JoinTypeName)
                    ?? XafTypesInfo.Instance.PersistentTypes.FirstOrDefault(t => t.Name == theOperand.JoinTypeName);
                if (joined == null)
                {
                    throw new InvalidOperationException($"The joined type '{theOperand.JoinTypeName}' is unknown.");
                }

                contexts.Add(joined);
                try
                {
                    Process(theOperand.Condition);
                    Process(theOperand.AggregatedExpression);
                }
                finally
                {
                    contexts.RemoveAt(contexts.Count - 1);
                }

                return theOperand;
            }
        }

        /// <summary>Copies the criteria, putting a fresh operand in the place of every '@This' value and remembering it.</summary>
        private sealed class ParameterCollector : ClientCriteriaVisitorBase
        {
            private readonly CriteriaWrapper owner;

            public ParameterCollector(CriteriaWrapper owner)
            {
                this.owner = owner;
            }

            public CriteriaOperator Collect(CriteriaOperator criteria) => Process(criteria);

            protected override CriteriaOperator Visit(OperandValue theOperand)
            {
                if (theOperand.Value is string text && (text == ThisPrefix || text.StartsWith(ThisPrefix + ".", StringComparison.Ordinal)))
                {
                    var path = text.Length > ThisPrefix.Length ? text.Substring(ThisPrefix.Length + 1) : string.Empty;
                    var parameter = new OperandValue(null);
                    owner.parameterOperands.Add(new KeyValuePair<string, OperandValue>(path, parameter));
                    return parameter;
                }

                return base.Visit(theOperand);
            }
        }
    }
}
