/*
 * Builds the persistent model in a fixed sequence: SetupModel passes the builder to each entity's
 * own static RegisterEntity, then hands every type from GetDomainComponents to
 * builder.DomainComponent, and then registers each enum from GetEnums under its simple type name.
 * GetEnums and GetAdditionalExportedTypes each start from a generated list and append the result
 * of a hook method; both hooks currently return empty sequences. The generated entity list and the
 * generated RegisterEntity calls name the same types in the same order, so keeping them in step
 * means editing both, while the enum list is maintained separately.
 */
using System.Collections.Generic;
namespace VELTETOR.BOMES.Persistent.Model;

using VELTETOR.Enterprise.Xpo.Base;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Data.Filtering;
using DevExpress.Data;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.ExceptionServices;
using System.ComponentModel.DataAnnotations;
using System.Collections;

public static class ModelInitializer
{
    /// <summary>
    /// The builder is passed straight through without a null check, both to every RegisterEntity
    /// call and to DomainComponent.
    /// </summary>
    public static void SetupModel(ModelBuilder builder) 
    {
        #region GENERATED
        // Runs before the domain component loop, so every entity has already seen the builder by
        // the time any domain component is added.
        Generator_SetupModelBuilder(builder);
        #endregion GENERATED

        // GetDomainComponents currently yields an empty sequence, so this loop makes no
        // DomainComponent calls until that hook returns types.
        var components = GetDomainComponents();
        foreach (var domainComponent in components)
        {
            builder.DomainComponent(domainComponent);
        }

        // GetEnums builds a fresh list on each call, so this pass uses the same generated enums
        // plus additional enums that any other caller of GetEnums would see.
        var enums = GetEnums();
        foreach (var enumType in enums)
        {
            // The key is Type.Name, the simple name without its namespace; for example, the
            // MonitoringBoardStatus enum is registered as "MonitoringBoardStatus", not under its
            // fully qualified name.
            EnumProcessingHelper.RegisterEnum(enumType, enumType.Name);
        }
    }

    /// <summary>
    /// Can be used with Xpo generation of Entites and Domain Components - remove if not needed
    /// </summary>
    private static IEnumerable<Type> GetAdditionalEnums() => [];
    /// <summary>
    /// Can be used with Xpo generation of Entites and Domain Components - remove if not needed
    /// </summary>
    private static IEnumerable<Type> GetDomainComponents() => [];

    //this method will never be called and only aggregate types for reference
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static List<Type> GetAdditionalExportedTypes()
    {
        // The capacity of 200 only presizes the list to avoid regrowth; it is not a limit, and the
        // list simply grows if more types are added.
        List<Type> entities = new List<Type>(200);

        #region GENERATED
        // Generated entity types come first in their listed order, followed by any domain
        // components, so callers always see entities ahead of domain components.
        Generator_FillAdditionalExportedTypes(entities);
        #endregion GENERATED

        // This is the same hook that SetupModel iterates, so a type returned there is both
        // registered with the builder and included in this export list.
        entities.AddRange(GetDomainComponents());
        
        // A new list is built and filled on every call, so a caller that modifies the result does
        // not affect later calls.
        return entities;
    }

    /// <summary>
    /// EditorBrowsable Never only hides this public method from IntelliSense; it remains callable,
    /// and SetupModel calls it directly.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static List<Type> GetEnums()
    {
        // The generated enum list is well under 200 entries, so this capacity holds it without
        // regrowth.
        List<Type> enums = new List<Type>(200);

        #region GENERATED
        Generator_FillEnumsToRegister(enums);
        #endregion GENERATED

        // Additional enums are appended after the generated ones; because GetAdditionalEnums
        // currently returns an empty collection, the result equals the generated list.
        enums.AddRange(GetAdditionalEnums());

        return enums;
    }

    #region GENERATED
    /// <summary>
    /// Only collects Type objects for the entity classes and registers nothing itself; each entry
    /// matches, one for one and in the same order, a RegisterEntity call in
    /// Generator_SetupModelBuilder.
    /// </summary>
    static void Generator_FillAdditionalExportedTypes(List<Type> entities)   //- fill additional model classes for Entities Only
    {
        entities.Add(typeof(Address));
        entities.Add(typeof(ApplicationReport));
        entities.Add(typeof(ApplicationSetup));
        entities.Add(typeof(BaseMetricValue));
        entities.Add(typeof(BaseMonitoringBoard));
        entities.Add(typeof(BaseMonitoringBoardInfo));
        entities.Add(typeof(Country));
        entities.Add(typeof(Currency));
        entities.Add(typeof(DataSource));
        entities.Add(typeof(DigitalSignalTransformation));
        entities.Add(typeof(ExchangeRate));
        entities.Add(typeof(ExecutableNode));
        entities.Add(typeof(ExecutionRecurrence));
        entities.Add(typeof(FilterNode));
        entities.Add(typeof(FunctionNode));
        entities.Add(typeof(FunctionNodeInput));
        entities.Add(typeof(HttpReader));
        entities.Add(typeof(IEC104Device));
        entities.Add(typeof(IEC104Listener));
        entities.Add(typeof(LastMetricValue));
        entities.Add(typeof(Location));
        entities.Add(typeof(MeasurementUnit));
        entities.Add(typeof(Metric));
        entities.Add(typeof(MetricModification));
        entities.Add(typeof(MetricValue));
        entities.Add(typeof(ModbusDevice));
        entities.Add(typeof(ModbusReader));
        entities.Add(typeof(MonitoringBoard));
        entities.Add(typeof(MonitoringBoardInstance));
        entities.Add(typeof(MonitoringBoardInstanceInfo));
        entities.Add(typeof(MonitoringLog));
        entities.Add(typeof(MonitoringNotificationTemplate));
        entities.Add(typeof(MonitoringService));
        entities.Add(typeof(MonitoringServiceInfo));
        entities.Add(typeof(MqttBroker));
        entities.Add(typeof(MqttListener));
        entities.Add(typeof(MqttPublisher));
        entities.Add(typeof(MTConnectDevice));
        entities.Add(typeof(MTConnectReader));
        entities.Add(typeof(NamedNodeOutput));
        entities.Add(typeof(NotificationNode));
        entities.Add(typeof(OpcUaDevice));
        entities.Add(typeof(OpcUaReader));
        entities.Add(typeof(OrganizationUnit));
        entities.Add(typeof(OrganizationUnitTreeReference));
        entities.Add(typeof(OrganizationUnitType));
        entities.Add(typeof(Party));
        entities.Add(typeof(PartyComment));
        entities.Add(typeof(PartyToDocumentLink));
        entities.Add(typeof(PerformanceCounterProvider));
        entities.Add(typeof(Person));
        entities.Add(typeof(PersonGroup));
        entities.Add(typeof(PersonToPersonGroupLink));
        entities.Add(typeof(ProcessingFlow));
        entities.Add(typeof(ProcessingFlowInput));
        entities.Add(typeof(ProcessingFlowOutput));
        entities.Add(typeof(ProcessingNode));
        entities.Add(typeof(ProcessingNodeEvent));
        entities.Add(typeof(ProcessingNodeInfo));
        entities.Add(typeof(RangeNode));
        entities.Add(typeof(RateLimitNode));
        entities.Add(typeof(ReportGroup));
        entities.Add(typeof(Resource));
        entities.Add(typeof(ResourceCategory));
        entities.Add(typeof(ResourceModel));
        entities.Add(typeof(Role));
        entities.Add(typeof(RunnerHealthNode));
        entities.Add(typeof(SignalForwarder));
        entities.Add(typeof(SignalStorage));
        entities.Add(typeof(SignalStoragePushRequest));
        entities.Add(typeof(SineSignalProvider));
        entities.Add(typeof(Snap7Device));
        entities.Add(typeof(Snap7Reader));
        entities.Add(typeof(SnmpDevice));
        entities.Add(typeof(SnmpReader));
        entities.Add(typeof(SqlDataSource));
        entities.Add(typeof(SqlReader));
        entities.Add(typeof(StoredFunction));
        entities.Add(typeof(SunriseSunsetProvider));
        // The Persistent. prefix resolves to the TimeZone type in the VELTETOR.BOMES.Persistent
        // namespace; a bare TimeZone would also match System.TimeZone, which the using System
        // directive brings into scope.
        entities.Add(typeof(Persistent.TimeZone));
        entities.Add(typeof(User));
        entities.Add(typeof(ZapsiDevice));
        entities.Add(typeof(ZapsiReader));
    }

    /// <summary>
    /// Lists each enum that SetupModel registers by name through GetEnums; an enum left out here is
    /// registered only if GetAdditionalEnums returns it.
    /// </summary>
    static void Generator_FillEnumsToRegister(List<Type> enums)   //- fill enums list to register
    {
        enums.Add(typeof(AggregationLevel));
        enums.Add(typeof(BatchOverflowStrategy));
        enums.Add(typeof(BoardEventLevel));
        enums.Add(typeof(BoardType));
        enums.Add(typeof(ComputationMode));
        enums.Add(typeof(DatabaseEngine));
        enums.Add(typeof(DataSourceType));
        enums.Add(typeof(DeployedVersion));
        enums.Add(typeof(DeviceEndianness));
        enums.Add(typeof(DigitalSignalTransformationOutput));
        enums.Add(typeof(DigitalSignalTransformationValue));
        enums.Add(typeof(FilterChangeMode));
        enums.Add(typeof(FilterComparisonMode));
        enums.Add(typeof(FilterDifferenceMode));
        enums.Add(typeof(FilterType));
        enums.Add(typeof(FlowType));
        enums.Add(typeof(FunctionNodeMode));
        enums.Add(typeof(Gender));
        enums.Add(typeof(HttpAuthenticationType));
        enums.Add(typeof(MetricModificationType));
        enums.Add(typeof(MetricType));
        enums.Add(typeof(ModbusDataType));
        enums.Add(typeof(ModbusIOType));
        enums.Add(typeof(MonitoringBoardStartupType));
        // This is also the type of the status value carried by MonitoringBoardStatusDetail in the
        // messaging layer.
        enums.Add(typeof(MonitoringBoardStatus));
        enums.Add(typeof(MonitoringBoardType));
        enums.Add(typeof(MonitoringLogType));
        enums.Add(typeof(MqttConnectionType));
        enums.Add(typeof(MqttListenerMode));
        enums.Add(typeof(MqttPublisherMode));
        enums.Add(typeof(MTConnectDataItemCategory));
        enums.Add(typeof(MTConnectDataItemPropery));
        enums.Add(typeof(OpcUaMessageSecurityMode));
        enums.Add(typeof(OpcUaSecurityPolicy));
        enums.Add(typeof(OpcUaUserIdentityAlgorithm));
        enums.Add(typeof(OutputCompletionMode));
        enums.Add(typeof(Priority));
        enums.Add(typeof(ProcessingNodeEventType));
        enums.Add(typeof(ProcessingNodeType));
        enums.Add(typeof(RangeCustomFilterType));
        enums.Add(typeof(RangeCustomOperator));
        enums.Add(typeof(RangeFilterType));
        enums.Add(typeof(RangeForwardMode));
        enums.Add(typeof(RangeTransformation));
        enums.Add(typeof(RateLimitMode));
        enums.Add(typeof(RunnerHealthCategory));
        enums.Add(typeof(Snap7FieldType));
        enums.Add(typeof(SnmpVersion));
        enums.Add(typeof(StoredFunctionType));
        enums.Add(typeof(SunriseSunsetResult));
        enums.Add(typeof(SunriseSunsetType));
        enums.Add(typeof(ZapsiDataType));
    }

    /// <summary>
    /// Makes one static RegisterEntity call per entity type with the shared builder, in the same
    /// order as the exported-type list; SetupModel runs this step first, before domain components
    /// and enums.
    /// </summary>
    static void Generator_SetupModelBuilder(ModelBuilder builder)  // - setup entities and domain components
    {
        Address.RegisterEntity(builder);
        ApplicationReport.RegisterEntity(builder);
        ApplicationSetup.RegisterEntity(builder);
        BaseMetricValue.RegisterEntity(builder);
        BaseMonitoringBoard.RegisterEntity(builder);
        BaseMonitoringBoardInfo.RegisterEntity(builder);
        Country.RegisterEntity(builder);
        Currency.RegisterEntity(builder);
        DataSource.RegisterEntity(builder);
        DigitalSignalTransformation.RegisterEntity(builder);
        ExchangeRate.RegisterEntity(builder);
        ExecutableNode.RegisterEntity(builder);
        ExecutionRecurrence.RegisterEntity(builder);
        FilterNode.RegisterEntity(builder);
        FunctionNode.RegisterEntity(builder);
        FunctionNodeInput.RegisterEntity(builder);
        HttpReader.RegisterEntity(builder);
        IEC104Device.RegisterEntity(builder);
        IEC104Listener.RegisterEntity(builder);
        LastMetricValue.RegisterEntity(builder);
        Location.RegisterEntity(builder);
        MeasurementUnit.RegisterEntity(builder);
        Metric.RegisterEntity(builder);
        MetricModification.RegisterEntity(builder);
        MetricValue.RegisterEntity(builder);
        ModbusDevice.RegisterEntity(builder);
        ModbusReader.RegisterEntity(builder);
        MonitoringBoard.RegisterEntity(builder);
        MonitoringBoardInstance.RegisterEntity(builder);
        MonitoringBoardInstanceInfo.RegisterEntity(builder);
        MonitoringLog.RegisterEntity(builder);
        MonitoringNotificationTemplate.RegisterEntity(builder);
        MonitoringService.RegisterEntity(builder);
        MonitoringServiceInfo.RegisterEntity(builder);
        MqttBroker.RegisterEntity(builder);
        MqttListener.RegisterEntity(builder);
        MqttPublisher.RegisterEntity(builder);
        MTConnectDevice.RegisterEntity(builder);
        MTConnectReader.RegisterEntity(builder);
        NamedNodeOutput.RegisterEntity(builder);
        NotificationNode.RegisterEntity(builder);
        OpcUaDevice.RegisterEntity(builder);
        OpcUaReader.RegisterEntity(builder);
        OrganizationUnit.RegisterEntity(builder);
        OrganizationUnitTreeReference.RegisterEntity(builder);
        OrganizationUnitType.RegisterEntity(builder);
        Party.RegisterEntity(builder);
        PartyComment.RegisterEntity(builder);
        PartyToDocumentLink.RegisterEntity(builder);
        PerformanceCounterProvider.RegisterEntity(builder);
        Person.RegisterEntity(builder);
        PersonGroup.RegisterEntity(builder);
        PersonToPersonGroupLink.RegisterEntity(builder);
        ProcessingFlow.RegisterEntity(builder);
        ProcessingFlowInput.RegisterEntity(builder);
        ProcessingFlowOutput.RegisterEntity(builder);
        ProcessingNode.RegisterEntity(builder);
        ProcessingNodeEvent.RegisterEntity(builder);
        ProcessingNodeInfo.RegisterEntity(builder);
        RangeNode.RegisterEntity(builder);
        RateLimitNode.RegisterEntity(builder);
        ReportGroup.RegisterEntity(builder);
        Resource.RegisterEntity(builder);
        ResourceCategory.RegisterEntity(builder);
        ResourceModel.RegisterEntity(builder);
        Role.RegisterEntity(builder);
        RunnerHealthNode.RegisterEntity(builder);
        SignalForwarder.RegisterEntity(builder);
        SignalStorage.RegisterEntity(builder);
        SignalStoragePushRequest.RegisterEntity(builder);
        SineSignalProvider.RegisterEntity(builder);
        Snap7Device.RegisterEntity(builder);
        Snap7Reader.RegisterEntity(builder);
        SnmpDevice.RegisterEntity(builder);
        SnmpReader.RegisterEntity(builder);
        SqlDataSource.RegisterEntity(builder);
        SqlReader.RegisterEntity(builder);
        StoredFunction.RegisterEntity(builder);
        SunriseSunsetProvider.RegisterEntity(builder);
        Persistent.TimeZone.RegisterEntity(builder);
        User.RegisterEntity(builder);
        ZapsiDevice.RegisterEntity(builder);
        ZapsiReader.RegisterEntity(builder);
    }
    #endregion GENERATED
}
