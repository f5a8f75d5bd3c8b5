// Stands in for DevExpress.Xpo (criteria processing that compares references by key, as XPO queries do), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>
    /// Lets criteria compare a reference member with a key value (<c>[Owner] = 5</c>, <c>[Owner] In (1, 2)</c>) or with an
    /// object of another session, as XPO queries do: such comparisons are rewritten to compare the referenced key
    /// (<c>[Owner.Id] = 5</c>). Sorting by a reference sorts by its key.
    /// </summary>
    internal sealed class ReferenceKeyCriteriaPatcher : ClientCriteriaVisitorBase
    {
        private readonly Session session;
        private readonly Stack<XPClassInfo> context = new Stack<XPClassInfo>();

        private ReferenceKeyCriteriaPatcher(Session session, XPClassInfo classInfo)
        {
            this.session = session;
            context.Push(classInfo);
        }

        public static CriteriaOperator Patch(Session session, CriteriaOperator criteria, XPClassInfo classInfo)
        {
            if (ReferenceEquals(criteria, null) || classInfo == null)
            {
                return criteria;
            }

            var patcher = new ReferenceKeyCriteriaPatcher(session, classInfo);
            if (criteria is OperandProperty property && patcher.ResolveReference(property.PropertyName) is XPMemberInfo member)
            {
                return patcher.KeyPath(property, member);
            }

            return patcher.Process(criteria);
        }

        /// <summary>The reference member a plain property path ends in; null for other paths.</summary>
        private XPMemberInfo ResolveReference(string path)
        {
            var member = ResolveMember(context.Peek(), path);
            return member != null && member.ReferenceType != null && !member.IsCollection && member.Converter == null && member.ReferenceType.KeyProperty != null ? member : null;
        }

        private static XPMemberInfo ResolveMember(XPClassInfo start, string path)
        {
            if (start == null || string.IsNullOrEmpty(path) || path.Contains("^") || path.Contains("<"))
            {
                return null;
            }

            var current = start;
            XPMemberInfo member = null;
            foreach (var segment in path.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }

                member = current.FindMember(segment.Trim());
                if (member == null)
                {
                    return null;
                }

                current = member.ReferenceType;
            }

            return member;
        }

        private OperandProperty KeyPath(OperandProperty property, XPMemberInfo member)
        {
            return new OperandProperty(property.PropertyName + "." + member.ReferenceType.KeyProperty.Name);
        }

        /// <summary>The value to compare with a key: the key itself, or the key of an object of another session.</summary>
        private bool TryKeyValue(CriteriaOperator operand, out CriteriaOperator keyOperand)
        {
            keyOperand = operand;
            if (!(operand is OperandValue value) || value.Value == null)
            {
                return false;
            }

            if (value.Value is PersistentBase persistent)
            {
                if (ReferenceEquals(persistent.Session, session))
                {
                    return false;
                }

                keyOperand = new OperandValue(persistent.ClassInfo.GetId(persistent));
                return true;
            }

            return true;
        }

        protected override CriteriaOperator Visit(BinaryOperator theOperator)
        {
            var result = base.Visit(theOperator);
            if (result is BinaryOperator binary && (binary.OperatorType == BinaryOperatorType.Equal || binary.OperatorType == BinaryOperatorType.NotEqual))
            {
                if (binary.LeftOperand is OperandProperty left && ResolveReference(left.PropertyName) is XPMemberInfo leftMember && TryKeyValue(binary.RightOperand, out var rightKey))
                {
                    return new BinaryOperator(KeyPath(left, leftMember), rightKey, binary.OperatorType);
                }

                if (binary.RightOperand is OperandProperty right && ResolveReference(right.PropertyName) is XPMemberInfo rightMember && TryKeyValue(binary.LeftOperand, out var leftKey))
                {
                    return new BinaryOperator(leftKey, KeyPath(right, rightMember), binary.OperatorType);
                }
            }

            return result;
        }

        protected override CriteriaOperator Visit(InOperator theOperator)
        {
            var result = base.Visit(theOperator);
            if (result is InOperator inOperator && inOperator.LeftOperand is OperandProperty left && ResolveReference(left.PropertyName) is XPMemberInfo member)
            {
                var keys = new List<CriteriaOperator>();
                foreach (var operand in inOperator.Operands)
                {
                    if (!TryKeyValue(operand, out var key))
                    {
                        return result;
                    }

                    keys.Add(key);
                }

                return new InOperator(KeyPath(left, member), keys);
            }

            return result;
        }

        protected override CriteriaOperator Visit(AggregateOperand theOperand)
        {
            var collection = ResolveMember(context.Peek(), theOperand.CollectionProperty?.PropertyName);
            if (collection?.CollectionElementType == null)
            {
                return theOperand;
            }

            context.Push(collection.CollectionElementType);
            try
            {
                return base.Visit(theOperand);
            }
            finally
            {
                context.Pop();
            }
        }

        protected override CriteriaOperator Visit(JoinOperand theOperand)
        {
            // Join operands are returned unchanged, so reference comparisons inside a free join
            // are never rewritten to compare keys.
            return theOperand;
        }
    }
}
