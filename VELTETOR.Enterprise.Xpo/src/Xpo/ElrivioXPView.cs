/*
 * Lets XPO views be built from the session and object-space wrappers instead of raw XPO sessions.
 * Each constructor unwraps to the inner Session, passes a null session on as null, and forwards
 * the other arguments to the matching XPView constructor. GetSelectStatement renders the view as
 * text.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo
{
    public class ElrivioXPView : XPView
    {
        /// <summary>
        /// The object-space overloads read ElrivioSession from objectSpace, so objectSpace itself
        /// must not be null.
        /// </summary>
        public ElrivioXPView(IElrivioObjectSpace objectSpace, Type objType)
            : this(objectSpace.ElrivioSession, objType)
        {
        }

        public ElrivioXPView(IElrivioObjectSpace objectSpace, XPClassInfo info)
            : this(objectSpace.ElrivioSession, info)
        {
        }

        public ElrivioXPView(IElrivioSession session, Type objType)
            : base(session == null ? null : session.Session, objType)
        {
        }

        public ElrivioXPView(IElrivioSession session, XPClassInfo info)
            : base(session == null ? null : session.Session, info)
        {
        }

        public ElrivioXPView(IElrivioSession session, XPClassInfo info, CriteriaOperatorCollection properties, CriteriaOperator criteria)
            : base(session == null ? null : session.Session, info, properties, criteria)
        {
        }

        public ElrivioXPView(IElrivioSession session, Type objType, CriteriaOperatorCollection properties, CriteriaOperator criteria)
            : base(session == null ? null : session.Session, objType, properties, criteria)
        {
        }

        public ElrivioXPView(IElrivioSession session, XPClassInfo info, String properties, CriteriaOperator criteria)
            : base(session == null ? null : session.Session, info, properties, criteria)
        {
        }

        public ElrivioXPView(IElrivioSession session, Type objType, string properties, CriteriaOperator criteria)
            : base(session == null ? null : session.Session, objType, properties, criteria)
        {
        }

        public ElrivioXPView(IElrivioSession session, XPClassInfo info, CriteriaOperatorCollection properties, CriteriaOperator criteria, CriteriaOperator groupCriteria)
            : base(session == null ? null : session.Session, info, properties, criteria, groupCriteria)
        {
        }

        /// <summary>
        /// The query the view runs in the session's class metadata, written in criteria language
        /// for logs: the selected properties, the class's table and the filter.
        /// </summary>
        public string GetSelectStatement(IElrivioSession session)
        {
            // The table name comes from the passed session's class info, which need not be the
            // session the view was built with.
            var classInfo = session.Session.GetClassInfo(ObjectType);
            // Example: properties named Name and Code over [Name] and [Code] give [Name] AS Name,
            // [Code] AS Code.
            var properties = string.Join(", ", Properties.Select(x => $"{x.Property} AS {x.Name}"));
            // For a class whose table is Person, with criteria [Age] > 18, this yields SELECT
            // [Name] AS Name FROM Person WHERE [Age] > 18.
            return $"SELECT {properties} FROM {classInfo.TableName} WHERE {Criteria}";
        }
    }
}
