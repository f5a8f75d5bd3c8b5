/*
 * Holds a fixed pair of alias expressions for one property: one evaluated in the database and one
 * evaluated in memory.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Exceptions;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.Model.Core;

public class PersistentAlias
{
	public string AliasInDatabase { get; }
	public string AliasInMemory { get; }

	public PersistentAlias(string aliasInDatabase, string aliasInMemory)
	{
		AliasInDatabase = aliasInDatabase;
		AliasInMemory = aliasInMemory;
	}
}
