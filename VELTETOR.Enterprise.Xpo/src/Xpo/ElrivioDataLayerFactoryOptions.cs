/*
 * Holds the settings that a data layer factory is built from: its role, main data store mode,
 * identifier, XAF origin flag, type metadata and scripting options. The constructor supplies
 * defaults for every setting except Scripting, which it leaves unset.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Data;
using VELTETOR.Data.Db;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.Xpo;

public class ElrivioDataLayerFactoryOptions
{
	/// <summary>
	/// ElrivioUnitOfWorkFactory sets IsFromPrimaryDataLayer on each unit of work only when this is
	/// Primary.
	/// </summary>
	public DataLayerRole Role { get; init; }
	public MainDataStore MainDataStore { get; set; }


	/// <summary>
	/// Copied onto every ElrivioUnitOfWork as IsCreatedFromTheXafApplication.
	/// </summary>
	public bool IsFromXafApplication { get; set; }

	/// <summary>
	/// Id of a data layer
	/// </summary>
	public string Id { get; init; }


	public ITypesInfo TypesInfo { get; init; }


	/// <summary>
	/// Not set by the constructor, so it stays null until assigned; ElrivioUnitOfWorkFactory passes
	/// it to XpoScripting.
	/// </summary>
	public ScriptingOptions Scripting { get; set; }

	public ElrivioDataLayerFactoryOptions(MainDataStore mainDataStore = MainDataStore.ThreadSafe, string id = "Default", bool isFromXafApplication = false, ITypesInfo typesInfo = null, DataLayerRole role = DataLayerRole.Primary)
	{
		this.Role = role;
		
		this.MainDataStore = mainDataStore;
		this.Id = id;
		this.IsFromXafApplication = isFromXafApplication;
		// A null typesInfo falls back to the shared ElrivioTypesInfo instance, so TypesInfo is
		// never null after construction.
		this.TypesInfo = typesInfo ?? ElrivioTypesInfo.Instance;
	}

}
