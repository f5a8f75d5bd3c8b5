/*
 * Defines a persisted processing node that runs a configured SQL command against an MSSQL or
 * PostgreSQL data source, groups the returned signal values by code, and pushes each group to the
 * output whose target node has a matching code. The code of each row can first be rewritten by an
 * optional template, and OutputCompletionMode decides whether rows with no matching output are
 * skipped, reported as warnings or treated as errors. ExecuteAsyncCore drives the run:
 * ReadDataAsync builds the reader with GetSqlReaderCore, normalizes each code with
 * NormalizeSignalCode, then the grouped values are pushed concurrently and all responses are
 * logged together. The rest of the class maps its settings to JSON, board rule checks and the
 * persistence model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json.Nodes;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Localization;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Database query node
/// 
/// It is reading data from Sql source and routes each row to the output matching its normalized "Code".
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class SqlReader : ExecutableNode, IProcessingNodeWithPrioritizedOutputs, IProcessingNodeRuleSet, IDataSourceProvider
{
	public const int MAX_RESULT_COUNT = 1000;

	/// <summary>
	/// Created lazily by SqlReaderOutputs and kept for the object's lifetime, so the change handler
	/// is attached only once.
	/// </summary>
	private XPCollection<NamedNodeOutput>? sqlReaderOutputs;


	public const string OutputCodeTemplatePropertyName = nameof(OutputCodeTemplate);

	public const int OutputCodeTemplatePropertySize = 255;

	private string outputCodeTemplate = string.Empty;

	[ToolTip("This field displays a sample of how the code from SQL query will be " +
	         "transformed, based on the current template entered in the " +
	         "'OutputCodeTemplate' field. The sample shows the placeholder " +
	         "'NewCode' where the identification obtained from the SQL query will be inserted. " +
	         "For example, you might enter 'bs-temperature-${__Code}' to see how it will be formatted.")]
	public string OutputCodeExample
	{
		// Uses the same placeholder values as NormalizeSignalCode, with the literal "NewCode" in
		// place of a real row code, so the editor can preview a template; note it passes false to
		// GetMessage where normalization passes true.
		get
		{
			var placeHolderValues = GetStringTemplateValues("NewCode");
			return PublisherHelper.GetMessage(outputCodeTemplate, placeHolderValues, false);
		}
	}


	[NonPersistent]
	[MemberDesignTimeVisibility(false)]
	[NonCloneable]
	public Func<SqlSignalReader.ISqlSignalValueReader>? CreateCustomSqlSignalValueReader { get; set; }


	/// <summary>
	/// The prioritized outputs are the same NamedNodeOutput objects exposed by SqlReaderOutputs.
	/// </summary>
	IEnumerable<IPrioritizedProcessingFlowOutput> IProcessingNodeWithPrioritizedOutputs.PrioritizedOutputs => SqlReaderOutputs;


	[Aggregated]
	public XPCollection<NamedNodeOutput> SqlReaderOutputs
	{
		get
		{
			// The collection is a filtered view over OutputFlows that keeps only NamedNodeOutput
			// instances, matched by full type name in the criteria.
			if (sqlReaderOutputs == null)
			{
				var xpCollection =
					new XPCollection<ProcessingFlowOutput>(OutputFlows,
					                                       CriteriaOperator.Parse("IsInstanceOfType(This, ?)", typeof(NamedNodeOutput).FullName));
				sqlReaderOutputs = new XPCollection<NamedNodeOutput>(xpCollection);
				// Without this handler, outputs added or removed through SqlReaderOutputs would
				// not reach OutputFlows.
				sqlReaderOutputs.CollectionChanged += FunctionNodeOutputs_CollectionChanged;
			}

			return sqlReaderOutputs;
		}
	}

	/// <summary>
	/// Mirrors adds and removes on the filtered collection back into OutputFlows; other change
	/// types are ignored.
	/// </summary>
	private void FunctionNodeOutputs_CollectionChanged(object sender, XPCollectionChangedEventArgs e)
	{
		if (e.CollectionChangedType == XPCollectionChangedType.AfterAdd)
		{
			OutputFlows.Add((NamedNodeOutput)e.ChangedObject);
		}
		else if (e.CollectionChangedType == XPCollectionChangedType.AfterRemove)
		{
			OutputFlows.Remove((NamedNodeOutput)e.ChangedObject);
		}
	}

	#region ToFromJson

	public override JsonObject ToJsonObject()
	{
		var jsonObject = base.ToJsonObject();
		// Data source and measurement unit are written by Code rather than by key, and Timeout is
		// written as its raw value in hours.
		jsonObject[OutputCodeTemplatePropertyName] = OutputCodeTemplate;
		jsonObject[SqlCommandPropertyName] = SqlCommand;
		jsonObject[TimeoutPropertyName] = Timeout;
		jsonObject[OutputCompletionModePropertyName] = OutputCompletionMode.ToString();
		jsonObject[SqlDataSourcePropertyName] = SqlDataSource?.Code;
		jsonObject[MeasurementUnitPropertyName] = MeasurementUnit?.Code;
		return jsonObject;
	}

	public override void LoadFromJsonNode(JsonNode jsonNode)
	{
		base.LoadFromJsonNode(jsonNode);

		// String properties missing from the JSON become null and are then handled by their
		// setters.
		OutputCodeTemplate = jsonNode[OutputCodeTemplatePropertyName]?.GetValue<string>();
		SqlCommand = jsonNode[SqlCommandPropertyName]?.GetValue<string>();
		Timeout = jsonNode[TimeoutPropertyName].GetValue<double>();
		// A missing mode falls back to Skip; an unknown name makes Enum.Parse throw.
		OutputCompletionMode = Enum.Parse<OutputCompletionMode>(jsonNode[OutputCompletionModePropertyName]?.GetValue<string>() ?? nameof(OutputCompletionMode.Skip));
		SqlDataSource = JsonExportHelper.FindDataSourceByCode<SqlDataSource>(ElrivioSession, jsonNode, SqlDataSourcePropertyName);

		// When the unit is absent from the JSON, the current MeasurementUnit is kept unchanged.
		if (jsonNode[MeasurementUnitPropertyName] != null)
		{
			var unitCode = jsonNode[MeasurementUnitPropertyName].GetValue<string>();
			MeasurementUnit = ElrivioSession.FindObjectInTransaction<MeasurementUnit>(x => x.Code == unitCode, unitCode);
		}
	}
	#endregion

	/// <summary>
	/// Each check runs on its own, so a node with no data source, no command and no active output
	/// reports all three rules.
	/// </summary>
	public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
	{
		var result = base.GetBrokenBoardRules();

		if (SqlDataSource.IsNullOrDeleted())
		{
			result.Add(new BrokenBoardRule(this, LocalizationResource.SqlReader_SqlDataSourceIsMissing));
		}
		if (string.IsNullOrWhiteSpace(SqlCommand))
		{
			result.Add(new BrokenBoardRule(this, LocalizationResource.SqlReader_SqlCommandIsMissing));
		}
		if (this.GetOutputs(true).Any() == false)
		{
			result.Add(new BrokenBoardRule(this, LocalizationResource.SqlReader_ThereIsNoActiveOutput));
		}

		return result;
	}

	protected override void CreateTooltipContentInternal(StringBuilder builder)
	{
		base.CreateTooltipContentInternal(builder);

		// The SQL text is shortened with Truncate(100) so long commands do not flood the tooltip.
		builder.AppendLine($"<b>{LocalizationResource.Tooltip_Sql}</b> {SqlCommand.Truncate(100)}");
	}

	/// <summary>
	/// With no template the code is returned as-is; otherwise it is substituted for __Code along
	/// with the resource and board values. For example, the template bs-temperature-${__Code} is
	/// meant to turn a row code T1 into bs-temperature-T1.
	/// </summary>
	public string NormalizeSignalCode(string code)
	{
		if (!string.IsNullOrWhiteSpace(OutputCodeTemplate))
		{
			var paceHolderValues = GetStringTemplateValues(code);
			return PublisherHelper.GetMessage(OutputCodeTemplate, paceHolderValues, true);
		}

		return code;
	}

	public async Task<Dictionary<OutputKey, List<Interactions.ISignalValue>>> ReadDataAsync(NodeExecutionContext context, DataSourceAvailabilityManager availabilityManager,
	                                                                                         CancellationToken cancellationToken = default)
	{
		// Chosen per call, so a custom factory or a changed data source takes effect on the next
		// read.
		var sqlReader = this.GetSqlReaderCore();

		context.Diagnostics.WriteInfo("Reading data ... ", false);

		var rows = await sqlReader.ReadDataAsync(SqlCommand, availabilityManager, cancellationToken);
		var output = new Dictionary<OutputKey, List<Interactions.ISignalValue>>();
		// Rows are grouped by normalized code in read order: codes A, A, B give two keys, A
		// holding two values and B one.
		foreach (var value in rows)
		{
			if (string.IsNullOrWhiteSpace(value.Code))
			{
				// A row without a code cannot be routed, so the whole read fails instead of
				// dropping it.
				throw new InvalidOperationException($"SQL Reader returned row with empty Code! Value: {value}");
			}

			var normalizedSignalCode = NormalizeSignalCode(value.Code);
			var key = new OutputKey(normalizedSignalCode);

			if (!output.TryGetValue(key, out var signals))
			{
				signals = new List<Interactions.ISignalValue>();
				output[key] = signals;
			}

			signals.Add(value);
		}

		// The count is of all rows read, not of distinct codes.
		if (context.Diagnostics.IsDiagnosticEnabled)
		{
			context.Diagnostics.WriteInfo($"OK (Count: {rows.Count})", true);
		}
		
		return output;
	}

	protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
	{
		var values = await ReadDataAsync(context, NodeRunner.GetAvailabilityManager(true), cancellationToken);
		// Routing is keyed by the Code of the node each active output feeds; outputs whose target
		// node or its code is null are left out. Two outputs whose target nodes share a code make
		// ToDictionary throw.
		var outputFlows = this.GetOutputs(true)
		                      .Where(x => x.ProcessingFlow.ProcessingFlowInput.InputToNode != null
		                                  && x.ProcessingFlow.ProcessingFlowInput.InputToNode.Code != null)
		                      .ToDictionary(x => new OutputKey(x.ProcessingFlow.ProcessingFlowInput.InputToNode!.Code!));

		var pushTasks = new List<Task<Interactions.PushResponse>>();
		foreach (var value in values)
		{
			// The normalized signal code from ReadDataAsync must equal a target node code for its
			// values to be pushed.
			if (outputFlows.TryGetValue(value.Key, out var output))
			{
				var pushRequest = Interactions.PushRequest.Create(output, value.Value, DateTimeProvider.Now);
				context.Diagnostics.WriteResult(pushRequest.Values.Values, false);
				// Pushes are started without awaiting, so all matched outputs run at the same
				// time.
				var task = output.PushAsync(pushRequest, cancellationToken);
				pushTasks.Add(task);
			}
			else
			{
				// Error mode stops the run at the first unmatched code, before the later codes are
				// looked at.
				if (OutputCompletionMode == OutputCompletionMode.Error)
				{
					throw new InvalidDataException($"The output with code {value.Key} doesn't exist! ");
				}
				
				if (OutputCompletionMode == OutputCompletionMode.Skip)
				{
					if (context.Diagnostics.IsDiagnosticEnabled)
					{
						context.Diagnostics.WriteInfo($" - skipped - output with code {value.Key} doesn't exist!", true);
					}
				}
				else if (OutputCompletionMode == OutputCompletionMode.Warning)
				{
					if (context.Diagnostics.IsDiagnosticEnabled)
					{
						context.Diagnostics.WriteWarning($" - [WARNING] output with code {value.Key} doesn't exist!", true);	
					}
				}
				else
				{
					// Any mode other than Error, Skip and Warning is rejected here.
					throw ElrivioNotSupportedException.Create(OutputCompletionMode);
				}
			}
		}

		// Waits for every started push; the responses are logged only once all of them have
		// finished.
		var pushResponses = await TaskUtilsExtended.WithAggregateException(Task.WhenAll(pushTasks));
		context.Diagnostics.LogPushResponse(pushResponses);
	}

	[SuppressMessage("Style", "IDE0046:Convert to conditional expression")]
	private SqlSignalReader.ISqlSignalValueReader GetSqlReaderCore()
	{
		// A custom factory takes precedence and skips the data source check entirely.
		if (CreateCustomSqlSignalValueReader != null)
		{
			return CreateCustomSqlSignalValueReader();
		}

		// From here on a data source is required, and its engine picks the reader type.
		ElrivioInvalidOperationException.ThrowIfNull(SqlDataSource, SqlDataSourcePropertyName);

		var databaseEngineKind = SqlDataSource.GetDatabaseEngine();
		switch (databaseEngineKind)
		{
			case DatabaseEngine.MSSQL:
				// Both readers get the connection string, the data source's connection timeout and
				// this node's command timeout passed through ToPositive.
				return new SqlSignalReader.MssqlSignalValueReader(SqlDataSource.GetConnectionString(), SqlDataSource.ConnectionTimeoutAsTimeSpan(), TimeoutAsTimeSpan().ToPositive());

			case DatabaseEngine.PostgreSql:
				return new SqlSignalReader.PgsqlSignalValueReader(SqlDataSource.GetConnectionString(), SqlDataSource.ConnectionTimeoutAsTimeSpan(), TimeoutAsTimeSpan().ToPositive());

			default:
				throw ElrivioNotSupportedException.Create(databaseEngineKind);
		}
	}

	/// <summary>
	/// Keys are the placeholder names a template may use; with no Resource, its code becomes an
	/// empty string but its name stays null. MonitoringBoard is dereferenced and must be set.
	/// </summary>
	private Dictionary<string, string> GetStringTemplateValues(string code)
	{
		return new Dictionary<string, string>
		{
			["__Resource.Code"] = Resource?.Code ?? "",
			["__Resource.Name"] = Resource?.ToString(),
			["__Board.Name"] = MonitoringBoard.ToString(),
			["__Board.Guid"] = MonitoringBoard.Guid.ToString(),
			["__Code"] = code
		};
	}

	public override string ComposeName()
	{
		// A node with no data source still gets a name, for example "(SSP)  <guid> (Skip)" with an
		// empty name part.
		return $"(SSP) {StringUtils.Coalesce(SqlDataSource?.Name, string.Empty)} {Guid} ({OutputCompletionMode})";
	}

	DataSource IDataSourceProvider.DataSource => SqlDataSource;

	bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.SqlReaderDetail.CanPullFromSourceNode;

	bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.SqlReaderDetail.CanSourcePushToThisNode;

	bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.SqlReaderDetail.CanTargetPullFromThisNode;

	bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.SqlReaderDetail.CanPushToTargetNode;

	bool IProcessingNodeRuleSet.IsPullableInputRequired => false;

	/// <summary>
	/// The node takes no inputs, since MinInputCount and MaxInputCount are both 0, and may have up
	/// to 255 outputs.
	/// </summary>
	byte IProcessingNodeRuleSet.MinInputCount => 0;

	byte IProcessingNodeRuleSet.MaxInputCount => 0;

	byte IProcessingNodeRuleSet.MinOutputCount => 0;

	byte IProcessingNodeRuleSet.MaxOutputCount => byte.MaxValue;

	#region DevExpress

	public const string OutputCompletionModePropertyName = nameof(OutputCompletionMode);
	public const string SqlCommandPropertyName = nameof(SqlCommand);
	public const int SqlCommandPropertySize = 10000;
	public const string TimeoutPropertyName = nameof(Timeout);
	public const string MeasurementUnitPropertyName = nameof(MeasurementUnit);
	public const string SqlDataSourcePropertyName = nameof(SqlDataSource);

	private OutputCompletionMode outputCompletionMode;
	private string sqlCommand = string.Empty;
	private double timeout;
	private MeasurementUnit? measurementUnit;
	private SqlDataSource? sqlDataSource;

	/// <summary>
	/// Ten seconds, stored through SetTimeout as about 0.00278 hours.
	/// </summary>
	public static TimeSpan TimeoutDefaultValue => TimeSpan.FromSeconds(10);

	public SqlReader(Session session) : base(session) { }

	protected override void AfterConstructionInternal()
	{
		base.AfterConstructionInternal();

		// Runs only for newly constructed objects, so loaded records keep their stored timeout.
		SetTimeout(TimeoutDefaultValue);
	}

	protected override void OnLoading()
	{
		base.OnLoading();
	}

	protected override void OnLoaded()
	{
		base.OnLoaded();
	}

	protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string? propertyName, object oldValue, object newValue)
	{
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

		OnChangedCore(memberInfo, propertyName, oldValue, newValue);
	}

	/// <summary>
	/// Edits to these settings change what the board does, so each one registers board versioning.
	/// </summary>
	private void OnChangedCore(ElrivioMemberInfo memberInfo, string? propertyName, object oldValue, object newValue)
	{
		if (propertyName is SqlCommandPropertyName or OutputCodeTemplatePropertyName or TimeoutPropertyName
		    or OutputCompletionModePropertyName or SqlDataSourcePropertyName)
		{
			this.TryRegisterMonitoringBoardVersioning();
		}
	}

	protected override void OnSavingInternal()
	{
		base.OnSavingInternal();
	}

	protected override void OnSavedInternal()
	{
		base.OnSavedInternal();
	}

	protected override void OnDeletingInternal()
	{
		base.OnDeletingInternal();
	}

	protected override void OnDeletedInternal()
	{
		base.OnDeletedInternal();
	}

	public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
	{
		base.InitializePersistentPropertyCalculations(property);
	}

	protected override void CheckModel()
	{
		base.CheckModel();
	}

	[Size(OutputCodeTemplatePropertySize)] 
	public string OutputCodeTemplate
	{
		get => outputCodeTemplate;
		set
		{
			base.SetPropertyValue(OutputCodeTemplatePropertyName, ref outputCodeTemplate, value.TrimToEmptyString());
		}
	}


	[ImmediatePostData]
	public OutputCompletionMode OutputCompletionMode
	{
		get => outputCompletionMode;
		set => SetPropertyValue(OutputCompletionModePropertyName, ref outputCompletionMode, value);
	}


	[Size(SqlCommandPropertySize)] 
	public string SqlCommand
	{
		get => sqlCommand;
		set
		{
			base.SetPropertyValue(SqlCommandPropertyName, ref sqlCommand, value.TrimToEmptyString());
		}
	}

	/// <summary>
	/// The value is interpreted in hours: TimeoutAsTimeSpan and SetTimeout both convert through
	/// hours, so 0.5 means 30 minutes.
	/// </summary>
	[EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
	[TimeSpanEditorOptions(24, TimeSpanUnit.Second, "10000000d", "0h", "s|m", "0h", false)]
	public double Timeout
	{
		get => timeout;
		set => SetPropertyValue(TimeoutPropertyName, ref timeout, value);
	}

	public TimeSpan TimeoutAsTimeSpan()
	{
		// For the default 0.00278 this gives about 10 seconds, the command timeout passed to the
		// reader.
		return TimeSpan.FromHours(Timeout);
	}

	public void SetTimeout(TimeSpan value)
	{
		Timeout = value.TotalHours;
	}

	[ImmediatePostData]
	[Association("SqlReaders-MeasurementUnit")]
	public MeasurementUnit? MeasurementUnit
	{
		get => measurementUnit;
		set => SetPropertyValue(MeasurementUnitPropertyName, ref measurementUnit, value);
	}

	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias($"MeasurementUnit.{nameof(MeasurementUnit.Id)}")]
	[RefId]
	public int? MeasurementUnitRefId
	{
		get => MeasurementUnit?.Id;
		set
		{
			// Ignored while loading, so the alias does not override the association being
			// restored.
			if (IsLoading)
			{
				return;
			}

			if (value == null)
			{
				MeasurementUnit = null;
				return;
			}
			
			// An id with no matching record throws rather than leaving the unit unset.
			MeasurementUnit = ElrivioSession.GetObjectByKey<MeasurementUnit>(value.Value, false)
			                  ?? throw new InvalidOperationException($"The record of type 'MeasurementUnit' with the key '{value}' was not found!");
		}
	}


	[ImmediatePostData]
	[Association("SqlReaders-SqlDataSource")]
	public SqlDataSource? SqlDataSource
	{
		get => sqlDataSource;
		set => SetPropertyValue(SqlDataSourcePropertyName, ref sqlDataSource, value);
	}

	[Browsable(false)]
	[NonCloneable]
	[PersistentAlias($"SqlDataSource.{nameof(SqlDataSource.Id)}")]
	[RefId]
	public int? SqlDataSourceRefId
	{
		get => SqlDataSource?.Id;
		set
		{
			// Same rules as MeasurementUnitRefId: ignored while loading, null clears, an unknown
			// id throws.
			if (IsLoading)
			{
				return;
			}

			if (value == null)
			{
				SqlDataSource = null;
				return;
			}
			
			SqlDataSource = ElrivioSession.GetObjectByKey<SqlDataSource>(value.Value, false)
			                  ?? throw new InvalidOperationException($"The record of type 'SqlDataSource' with the key '{value}' was not found!");
		}
	}

	#region ElrivioModelBuilder

	/// <summary>
	/// Registers the type for the model builder with the same inheritance and deferred deletion as
	/// the class attributes, plus optimistic locking, auditing and notification; the fixed TypeId
	/// identifies this entity type.
	/// </summary>
	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		var entityTypeBuilder = modelBuilder
			.Entity<SqlReader>()
			.Parent(modelBuilder.Entity<ExecutableNode>())
			.MapInheritance(MapInheritanceType.ParentTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable(true)
			.IsNotifiable(true)
			.TypeId(new Guid("bf284913-7a3a-4f3f-a48d-f5741210291a"));

		// Each property is registered with getters and setters that route through the class
		// properties, so trimming and change tracking still apply.
		entityTypeBuilder.Constructor(x => new SqlReader(x.Session));

		entityTypeBuilder.Property<string>(OutputCodeTemplatePropertyName)
			.MemberType(ElrivioMemberType.Default)
			.Getter(x => x.OutputCodeTemplate)
			.Setter((obj, value) => obj.OutputCodeTemplate = value)
			.Size(OutputCodeTemplatePropertySize)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityTypeBuilder.Property<string>(SqlCommandPropertyName)
			.MemberType(ElrivioMemberType.Default)
			.Getter(x => x.SqlCommand)
			.Setter((obj, value) => obj.SqlCommand = value)
			.Size(SqlCommandPropertySize)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityTypeBuilder.Property<double>(TimeoutPropertyName)
			.MemberType(ElrivioMemberType.Default)
			.Getter(x => x.Timeout)
			.Setter((obj, value) => obj.Timeout = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		// Both references use simple aggregation associations named the same as the Association
		// attributes on the properties.
		entityTypeBuilder.Property<MeasurementUnit?>(MeasurementUnitPropertyName)
			.MemberType(ElrivioMemberType.Default)
			.Association("SqlReaders-MeasurementUnit", AssociationType.SimpleAggregation)
			.Getter(x => x.MeasurementUnit)
			.Setter((obj, value) => obj.MeasurementUnit = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityTypeBuilder.Property<OutputCompletionMode>(OutputCompletionModePropertyName)
			.MemberType(ElrivioMemberType.Default)
			.Getter(x => x.OutputCompletionMode)
			.Setter((obj, value) => obj.OutputCompletionMode = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityTypeBuilder.Property<SqlDataSource?>(SqlDataSourcePropertyName)
			.MemberType(ElrivioMemberType.Default)
			.Association("SqlReaders-SqlDataSource", AssociationType.SimpleAggregation)
			.Getter(x => x.SqlDataSource)
			.Setter((obj, value) => obj.SqlDataSource = value)
			.IsAuditable(true)
			.IsNotifiable(true);
	}
	#endregion

	#endregion
}
