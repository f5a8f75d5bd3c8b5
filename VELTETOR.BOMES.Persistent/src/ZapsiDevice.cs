/*
 * Describes a device data source reached at DeviceUrl, with the file names it exposes for analog,
 * digital, RS232 and UI values and a collection of associated readers. Every string setter trims
 * its input through StringUtils.TrimToEmptyString before storing it, and new instances are given
 * default file names after construction. ToJsonObject and LoadFromJsonNode round-trip the five
 * string properties on top of the base JSON. ToDataSourceParamters builds ZapsiParameters from the
 * id, URL, analog file and digital file; the same three properties are reported to the monitoring
 * service. RegisterEntity mirrors the attributes for the model builder.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.BOMES.Persistent
{
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.OwnTable)]
    [DeferredDeletion(true)]
    public sealed class ZapsiDevice : DataSource, IDeviceDetail, IClassExtender
    {
        public const string AnalogDataFileDefaultValue = "analog.txt";
        public const string DigitalDataFileDefaultValue = "digital.txt";
        public const string RS232DataFileDefaultValue = "rs232.txt";
        public const string UIValueDataFileDefaultValue = "ui_value.txt";
        public const string AnalogDataFilePropertyName = "AnalogDataFile";
        public const int AnalogDataFilePropertySize = 255;
        public const string DeviceUrlPropertyName = "DeviceUrl";
        public const int DeviceUrlPropertySize = 1024;
        public const string DigitalDataFilePropertyName = "DigitalDataFile";
        public const int DigitalDataFilePropertySize = 255;
        public const string RS232DataFilePropertyName = "RS232DataFile";
        public const int RS232DataFilePropertySize = 255;
        public const string UIValueDataFilePropertyName = "UIValueDataFile";
        public const int UIValueDataFilePropertySize = 255;
        public const string ZapsiReadersPropertyName = "ZapsiReaders";

        /// <summary>
        /// Only the five string properties are added; the ZapsiReaders collection is not part of
        /// the JSON.
        /// </summary>
        public override JsonObject ToJsonObject()
        {
            var jo = base.ToJsonObject();

            jo[AnalogDataFilePropertyName] = AnalogDataFile;
            jo[DeviceUrlPropertyName] = DeviceUrl;
            jo[DigitalDataFilePropertyName] = DigitalDataFile;
            jo[RS232DataFilePropertyName] = RS232DataFile;
            jo[UIValueDataFilePropertyName] = UIValueDataFile;

            return jo;
        }

        /// <summary>
        /// An absent key yields null through the null-conditional call, and the setter then passes
        /// that null through TrimToEmptyString; a present value that is not a string makes
        /// GetValue&lt;string&gt; throw.
        /// </summary>
        public override void LoadFromJsonNode(JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);

            AnalogDataFile = jsonNode[AnalogDataFilePropertyName]?.GetValue<string>();
            DeviceUrl = jsonNode[DeviceUrlPropertyName]?.GetValue<string>();
            DigitalDataFile = jsonNode[DigitalDataFilePropertyName]?.GetValue<string>();
            RS232DataFile = jsonNode[RS232DataFilePropertyName]?.GetValue<string>();
            UIValueDataFile = jsonNode[UIValueDataFilePropertyName]?.GetValue<string>();
        }

        /// <summary>
        /// The three names match the values placed into ZapsiParameters, so RS232DataFile and
        /// UIValueDataFile are left out of this list.
        /// </summary>
        protected override IEnumerable<string> GetMonitoringServiceRelevantProperties()
        {
            yield return DeviceUrlPropertyName;
            yield return AnalogDataFilePropertyName;
            yield return DigitalDataFilePropertyName;
        }

        /// <summary>
        /// The method name is spelled as it is in the base class it overrides.
        /// </summary>
        public override DataSourceParameters ToDataSourceParamters()
        {
            return ToDeviceParameters();
        }

        public ZapsiParameters ToDeviceParameters()
        {
            // Only the id, the URL and the analog and digital file names reach the device
            // parameters; the RS232 and UI-value files are not passed.
            return new ZapsiParameters(Id, DeviceUrl, AnalogDataFile, DigitalDataFile);
        }

        /// <summary>
        /// Backing fields start as empty strings, so getters return a string even before the
        /// defaults are applied.
        /// </summary>
        private string analogDataFile = string.Empty;

        [Size(AnalogDataFilePropertySize)]
        public string AnalogDataFile
        {
            get => analogDataFile;
            // The value is trimmed before storage, so " analog.txt " is stored as "analog.txt".
            set => SetPropertyValue(AnalogDataFilePropertyName, ref analogDataFile, StringUtils.TrimToEmptyString(value));
        }

        private string deviceUrl = string.Empty;

        /// <summary>
        /// The URL must be non-empty and unique among devices when saving. Because it is
        /// NonCloneable, a cloned device starts with an empty URL and must be given a new one
        /// before it can be saved.
        /// </summary>
        [RuleRequiredField("VR_ZapsiDevice_DeviceUrl_RequiredField", DefaultContexts.Save)]
        [RuleUniqueValue("VR_ZapsiDevice_DeviceUrl_Uniqe", DefaultContexts.Save)]
        [Size(DeviceUrlPropertySize)]
        [NonCloneable]
        public string DeviceUrl
        {
            get => deviceUrl;
            set => SetPropertyValue(DeviceUrlPropertyName, ref deviceUrl, StringUtils.TrimToEmptyString(value));
        }

        private string digitalDataFile = string.Empty;

        [Size(DigitalDataFilePropertySize)]
        public string DigitalDataFile
        {
            get => digitalDataFile;
            set => SetPropertyValue(DigitalDataFilePropertyName, ref digitalDataFile, StringUtils.TrimToEmptyString(value));
        }

        private string rS232DataFile = string.Empty;

        [Size(RS232DataFilePropertySize)]
        public string RS232DataFile
        {
            get => rS232DataFile;
            set => SetPropertyValue(RS232DataFilePropertyName, ref rS232DataFile, StringUtils.TrimToEmptyString(value));
        }

        private string uIValueDataFile = string.Empty;

        [Size(UIValueDataFilePropertySize)]
        public string UIValueDataFile
        {
            get => uIValueDataFile;
            set => SetPropertyValue(UIValueDataFilePropertyName, ref uIValueDataFile, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Links this device to its readers; RegisterEntity registers this link as a dependent
        /// collection.
        /// </summary>
        [Association("ZapsiReaders-ZapsiDevice")]
        public XPCollection<ZapsiReader> ZapsiReaders
        {
            get => GetCollection<ZapsiReader>(ZapsiReadersPropertyName);
        }

        public ZapsiDevice(Session session) : base(session)
        {
        }
        /// <summary>
        /// Defaults are set after base initialization and through the setters, so they are trimmed
        /// and change-tracked like user input.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            AnalogDataFile = AnalogDataFileDefaultValue;
            DigitalDataFile = DigitalDataFileDefaultValue;
            RS232DataFile = RS232DataFileDefaultValue;
            UIValueDataFile = UIValueDataFileDefaultValue;
        }
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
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

        #region Property initializations helper

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion

        #region Model validation helpers

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #region Model builder

        /// <summary>
        /// Registers the same mapping, sizes and NonCloneable flag as the attributes, plus
        /// optimistic locking, auditing and notification for each string property. The validation
        /// rules on DeviceUrl are attribute-only and are not repeated here.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<ZapsiDevice>()
                .Parent(modelBuilder.Entity<DataSource>())
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("1b503ba0-131e-4029-b42c-ed8d8ede633f"));

            entity
                .Constructor(x => new ZapsiDevice(x.Session));

            entity
                .Property<string>(AnalogDataFilePropertyName)
                .MemberType(ElrivioMemberType.RegularMember)
                .Getter(x => x.AnalogDataFile)
                .Setter((obj, value) => obj.AnalogDataFile = value)
                .Size(AnalogDataFilePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity
                .Property<string>(DeviceUrlPropertyName)
                .MemberType(ElrivioMemberType.RegularMember)
                .Getter(x => x.DeviceUrl)
                .Setter((obj, value) => obj.DeviceUrl = value)
                .Size(DeviceUrlPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity
                .Property<string>(DigitalDataFilePropertyName)
                .MemberType(ElrivioMemberType.RegularMember)
                .Getter(x => x.DigitalDataFile)
                .Setter((obj, value) => obj.DigitalDataFile = value)
                .Size(DigitalDataFilePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity
                .Property<string>(RS232DataFilePropertyName)
                .MemberType(ElrivioMemberType.RegularMember)
                .Getter(x => x.RS232DataFile)
                .Setter((obj, value) => obj.RS232DataFile = value)
                .Size(RS232DataFilePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity
                .Property<string>(UIValueDataFilePropertyName)
                .MemberType(ElrivioMemberType.RegularMember)
                .Getter(x => x.UIValueDataFile)
                .Setter((obj, value) => obj.UIValueDataFile = value)
                .Size(UIValueDataFilePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity
                .Property<XPCollection<ZapsiReader>>(ZapsiReadersPropertyName)
                .Association("ZapsiReaders-ZapsiDevice", AssociationType.DependentCollection)
                .Getter(x => x.ZapsiReaders);
        }

        #endregion

    }

}
