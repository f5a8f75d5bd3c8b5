using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;

namespace VELTETOR.Enterprise.Xpo;

internal sealed partial class ElrivioNestedObjectSpace
{
	/// <summary>
	/// Opens a nested unit of work over the parent unit of work; the space belongs to the object
	/// space of that parent and shares its types info.
	/// </summary>
	public ElrivioNestedObjectSpace(IElrivioUnitOfWork parentUnitOfWork, XpoTypeInfoSource xpoTypeInfoSource)
		: base(parentUnitOfWork.ObjectSpace.TypesInfo, xpoTypeInfoSource, 0, new ElrivioNestedUnitOfWork(parentUnitOfWork))
	{
		ParentElrivioObjectSpace = parentUnitOfWork.ObjectSpace;
		IsCreatedFromTheXafApplication = parentUnitOfWork.IsCreatedFromTheXafApplication;
	}
}
