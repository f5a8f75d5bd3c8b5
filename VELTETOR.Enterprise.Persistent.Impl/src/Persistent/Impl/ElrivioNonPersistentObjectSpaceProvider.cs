using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl;

/// <summary>
/// This class has the same functionality as NonPersistentObjectSpaceProvider,
/// except the ElrivioNonPersistentObjectSpaceProvider creates ElrivioNonPersistentObjectSpace instances.
/// </summary>
public class ElrivioNonPersistentObjectSpaceProvider : NonPersistentObjectSpaceProvider {
    public ElrivioNonPersistentObjectSpaceProvider(ITypesInfo typesInfo, NonPersistentTypeInfoSource typeInfoSource) : base(typesInfo, typeInfoSource) {
    }
    /// <summary>
    /// Every object space from this provider is an ElrivioNonPersistentObjectSpace built on the
    /// provider's TypesInfo.
    /// </summary>
    public override IObjectSpace CreateObjectSpace() {
        return CreateElrivioObjectSpace();
    }
    public ElrivioNonPersistentObjectSpace CreateElrivioObjectSpace() {
        return new ElrivioNonPersistentObjectSpace(TypesInfo);
    }
}
