/*
 * Persists the settings of a function node, an ExecutableNode stored in its parent's table. The
 * settings cover how the node computes (a mode, a custom script or a linked StoredFunction), how
 * it aggregates input, and how many inputs and outputs it allows. Every setter goes through
 * SetPropertyValue with the matching name constant, and OnChangedInternal passes each change to
 * OnChangedCore, which asks for a board versioning entry for all ten persisted settings. New
 * instances get their defaults in AfterConstructionInternal. RegisterEntity describes the same
 * properties to the ModelBuilder, so the attributes, the name constants, the change switch and the
 * mappings must stay aligned.
 */
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;

using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent;

public sealed partial class FunctionNode
{
    #region Persistent field and property declaration

    /// <summary>
    /// Each backing field is written only by its property setter, through SetPropertyValue under
    /// the matching name constant.
    /// </summary>
    private ComputationMode computationMode;

    /// <summary>
    /// The name constants come from nameof, so they always equal the property names. They are the
    /// keys passed to SetPropertyValue and to the mappings in RegisterEntity, and they match the
    /// nameof cases in OnChangedCore.
    /// </summary>
    public const string ComputationModePropertyName = nameof(FunctionNode.ComputationMode);

    public const string CustomScriptPropertyName = nameof(FunctionNode.CustomScript);

    /// <summary>
    /// The -1 goes both to the Size attribute on CustomScript and to the Size mapping in
    /// RegisterEntity, so both places change together when this constant changes.
    /// </summary>
    public const int CustomScriptPropertySize = -1;

    private FunctionNodeMode functionNodeMode;

    public const string FunctionNodeModePropertyName = nameof(FunctionNode.FunctionNodeMode);

    private AggregationLevel inputAggregationLevel;

    public const string InputAggregationLevelPropertyName = nameof(FunctionNode.InputAggregationLevel);

    private bool isPullableInputRequired;

    public const string IsPullableInputRequiredPropertyName = nameof(FunctionNode.IsPullableInputRequired);

    /// <summary>
    /// The four counts are bytes, so each bound lies between 0 and 255, and the setters store
    /// whatever byte they are given.
    /// </summary>
    private byte maxInputCount;

    public const string MaxInputCountPropertyName = nameof(FunctionNode.MaxInputCount);

    private byte maxOutputCount;

    public const string MaxOutputCountPropertyName = nameof(FunctionNode.MaxOutputCount);

    private byte minInputCount;

    public const string MinInputCountPropertyName = nameof(FunctionNode.MinInputCount);

    private byte minOutputCount;

    public const string MinOutputCountPropertyName = nameof(FunctionNode.MinOutputCount);

    private StoredFunction storedFunction;

    public const string StoredFunctionPropertyName = nameof(FunctionNode.StoredFunction);


    /// <summary>
    /// ImmediatePostData makes an editor post the value as soon as it changes, so a dependent view
    /// refreshes while the user is still editing the object.
    /// </summary>
    [ImmediatePostData]
    public ComputationMode ComputationMode
    {
        get
        {
            return computationMode;
        }
        set
        {
            SetPropertyValue(ComputationModePropertyName, ref computationMode, value);
        }
    }

    /// <summary>
    /// CustomScript is shown in the code editor named by the alias with C# script syntax, and its
    /// Size uses the same constant as the mapping.
    /// </summary>
    [ImmediatePostData]
    [EditorAlias("ELRIVIO CodePropertyEditor")]
    [Size(FunctionNode.CustomScriptPropertySize)]
    [CodeEditorOptions(CodeEditorSyntax.CSharpScript)]
    public string CustomScript
    {
        get
        {
            return customScript;
        }
        set
        {
            // The script is stored trimmed. TrimToEmptyString is applied to every assigned value,
            // including null.
            SetPropertyValue(CustomScriptPropertyName, ref customScript, value.TrimToEmptyString());
        }
    }

    [ImmediatePostData]
    public FunctionNodeMode FunctionNodeMode
    {
        get
        {
            return functionNodeMode;
        }
        set
        {
            SetPropertyValue(FunctionNodeModePropertyName, ref functionNodeMode, value);
        }
    }

    [ImmediatePostData]
    public AggregationLevel InputAggregationLevel
    {
        get
        {
            return inputAggregationLevel;
        }
        set
        {
            SetPropertyValue(InputAggregationLevelPropertyName, ref inputAggregationLevel, value);
        }
    }

    [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    [ImmediatePostData]
    public bool IsPullableInputRequired
    {
        get
        {
            return isPullableInputRequired;
        }
        set
        {
            SetPropertyValue(IsPullableInputRequiredPropertyName, ref isPullableInputRequired, value);
        }
    }

    [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public byte MaxInputCount
    {
        get
        {
            return maxInputCount;
        }
        set
        {
            SetPropertyValue(MaxInputCountPropertyName, ref maxInputCount, value);
        }
    }

    [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public byte MaxOutputCount
    {
        get
        {
            return maxOutputCount;
        }
        set
        {
            SetPropertyValue(MaxOutputCountPropertyName, ref maxOutputCount, value);
        }
    }

    [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public byte MinInputCount
    {
        get
        {
            return minInputCount;
        }
        set
        {
            SetPropertyValue(MinInputCountPropertyName, ref minInputCount, value);
        }
    }

    [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
    public byte MinOutputCount
    {
        get
        {
            return minOutputCount;
        }
        set
        {
            SetPropertyValue(MinOutputCountPropertyName, ref minOutputCount, value);
        }
    }

    /// <summary>
    /// The criteria string expands to StoredFunctionType = 'FunctionNode', so only stored functions
    /// of that type are offered. The association name and this criteria are repeated word for word
    /// in RegisterEntity.
    /// </summary>
    [ImmediatePostData]
    [DataSourceCriteria($"StoredFunctionType = '{nameof(StoredFunctionType.FunctionNode)}'")]
    [Association("FunctionNodes-StoredFunction")]
    public StoredFunction StoredFunction
    {
        get
        {
            return storedFunction;
        }
        set
        {
            SetPropertyValue(StoredFunctionPropertyName, ref storedFunction, value);
        }
    }



    /// <summary>
    /// The reference is exchanged by id. Assignments are ignored while the object loads, null
    /// clears the link, and an unknown id throws instead of leaving the link unchanged.
    /// </summary>
    [RefId]
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias($"{nameof(StoredFunction)}.{nameof(StoredFunction.Id)}")]
    public int? StoredFunctionRefId
    {
        get
        {
            // The id is derived from the linked function rather than stored, so it is null
            // whenever no function is linked.
            return this.StoredFunction?.Id;
        }
        set
        {
            if (IsLoading)
            {
                return;
            }

            if (value.HasValue is false)
            {
                this.StoredFunction = null;
                return;
            }

            // Example: assigning 42 when the session holds no StoredFunction with key 42 throws
            // before the assignment runs, so the previous link is still in place afterwards.
            this.StoredFunction = this.ElrivioSession.GetObjectByKey<StoredFunction>(value.Value)
                ?? throw new InvalidOperationException($"The record of type '{nameof(StoredFunction)}' with the key '{value}' was not found!");
        }
    }

    #endregion

    /// <summary>
    /// RegisterEntity registers this constructor as the factory, passing it the session that the
    /// Elrivio session wraps.
    /// </summary>
    public FunctionNode(Session session) : base(session)
    {
    }

    /// <summary>
    /// New nodes start in Custom mode with counts 0 to 255 and no pull requirement. JSON loading
    /// later overrides these values where fields are present.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        // The base initialisation runs first. The defaults below are then assigned through the
        // setters, so they pass through SetPropertyValue like any other edit.
        base.AfterConstructionInternal();

        this.IsPullableInputRequired = FunctionNode.IsPullableInputRequiredDefaultValue;
        this.MaxInputCount = FunctionNode.MaxInputCountDefaultValue;
        this.MaxOutputCount = FunctionNode.MaxOutputCountDefaultValue;
        this.MinInputCount = FunctionNode.MinInputCountDefaultValue;
        this.MinOutputCount = FunctionNode.MinOutputCountDefaultValue;

        this.AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        this.FunctionNodeMode = FunctionNodeMode.Custom;
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName,
        object oldValue, object newValue)
    {
        // The base handling runs first, and then the node-specific reaction in OnChangedCore.
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Any change to a setting that affects computation registers a board versioning entry.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // Properties are matched by name, and names not listed cause no versioning call.
        // StoredFunctionRefId is not listed, but its setter assigns StoredFunction, which is
        // listed.
        switch (propertyName)
        {
            case nameof(this.CustomScript):
            case nameof(this.IsPullableInputRequired):
            case nameof(this.MaxInputCount):
            case nameof(this.MinInputCount):
            case nameof(this.MaxOutputCount):
            case nameof(this.MinOutputCount):
            case nameof(this.StoredFunction):
            case nameof(this.InputAggregationLevel):
            case nameof(this.ComputationMode):
            case nameof(this.FunctionNodeMode):
                {
                    // The call is made once per changed property, so an edit that changes several
                    // listed properties calls it several times.
                    this.TryRegisterMonitoringBoardVersioning();
                    break;
                }
        }
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        OnSavingCore();
    }

    private void OnSavingCore()
    {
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

        CheckModelCore();
    }

    private void CheckModelCore()
    {
    }

    /// <summary>
    /// The mappings mirror the attributes on the properties. A new persisted property must be
    /// registered here and added to OnChangedCore and to the JSON methods.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // ParentTable mapping stores the node's columns in the table of ExecutableNode. The TypeId
        // is a literal GUID fixed for this type, and the flags repeat the options set on the
        // type's other registrations.
        var functionNode = modelBuilder.Entity<FunctionNode>()
            .Parent(modelBuilder.Entity<ExecutableNode>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("0749787d-1c5f-42c5-ad42-2fcb68d6bdc3"));
        // This is the factory the model uses to build instances; it hands the wrapped session to
        // the constructor.
        functionNode.Constructor(x => new FunctionNode(x.Session));

        // Each mapping names the property with its constant and routes get and set through the
        // public property, so setter rules such as trimming CustomScript still apply. Each
        // property is marked auditable and notifiable.
        functionNode.Property<string>(CustomScriptPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.CustomScript)
            .Setter((obj, value) => obj.CustomScript = value)
            .Size(FunctionNode.CustomScriptPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<bool>(IsPullableInputRequiredPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.IsPullableInputRequired)
            .Setter((obj, value) => obj.IsPullableInputRequired = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<byte>(MaxInputCountPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.MaxInputCount)
            .Setter((obj, value) => obj.MaxInputCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<byte>(MaxOutputCountPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.MaxOutputCount)
            .Setter((obj, value) => obj.MaxOutputCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<byte>(MinInputCountPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.MinInputCount)
            .Setter((obj, value) => obj.MinInputCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<byte>(MinOutputCountPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.MinOutputCount)
            .Setter((obj, value) => obj.MinOutputCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<ComputationMode>(ComputationModePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ComputationMode)
            .Setter((obj, value) => obj.ComputationMode = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<FunctionNodeMode>(FunctionNodeModePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.FunctionNodeMode)
            .Setter((obj, value) => obj.FunctionNodeMode = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        functionNode.Property<AggregationLevel>(InputAggregationLevelPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.InputAggregationLevel)
            .Setter((obj, value) => obj.InputAggregationLevel = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The association name and the criteria repeat the attributes on StoredFunction. ManyToOne
        // lets many nodes share one stored function.
        functionNode.Property<StoredFunction>(StoredFunctionPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("FunctionNodes-StoredFunction", AssociationType.ManyToOne)
            .Getter(x => x.StoredFunction)
            .Setter((obj, value) => obj.StoredFunction = value)
            .IsAuditable(true)
            .IsNotifiable(true)
            .DataSourceCriteria($"StoredFunctionType = '{nameof(StoredFunctionType.FunctionNode)}'");
    }
}
