/*
 * Rewrites one string property across selected sections of a monitoring-board JSON held by the
 * owning CopyMonitoringBoardDialog. The user picks the property, the component flags and a
 * transformation. Execute parses the owner's JSON, applies TransformCode to each matching object,
 * and writes the reformatted JSON back to the owner. Owner must be set before Execute is called.
 */
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.Editors;

using VELTETOR.BOMES.Persistent.FactoryData.Json;

using ComponentType = VELTETOR.BOMES.Persistent.FactoryData.Json.ComponentType;
using JsonProperty = VELTETOR.BOMES.Persistent.FactoryData.Json.JsonProperty;

namespace VELTETOR.BOMES.Persistent.Dialogs {

	/// <summary>
	/// Both criteria compare Transformation with 0: at 0 the OldValue and NewValue pair is shown,
	/// with OldValue required on save, and otherwise only Value is shown.
	/// </summary>
	[AppearanceRule("TransformCodesDialog_Value_Hidden", Visibility = ViewItemVisibility.Hide, Criteria = "Transformation = 0", TargetItems = nameof(Value))]
	[AppearanceRule("TransformCodesDialog_OldValue_NewValue_Hidden", Visibility = ViewItemVisibility.Hide, Criteria = "Transformation != 0", TargetItems = $"{nameof(NewValue)}, {nameof(OldValue)}")]
	[DomainComponent]
	[TypeId("3824c3d5-659b-4a0b-be41-d76aa3bdfb42")]
	public class TransformJsonDialog : BaseNonPersistentClass {

		private JsonProperty property;
		/// <summary>
		/// The code property to be transformed.
		/// </summary>
		[ImmediatePostData]
		public JsonProperty Property {
			get => property;
			set => SetPropertyValue(nameof(Property), ref property, value);
		}

		/// <summary>
		/// By default processing nodes and metrics are transformed, while data sources and
		/// resources are left unchanged.
		/// </summary>
		private ComponentType components = ComponentType.ProcessingNodes  | ComponentType.Metrics ;
		/// <summary>
		/// Components to be transformed.
		/// </summary>
		[ImmediatePostData]
		public ComponentType Components {
			get => components;
			set => SetPropertyValue(nameof(Components), ref components, value);
		}

		private TransformationType transformation = TransformationType.Replace;
		/// <summary>
		/// Type of transformation.
		/// </summary>
		[ImmediatePostData]
		public TransformationType Transformation {
			get => transformation;
			set => SetPropertyValue(nameof(Transformation), ref transformation, value);
		}

		private string stringValue;
		/// <summary>
		/// String value provided for transformation.
		/// </summary>
		public string Value {
			get => stringValue;
			set => SetPropertyValue(nameof(Value), ref stringValue, value.TrimToEmptyString());
		}

		private string oldValue;
		/// <summary>
		/// Original value of code.
		/// </summary>
		[ImmediatePostData]
		[RuleRequiredField("TransformJsonDialog_OldValue_Requred", DefaultContexts.Save, TargetCriteria = "Transformation = 0")]
		public string OldValue {
			get => oldValue;
			set => SetPropertyValue(nameof(OldValue), ref oldValue, value.TrimToEmptyString());
		}

		private string newValue;
		/// <summary>
		/// New value of code.
		/// </summary>
		public string NewValue {
			get => newValue;
			set => SetPropertyValue(nameof(NewValue), ref newValue, value.TrimToEmptyString());
		}


		[Browsable(false)]
		public CopyMonitoringBoardDialog Owner { get; set; }

		public TransformJsonDialog(Session session) : base(session) { }

		protected override void OnChanged(string propertyName, object oldValue, object newValue) {
			base.OnChanged(propertyName, oldValue, newValue);

			// Clears every input whenever the transformation type changes, so a value typed for
			// one mode is not applied by another; the setters pass these nulls through
			// TrimToEmptyString.
			if (propertyName == nameof(this.Transformation)) {
				this.Value = null;
				this.OldValue = null;
				this.NewValue = null;
			}
		}

		public void Execute() {
			if (string.IsNullOrWhiteSpace(Owner.MonitoringBoardJson)) {
				return;
			}

			// A root that is not a JSON object leaves the owner's JSON untouched; text that is not
			// valid JSON makes Parse throw.
			if (JsonNode.Parse(Owner.MonitoringBoardJson) is JsonObject root) {

				if (Components.HasFlag(ComponentType.ProcessingNodes)) {
					if (root["ProcessingNodes"] is JsonArray nodesJsonArray) {
						foreach (JsonObject node in nodesJsonArray.OfType<JsonObject>()) {
							// The JSON key is the enum member's name, so JsonProperty members must
							// match key names in the document.
							TransformCode(node, Property.ToString());
						}
					}

					// Only for Code are flow endpoints also rewritten through their InputToNode
					// and OutputFromNode keys, which keeps flow references in step with the
					// renamed node codes.
					if (Property == JsonProperty.Code) {
						if (root["ProcessingFlows"] is JsonArray flowsJsonArray) {
							foreach (JsonObject flow in flowsJsonArray.OfType<JsonObject>()) {
								if (flow["ProcessingFlowInput"] is JsonObject flowInput) {
									TransformCode(flowInput, "InputToNode");
								}

								if (flow["ProcessingFlowOutput"] is JsonObject flowOutput) {
									TransformCode(flowOutput, "OutputFromNode");
								}
							}
						}
					}
				}

				if (Components.HasFlag(ComponentType.Metrics)) {
					if (root["Metrics"] is JsonArray metricsJsonArray) {
						foreach (JsonObject metric in metricsJsonArray.OfType<JsonObject>()) {
							TransformCode(metric, Property.ToString());
						}
					}
				}

				if (Components.HasFlag(ComponentType.DataSources)) {
					if (root["DataSources"] is JsonArray dataSourcesJsonArray) {
						foreach (JsonObject dataSource in dataSourcesJsonArray.OfType<JsonObject>()) {
							TransformCode(dataSource, Property.ToString());
						}
					}
				}

				if (Components.HasFlag(ComponentType.Resources)) {
					if (root["Resources"] is JsonArray resourcesJsonArray) {
						foreach (JsonObject resource in resourcesJsonArray.OfType<JsonObject>()) {
							TransformCode(resource, Property.ToString());
						}
					}
				}

				// The whole document is written back indented, so the formatting changes even when
				// no value does.
				Owner.MonitoringBoardJson = root.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
			}
		}

		private void TransformCode(JsonObject obj, string propertyName) {
			var jsonNode = obj[propertyName];
			// Skips objects without the key or with a JSON null; a value that is not a string
			// makes GetValue throw.
			if (jsonNode is not null) {
				var codeValue = jsonNode.GetValue<string>();
				string transformedValue = Transformation switch {
					TransformationType.Replace => codeValue?.Replace(OldValue, NewValue),
					TransformationType.AppendPrefix => Value + codeValue,
					TransformationType.AppendSuffix => codeValue + Value,
					TransformationType.TrimStart => codeValue?.TrimStart(Value),
					TransformationType.TrimEnd => codeValue?.TrimEnd(Value),
					_ => throw ElrivioNotSupportedException.Create(Transformation),
				};
				obj[propertyName] = transformedValue;
			}
		}
	}
}
