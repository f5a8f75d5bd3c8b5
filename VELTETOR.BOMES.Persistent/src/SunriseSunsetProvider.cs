/*
 * Defines a persisted node with no inputs. When executed, it computes today's sunrise time, sunset
 * time or day length for stored coordinates and pushes that number to all its outputs. Latitude,
 * Longitude, the twilight type, the upper-limb flag and a related TimeZone record are ordinary
 * persistent properties, and changes to most of them register monitoring-board versioning through
 * the change hook. New instances pick a TimeZone from the machine's local zone, with a fixed
 * fallback id, and a missing zone is reported as a broken board rule. The same settings round-trip
 * through JSON and are registered with the model builder in RegisterEntity.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent;
#region Model

//:unique<f3f3ffc1-c362-46cb-83b5-e9cb6484d9aa>
/// <summary>
/// Calculates sunrise and sunset for the specified day at the configured coordinates
/// </summary>
/// <seealso href="https://de.wikipedia.org/wiki/Koordinaten"/>
/// <seealso href="https://en.wikipedia.org/wiki/Sunrise_equation"/>
//:unique<62f917bc-8846-4fc0-a3bd-c90910818be7>
[ModelDefault("IsVisibleInDashboards", "True")]
//:unique<bd4eddf9-33cd-4a13-9fb1-c3aa22cbac6c>
[MapInheritance(MapInheritanceType.OwnTable)]
//:unique<420db3c0-d6d1-45da-957f-ad836a5c1028>
[DeferredDeletion(true)]
public sealed class SunriseSunsetProvider : ExecutableNode, IProcessingNodeRuleSet
{
	#region --- Business members

	#region Latitude

	//:unique<6e3636d8-13bf-4427-b17f-752a74f7034b>
	//:unique<035b7e87-0a90-4f94-8ec1-61aae09c9fbb>
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	//:unique<3f24d9f2-b998-49bc-87c4-c6cc87dd8f0f>
	public double Latitude
	{
		//:unique<4650bb11-16ac-48a4-b221-19982e52b97f>
		get
		{
			return latitude;
		}
		set
		{
			// SetPropertyValue stores the value and its result is discarded; OnChangedCore reacts
			// to this property name by registering board versioning.
			_ = SetPropertyValue(LatitudePropertyName, ref latitude, value);
		}
	}
	#endregion

	#region Longitude

	//:unique<78378a5c-4ae8-472e-a668-35d490e3b256>
	//:unique<d24ab316-6694-4e88-a84f-94586fab6d44>
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	//:unique<e80fda84-dba9-4c4c-8895-73256924043a>
	public double Longitude
	{
		//:unique<78521c59-940b-4626-88c6-33ea276a5540>
		get
		{
			return longitude;
		}
		set
		{
			_ = SetPropertyValue(LongitudePropertyName, ref longitude, value);
		}
	}
	#endregion

	#region SunriseSunsetResult

	//:unique<5ad6b0be-1c04-4080-9959-7b72cb848c6d>
	//:unique<6b72de7c-f037-4eae-abbe-2b41dfcd6776>
	[ImmediatePostData]
	//:unique<27bac085-cb84-41a7-950b-f0c82a7b5c7c>
	public SunriseSunsetResult SunriseSunsetResult
	{
		get
		{
			return sunriseSunsetResult;
		}
		set
		{
			// Chooses what GetValue returns: DayLength takes the day-length path, while Sunrise
			// and Sunset take the time-of-day path that also needs TimeZone.
			_ = SetPropertyValue(SunriseSunsetResultPropertyName, ref sunriseSunsetResult, value);
		}
	}
	#endregion

	#region SunriseSunsetType

	//:unique<fb3d2d4a-6185-4fc9-89ec-0bab16014ec5>
	//:unique<a07d8076-caee-4977-801a-d69bccf0cf8f>
	[ImmediatePostData]
	//:unique<d0fe7c8b-de5c-486a-bf4a-c1c7db516392>
	public SunriseSunsetType SunriseSunsetType
	{
		get
		{
			return sunriseSunsetType;
		}
		set
		{
			_ = SetPropertyValue(SunriseSunsetTypePropertyName, ref sunriseSunsetType, value);
		}
	}
	#endregion

	#region UpperLimb

	//:unique<a27e5ea1-8f65-4c38-b181-819f3d194346>
	//:unique<b41b328e-cf15-4bb1-a034-2cfcb7852e32>
	[ImmediatePostData]
	//:unique<5e3ab2ce-fac8-4b83-b4ec-7140fc57f098>
	public bool UpperLimb
	{
		//:unique<5f26c06d-0549-4028-8863-004e56a8bf2f>
		get
		{
			return upperLimb;
		}
		set
		{
			// Passed unchanged as the last argument to both Sunriset calls. It is set to false on
			// construction and defaults to UpperLimbDefaultValue when JSON lacks the key.
			_ = SetPropertyValue(UpperLimbPropertyName, ref upperLimb, value);
		}
	}
	#endregion

	#region TimeZone

	//:unique<ffc54d98-8979-4523-93d1-2ae9e23de854>
	//:unique<ee5f3b8d-83f9-4e72-b7bc-231f58c81234>
	[ImmediatePostData]
	[Association("SunriseSunsetProviders-TimeZone")]
	//:unique<457337be-d3c4-46e0-9ad2-32bf5e14db11>
	public TimeZone TimeZone
	{
		get { return timeZone; }
		// Required for Sunrise and Sunset results, whose hour offset comes from this record's
		// TimeZoneId; GetBrokenBoardRules reports it when null or deleted.
		set { _ = SetPropertyValue(TimeZonePropertyName, ref timeZone, value); }
	}
	#endregion

	//:unique<4e06b38f-cc3b-4d25-9548-a01bc382bc85>
	[System.ComponentModel.Browsable(false)]
	[NonCloneable]
	[PersistentAlias("TimeZone.Id")]
	[RefId]
	//:unique<4d9dbeb4-117c-4c6f-aad3-1974f14728b7>
	public int? TimeZoneRefId
	{
		//:unique<0ac19f4e-43dc-43a7-919f-465ee4f31db8>
		get { return TimeZone?.Id; }
		//:unique<b592ffa0-2e69-4f4d-9990-31d0fbc96254>
		set
		{
			// While the object is loading, assignments to this alias are ignored, so TimeZone
			// keeps the value it was loaded with.
			if (IsLoading)
			{
				return;
			}

			// A null key clears the association instead of looking anything up.
			if (!value.HasValue)
			{
				TimeZone = null;
				return;
			}

			// A key with no matching record throws rather than clearing the reference. For
			// example, setting 42 when no TimeZone has Id 42 raises InvalidOperationException and
			// leaves TimeZone unchanged.
			TimeZone = ElrivioSession.GetObjectByKey<TimeZone>(value.Value) ?? throw new InvalidOperationException($"The record of type 'TimeZone' with the key '{value}' was not found!");
		}
	}
	#endregion

	#region --- System members

	//:unique<15daf642-7258-4430-b930-f51c31ac5119>
	/// <summary>
	/// Klassenkonstruktor
	/// </summary>
	//:unique<62984183-a68a-4e78-8e58-e8be4c6d0c32>
	/// <param name="session">Aktuelle XPO-Session zur Persistierung, keinesfalls <c>null</c></param>
	public SunriseSunsetProvider(Session session)
		: base(session)
	{
	}

	//:unique<82aa1a4d-c313-47aa-9c3a-e290812fa3e5>
	protected override void AfterConstructionInternal()
	{
		// Base initialisation runs first; then UpperLimb is set explicitly to false, matching
		// UpperLimbDefaultValue, and a TimeZone is chosen.
		base.AfterConstructionInternal();

		UpperLimb = false;

		AfterConstructionCore();
	}

	//:unique<8ba8a72c-5224-4347-98f8-b0d3a910beb0>
	private void AfterConstructionCore()
	{
		// The machine's local zone id is matched against TimeZone.TimeZoneId within the current
		// transaction. If none matches, a fixed zone id is tried next, and if that also fails
		// TimeZone stays null and GetBrokenBoardRules reports it.
		string timeZoneId = System.TimeZoneInfo.Local.Id;
		TimeZone = ElrivioUnitOfWork.FindObjectInTransaction<TimeZone>(i => i.TimeZoneId == timeZoneId, timeZoneId);

		if (TimeZone is null)
		{
			timeZoneId = "Central Europe Standard Time";
			TimeZone = ElrivioUnitOfWork.FindObjectInTransaction<TimeZone>(i => i.TimeZoneId == timeZoneId, timeZoneId);
		}
	}

	//:unique<dee11a6e-17a1-4c0b-8bb6-b761ebb61bf5>
	protected override void OnLoading()
	{
		base.OnLoading();
	}

	//:unique<e38fd72d-59f3-4fdd-a0bb-c4b38d7c8518>
	protected override void OnLoaded()
	{
		base.OnLoaded();
	}

	//:unique<7afffeee-e84a-4671-87b9-a24a5ab7eaa2>
	protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
	{
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

		OnChangedCore(memberInfo, propertyName, oldValue, newValue);
	}

	//:unique<9e0ee641-d6e6-45e6-9373-c10ebce8d797>
	private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
	{
		// Changes to Latitude, Longitude, UpperLimb, SunriseSunsetType and TimeZone register
		// versioning. SunriseSunsetResult is not in the list, so changing only which value is
		// produced registers none.
		if ((propertyName == LatitudePropertyName) ||
			(propertyName == LongitudePropertyName) ||
			(propertyName == UpperLimbPropertyName) ||
			(propertyName == SunriseSunsetTypePropertyName) ||
			(propertyName == TimeZonePropertyName))
		{
			this.TryRegisterMonitoringBoardVersioning();
		}
	}

	//:unique<af6a8164-0e41-4294-9da6-3d8ccbc5c630>
	protected override void OnSavingInternal()
	{
		base.OnSavingInternal();
	}

	//:unique<223a7ea2-fb30-487e-9ab2-0940b3ed5892>
	protected override void OnSavedInternal()
	{
		base.OnSavedInternal();
	}

	//:unique<54ae2086-fe43-44d1-9156-78b726c3c11f>
	protected override void OnDeletingInternal()
	{
		base.OnDeletingInternal();
	}

	//:unique<47592a38-3ad0-4ff0-8694-e191d80bea70>
	protected override void OnDeletedInternal()
	{
		base.OnDeletedInternal();
	}

	//:unique<680a380b-7364-43c0-8c24-8fded4e65cdf>
	public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
	{
		base.InitializePersistentPropertyCalculations(property);
	}

	//:unique<e5ae493d-0d8f-4845-90b2-19d102cb3d69>
	protected override void CheckModel()
	{
		base.CheckModel();
	}

	//:unique<0bf9696b-ba41-4988-aa68-f5a613a74fb6>
	//:unique<78a8a30a-fc48-4f2a-b14a-2be72e1741e2>
	public const bool UpperLimbDefaultValue = false;

	//:unique<bc811c06-ee20-4acc-9509-914571e2d7ad>
	private static readonly Dictionary<SunriseSunsetType, double> SunriseSunsetTypeMapping = new()
	{
		{ VELTETOR.BOMES.Persistent.SunriseSunsetType.Horizon, -0.5833333333333334 },
		{ VELTETOR.BOMES.Persistent.SunriseSunsetType.Civil, -6 },
		{ VELTETOR.BOMES.Persistent.SunriseSunsetType.Nautical, -12 },
		{ VELTETOR.BOMES.Persistent.SunriseSunsetType.Astronomical, -18 },
	};

	#region Latitude
	//:unique<4295d894-0b8a-48bd-a0df-ab2e6902efed>
	public const string LatitudePropertyName = nameof(Latitude);

	//:unique<c5c253e2-b635-411e-ba05-c10f2bce8886>
	private double latitude;
	#endregion

	#region Longitude
	//:unique<2f18e878-5bad-41e2-9abf-752eda62e024>
	public const string LongitudePropertyName = nameof(Longitude);

	//:unique<4a45b81a-03da-4138-b80a-19d321dcf11a>
	private double longitude;
	#endregion

	#region SunriseSunsetResult
	//:unique<db776ba5-f9e3-4d03-b16f-01574a280064>
	public const string SunriseSunsetResultPropertyName = nameof(SunriseSunsetResult);

	//:unique<28e910b1-e84a-4f43-9a5e-7292d3da78cb>
	private SunriseSunsetResult sunriseSunsetResult;
	#endregion

	#region SunriseSunsetType
	//:unique<3a2595d7-f379-4d8f-9aab-c65ea8389720>
	public const string SunriseSunsetTypePropertyName = nameof(SunriseSunsetType);

	//:unique<b82c4d10-5b60-4ac8-aa2c-14df64b25edf>
	private SunriseSunsetType sunriseSunsetType;
	#endregion

	#region UpperLimb
	//:unique<b886b1b0-ba36-415a-8c05-0b2ab122a640>
	public const string UpperLimbPropertyName = nameof(UpperLimb);

	//:unique<bd96d01f-b230-4b40-a92b-533e4039c4f5>
	private bool upperLimb;
	#endregion

	#region TimeZone
	//:unique<c3681fb0-1b63-46b6-858a-fe73b9a4b490>
	public const string TimeZonePropertyName = nameof(TimeZone);

	//:unique<b42b4141-2541-4576-912c-431a8cea3eff>
	private TimeZone timeZone;
	#endregion

	#endregion
	#region INodeExtension Implementation

	//:unique<4b40e40a-f7ff-4d14-8771-7b26986ccad8>
	public override string ComposeName()
	{
		return $"{nameof(SunriseSunsetProvider)} ({Id})";
	}

	//:unique<31f486a3-9f32-4425-8034-be39a540ff15>
	public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
	{
		// Starts from the base rules and adds one when TimeZone is null or deleted, because
		// ProcessSunriseSunset dereferences it to build the offset.
		HashSet<BrokenBoardRule> result = base.GetBrokenBoardRules();

		if (TimeZone.IsNullOrDeleted())
		{
			result.Add(new BrokenBoardRule(this, "TimeZone is missing."));
		}

		return result;
	}

	//:unique<a3f54637-04a8-40fc-8e7a-618ef855ba43>
	public override void LoadFromJsonNode(JsonNode jsonNode)
	{
		base.LoadFromJsonNode(jsonNode);

		// Missing keys fall back to defaults: 0 for both coordinates and UpperLimbDefaultValue for
		// the flag.
		Latitude = jsonNode[LatitudePropertyName]?.GetValue<double>() ?? 0d;
		Longitude = jsonNode[LongitudePropertyName]?.GetValue<double>() ?? 0d;
		UpperLimb = jsonNode[UpperLimbPropertyName]?.GetValue<bool>() ?? UpperLimbDefaultValue;
		// Enums are stored by name. A missing key defaults to Horizon and Sunrise, while a name
		// that matches no member makes Enum.Parse throw.
		SunriseSunsetType = Enum.Parse<SunriseSunsetType>(jsonNode[SunriseSunsetTypePropertyName]?.GetValue<string>() ?? VELTETOR.BOMES.Persistent.SunriseSunsetType.Horizon.ToString());
		SunriseSunsetResult = Enum.Parse<SunriseSunsetResult>(jsonNode[SunriseSunsetResultPropertyName]?.GetValue<string>() ?? VELTETOR.BOMES.Persistent.SunriseSunsetResult.Sunrise.ToString());

		// The zone is looked up by its TimeZoneId string within the transaction; an absent or
		// blank value leaves the current TimeZone untouched.
		string? timeZoneId = jsonNode[TimeZonePropertyName]?.GetValue<string>();
		if (!string.IsNullOrWhiteSpace(timeZoneId))
		{
			TimeZone = ElrivioSession.FindObjectInTransaction<TimeZone>(i => i.TimeZoneId == timeZoneId, timeZoneId);
		}
	}

	//:unique<ef2227c9-2774-44f7-be13-37e0eee8edf1>
	public override JsonObject ToJsonObject()
	{
		JsonObject result = base.ToJsonObject();

		// Writes the same keys LoadFromJsonNode reads, with enums as names and TimeZone as its
		// TimeZoneId string (null when unset), so a saved node reloads with the same settings.
		result[LatitudePropertyName] = Latitude;
		result[LongitudePropertyName] = Longitude;
		result[UpperLimbPropertyName] = UpperLimb;
		result[SunriseSunsetTypePropertyName] = SunriseSunsetType.ToString();
		result[SunriseSunsetResultPropertyName] = SunriseSunsetResult.ToString();
		result[TimeZonePropertyName] = TimeZone?.TimeZoneId;

		return result;
	}
	#endregion

	#region IProcessingNodeRuleSet Implementation

	//:unique<b2bb9a56-224e-469a-9a63-8d72e15af392>
	bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.SunriseSunsetProviderDetail.CanPullFromSourceNode;

	//:unique<37d40036-15f5-4831-8f97-fd3a1c13a5bd>
	bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.SunriseSunsetProviderDetail.CanSourcePushToThisNode;

	//:unique<e1cc9f73-8fbc-40c0-9567-bd170529759b>
	bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.SunriseSunsetProviderDetail.CanTargetPullFromThisNode;

	//:unique<c94c2c49-3a5c-499a-b0e9-cef856bc6c10>
	bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.SunriseSunsetProviderDetail.CanPushToTargetNode;

	//:unique<37edf442-7f38-4177-b70a-dcb540a0843d>
	bool IProcessingNodeRuleSet.IsPullableInputRequired => false;

	//:unique<a5f4cb4a-7524-4772-9cea-92f2f9eb3191>
	byte IProcessingNodeRuleSet.MinInputCount => 0;

	//:unique<0f9cbf23-a443-4388-8e6f-d5329292f4b9>
	byte IProcessingNodeRuleSet.MaxInputCount => 0;

	//:unique<46a34b52-c293-41b9-9241-fc72f9bb475a>
	byte IProcessingNodeRuleSet.MinOutputCount => 1;

	//:unique<34c3a898-5da1-49b3-81d6-21723b018160>
	byte IProcessingNodeRuleSet.MaxOutputCount => 255;
	#endregion

	#region Execution

	//:unique<4f96241c-ecf1-46c3-83b9-a86f0b38a081>
	protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
	{
		// The signal is stamped with context.StartDate, while GetValue computes for the current
		// date from DateTimeProvider.Now. The result is written to diagnostics before it is pushed
		// to every output.
		SignalValue output = new SignalValue(context.StartDate, GetValue());
		context.Diagnostics.WriteResult(output, true);
		await NodeRunner.PushValuesToAllOutputsAsync(output, context.Diagnostics, cancellationToken);
	}

	//:unique<c567de72-90f0-4768-aed1-81c3b782aca6>
	private double GetValue()
	{
		// DayLength is routed to ProcessDayLength, and every other result goes through
		// ProcessSunriseSunset. Only the date part of Now is used, so repeated runs on one day
		// compute from the same date.
		if (SunriseSunsetResult != VELTETOR.BOMES.Persistent.SunriseSunsetResult.DayLength)
		{
			return ProcessSunriseSunset(DateTimeProvider.Now.Date);
		}

		return ProcessDayLength(DateTimeProvider.Now.Date);
	}

	//:unique<2d350776-ee31-4f18-bb39-4d8241afe5a3>
	private double ProcessDayLength(DateTime date)
	{
		// SunriseSunsetTypeMapping turns the type into an angle in degrees: -0.5833… (35
		// arcminutes) for Horizon, then -6, -12 and -18 for Civil, Nautical and Astronomical. A
		// type missing from the mapping throws KeyNotFoundException. Longitude precedes Latitude
		// in the argument order, and no time-zone offset is applied to this result.
		return Sunriset.DayLen(date.Year, date.Month, date.Day, Longitude, Latitude, SunriseSunsetTypeMapping[SunriseSunsetType], UpperLimb);
	}

	//:unique<9477b424-1dfa-4c73-a4fa-88009e268eec>
	private double ProcessSunriseSunset(DateTime date)
	{
		// Uses the same mapping and argument order as ProcessDayLength; both times come back
		// through out parameters, and only one of them is returned.
		Sunriset.SunriseSunset(date.Year, date.Month, date.Day, Longitude, Latitude, SunriseSunsetTypeMapping[SunriseSunsetType], UpperLimb, out double sunrise, out double sunset);
		// Needs a non-null TimeZone whose TimeZoneId is a system zone id; FindSystemTimeZoneById
		// throws if the id is unknown on this machine.
		TimeZoneInfo timeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZone!.TimeZoneId);

		// The offset starts from the zone's standard offset and adds one hour when the date falls
		// in daylight saving time. Example: raw sunrise 4.25 in a zone with base offset +1 on a
		// daylight-saving date gives 4.25 + 1 + 1 = 6.25.
		double resultOffset = timeZone.BaseUtcOffset.TotalHours;
		if (timeZone.IsDaylightSavingTime(date))
		{
			resultOffset += 1;
		}

		switch (SunriseSunsetResult)
		{
			case VELTETOR.BOMES.Persistent.SunriseSunsetResult.Sunrise:
				{
					return sunrise + resultOffset;
				}

			case VELTETOR.BOMES.Persistent.SunriseSunsetResult.Sunset:
				{
					return sunset + resultOffset;
				}

			// DayLength never reaches here through GetValue; any other value throws
			// NotSupportedException.
			default:
				{
					throw new NotSupportedException();
				}
		}
	}
	#endregion

	#region Configuration

	//:unique<248899b4-ce44-4e59-a443-5adfe090c7cd>
	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		// Registers the same inheritance and deferred-deletion settings the class attributes
		// declare, plus optimistic locking, auditing, notification and a fixed type id.
		EntityBuilder<SunriseSunsetProvider> entityBuilder = modelBuilder.Entity<SunriseSunsetProvider>()
			.Parent(modelBuilder.Entity<ExecutableNode>())
			.MapInheritance(MapInheritanceType.OwnTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable(true)
			.IsNotifiable(true)
			.TypeId(new Guid("d1c10b4d-c18f-43cc-96cb-cabadc806251"));

		// The factory passes the builder's session to the only constructor.
		entityBuilder.Constructor(x => new SunriseSunsetProvider(x.Session));

		// Each persistent member gets a getter and setter that go through the public properties,
		// so model-driven writes run SetPropertyValue and the same change handling as direct
		// assignment.
		entityBuilder.Property<double>(LatitudePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.Latitude)
			.Setter((obj, value) => obj.Latitude = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityBuilder.Property<double>(LongitudePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.Longitude)
			.Setter((obj, value) => obj.Longitude = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityBuilder.Property<bool>(UpperLimbPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.UpperLimb)
			.Setter((obj, value) => obj.UpperLimb = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityBuilder.Property<SunriseSunsetResult>(SunriseSunsetResultPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.SunriseSunsetResult)
			.Setter((obj, value) => obj.SunriseSunsetResult = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityBuilder.Property<SunriseSunsetType>(SunriseSunsetTypePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.SunriseSunsetType)
			.Setter((obj, value) => obj.SunriseSunsetType = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		// TimeZone is registered with the same association name as its Association attribute, as
		// an independent association; TimeZoneRefId is not registered here.
		entityBuilder.Property<TimeZone>(TimeZonePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Association("SunriseSunsetProviders-TimeZone", AssociationType.Independent)
			.Getter(x => x.TimeZone)
			.Setter((obj, value) => obj.TimeZone = value)
			.IsAuditable(true)
			.IsNotifiable(true);
	}
	#endregion
}
#endregion
