/*
 * Describes a persisted script record with a code, script text, a Guid and a stored-function type,
 * on top of many persistence, session and metadata interfaces.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using System;

public interface IScriptObject : IInt32IdentifiedObject, IXpoPersistentObject, IPersistentObjectBase, IElrivioUnitOfWorkProvider,
	IXPClassInfoProvider, IXPDictionaryProvider, IChangedProperties, ISessionProvider, IObjectLayerProvider, IDataLayerProvider,
	IElrivioObject, IElrivioSessionProvider, ICustomMetadataProvider, IIntIdentifiedObject {
	string Code { get; }
	string Script { get; }
	Guid Guid   { get; }

	StoredFunctionType StoredFunctionType   { get; }
	
	/// <summary>
	/// Implementers decide whether this script needs a validation check.
	/// </summary>
	bool IsValidationCheckRequired();
}
