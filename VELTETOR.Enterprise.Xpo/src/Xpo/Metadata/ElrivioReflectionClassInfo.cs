/*
 * Subclasses XPO's ReflectionClassInfo under the experimental diagnostic ESENT001. Its constructor
 * and both overrides pass straight to the base class, so it behaves like ReflectionClassInfo.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xpo.Metadata;

[Experimental("ESENT001")]
public class ElrivioReflectionClassInfo : ReflectionClassInfo
{
	public ElrivioReflectionClassInfo(Type classType, XPDictionary dictionary) : base(classType, dictionary)
	{
	}

	protected override XPMemberInfo QueryOwnMember(string memberName)
	{
		return base.QueryOwnMember(memberName);
	}

	public override void AddMember(XPMemberInfo newMember)
	{
		base.AddMember(newMember);
	}
}
