/*
 * Reads signal values from an HTTP endpoint as one node of a monitoring board, configured through
 * persisted settings for URL, authentication and JSON paths. ExecuteAsyncCore sends a GET with the
 * configured credentials and turns an XML reply into JSON, coercing its text leaves to numbers or
 * dates. It then hands the JSON to an MqttJsonManager built from the path settings, and pushes the
 * parsed values to every output. The same settings are exported and imported as JSON, checked by
 * GetBrokenBoardRules, and any change to them registers the board for versioning.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Mqtt;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace VELTETOR.BOMES.Persistent
{
	/// <summary>
	/// The node shares its parent's table and is deleted deferred; RegisterEntity below repeats
	/// these settings for the model builder.
	/// </summary>
	[MapInheritance(MapInheritanceType.ParentTable)]
	[DeferredDeletion(true)]
	[AppearanceRule("CA_HttpReader_Basic_Auth", AppearanceItemType.ViewItem, TargetItems = "Password, Username", Context = "Any", Criteria = "Authentication != 1", Visibility = ViewItemVisibility.Show)]
	[AppearanceRule("CA_HttpReader_Bearer_Auth", AppearanceItemType.ViewItem, TargetItems = "ApiToken", Context = "Any", Criteria = "Authentication != 2", Visibility = ViewItemVisibility.Show)]
	[ModelDefault("IsVisibleInDashboards", "True")]
	public sealed class HttpReader : ExecutableNode, IProcessingNodeRuleSet
	{
		/// <summary>
		/// Each property name constant keys the persisted member, the JSON export and the change
		/// switch; each size constant is used both in a Size attribute and in RegisterEntity, so
		/// the two must stay equal.
		/// </summary>
		public const string ApiTokenPropertyName = "ApiToken";
		public const int ApiTokenPropertySize = 500;

		public const string AuthenticationPropertyName = "Authentication";

		public const string FilterPropertyName = "Filter";
		public const int FilterPropertySize = 2000;

		public const string PasswordPropertyName = "Password";
		public const int PasswordPropertySize = 255;

		public const string TimestampPathPropertyName = "TimestampPath";
		public const int TimestampPathPropertySize = 255;

		public const string UrlPropertyName = "Url";
		public const int UrlPropertySize = 500;

		public const string UsernamePropertyName = "Username";
		public const int UsernamePropertySize = 255;

		public const string ValuePathPropertyName = "ValuePath";
		public const int ValuePathPropertySize = 255;

		/// <summary>
		/// The string settings start empty rather than null, so the validation and request code can
		/// read them before anything is loaded.
		/// </summary>
		string apiToken = string.Empty;
		HttpAuthenticationType authentication;
		string filter = string.Empty;
		string password = string.Empty;
		string timestampPath = string.Empty;
		string url = string.Empty;
		string username = string.Empty;
		string valuePath = string.Empty;

		public HttpReader(Session session)
			: base(session)
		{
		}
		/// <summary>
		/// Runs one read: build and send the request, read the body, convert an XML body to JSON,
		/// then parse signal values and push them to all outputs. Any failure is thrown rather than
		/// swallowed, so no values are pushed for that run.
		/// </summary>
		protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
		{
			// Only a node that belongs to a MonitoringBoardInstance can run, because the HTTP
			// client comes from that instance.
			var instance = MonitoringBoard as MonitoringBoardInstance ?? throw new InvalidOperationException("Execute can be callend only on MqttReader node with MonitoringBoardInstance!");
			
			var client = instance.GetHttpClient() ?? throw new InvalidOperationException($"No HttpClient found!");
			// DefaultRequestHeaders belongs to the client that the instance shares between runs, so
			// it is left unchanged. The request below clears its own Accept header and sets its own
			// values.

			if (context.Diagnostics.IsDiagnosticEnabled)
			{
				context.Diagnostics.WriteInfo("Options", true);
				context.Diagnostics.WriteInfo(" - url: " + Url, true);
				context.Diagnostics.WriteInfo($" - authentication: {Authentication}", true);
			}

			string content;
			// The request message is disposed at the end of this block, but the body has already
			// been copied into content by then.
			using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, Url))
			{
				// Both JSON and XML are accepted, because the body is converted from XML to JSON
				// further down.
				requestMessage.Headers.Accept.Clear();
				requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));

				// Example: Username "u" and Password "p" give "u:p", whose UTF-8 bytes encode to
				// "dTpw", so the header is "Basic dTpw". Any authentication value other than Basic
				// or Bearer sends no header.
				if (Authentication == HttpAuthenticationType.Basic)
				{
					string authInfo = Username + ":" + Password;
					string authSchema = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
					requestMessage.Headers.Add("AUTHORIZATION", "Basic " + authSchema);
				}
				else if (Authentication == HttpAuthenticationType.Bearer)
				{
					requestMessage.Headers.Add("AUTHORIZATION", "Bearer " + ApiToken);
				}

				var response = await client.SendAsync(requestMessage, cancellationToken);
				// Only 200 counts as success; any other status, other 2xx codes included, throws
				// with the response text in the message.
				if (response.StatusCode != System.Net.HttpStatusCode.OK)
				{
					throw new InvalidOperationException($"Response status {response.StatusCode}!.{Environment.NewLine} {response}");
				}
				if (context.Diagnostics.IsDiagnosticEnabled)
				{
					context.Diagnostics.WriteEmptyLine();
					context.Diagnostics.WriteInfo("Response status OK.", true);
				}

				content = await response.Content.ReadAsStringAsync(cancellationToken);

				if (context.Diagnostics.IsDiagnosticEnabled)
				{
					context.Diagnostics.WriteEmptyLine();
					context.Diagnostics.WriteInfo("Content:", true);
					// Diagnostics show at most 255 characters of the body, so a large reply does
					// not flood the log.
					context.Diagnostics.WriteInfo(StringUtils.Truncate(content, 255), true);
				}
			}

			// The body is treated as XML when its first non-whitespace character is '<'; anything
			// else goes to the JSON parser unchanged.
			if (content == "application/xml" || content.TrimStart().StartsWith('<'))
			{
				try
				{
					if (context.Diagnostics.IsDiagnosticEnabled)
					{
						context.Diagnostics.WriteEmptyLine();
						context.Diagnostics.WriteInfo("Converting XML to JSON", true);
					}

					XmlDocument doc = new XmlDocument();
					doc.LoadXml(content);

					// Newtonsoft's XML-to-JSON conversion turns element text and attributes into
					// strings, and the XML declaration into a "?xml" property, which is removed so
					// it does not appear as data.
					JObject jsonObject = JObject.Parse(JsonConvert.SerializeXmlNode(doc, Newtonsoft.Json.Formatting.None));
					jsonObject.Remove("?xml");
					// Leaves that are still strings after conversion are turned into numbers or
					// dates in place, so a JSON path sees typed values, as it would for a native
					// JSON reply.
					ProcessJsonObject(jsonObject);

					content = JsonConvert.SerializeObject(jsonObject);

					if (context.Diagnostics.IsDiagnosticEnabled)
					{
						context.Diagnostics.WriteEmptyLine();
						context.Diagnostics.WriteInfo("OK - JSON created", true);
					}
				}
				catch (Exception ex)
				{
					// Every failure in the conversion, whether from the XML parser, the JSON step
					// or the coercion, is rethrown as one managed exception with the original
					// attached.
					throw new BomesManagedException("Error while converting XML to JSON", ex);
				}
			}

			MqttJsonManager mqttJsonManager = CreateMqttJsonManager();
			var values = mqttJsonManager.ParseSignalValues(context.Diagnostics, content);
			await NodeRunner.PushValuesToAllOutputsAsync(values, context.Diagnostics, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Builds the parser that turns JSON into signal values from the three path settings. It is
		/// rebuilt on each run and each validation, so it always matches the current settings.
		/// </summary>
		MqttJsonManager CreateMqttJsonManager()
		{
			// Translations for the three property names are looked up on this node's type and
			// passed next to the raw setting values.
			var valuePath = XpoCache.FindTranslation(TypeInfo.Type, ValuePathPropertyName, null);
			var timestampPath = XpoCache.FindTranslation(TypeInfo.Type, TimestampPathPropertyName, null);
			var filter = XpoCache.FindTranslation(TypeInfo.Type, FilterPropertyName, null);

			return MqttJsonManager.Create(Filter, ValuePath, TimestampPath, filter, valuePath, timestampPath);
		}

		/// <summary>
		/// Exports the settings for a board copy or transfer. ApiToken and Password go through
		/// SecurityValueConverter's storage form, so the JSON never holds them as typed;
		/// LoadFromJsonNode reverses this with ConvertFromStorageType.
		/// </summary>
		public override JsonObject ToJsonObject()
		{
			var json = base.ToJsonObject();
			json[AuthenticationPropertyName] = Authentication.ToString();
			json[UrlPropertyName] = Url;
			json[ValuePathPropertyName] = ValuePath;
			json[TimestampPathPropertyName] = TimestampPath;
			json[FilterPropertyName] = Filter;

			var vc = new SecurityValueConverter();
			json[ApiTokenPropertyName] = vc.ConvertToStorageType(ApiToken)?.ToString();
			json[PasswordPropertyName] = vc.ConvertToStorageType(Password)?.ToString();
			json[UsernamePropertyName] = Username;

			return json;
		}

		/// <summary>
		/// Restores the settings written by ToJsonObject. A missing Authentication falls back to
		/// Basic, and so does a value that Enum.TryParse rejects.
		/// </summary>
		public override void LoadFromJsonNode(JsonNode jsonNode)
		{
			base.LoadFromJsonNode(jsonNode);

			string authAsString = jsonNode[AuthenticationPropertyName]?.GetValue<string>();
			if (authAsString == null) authAsString = HttpAuthenticationType.Basic.ToString();
			HttpAuthenticationType authType;
			if (Enum.TryParse<HttpAuthenticationType>(authAsString, out authType))
			{
				Authentication = authType;
			}
			else
			{
				Authentication = HttpAuthenticationType.Basic;
			}

			var vc = new SecurityValueConverter();
			// The stored secrets are turned back from their storage form, the reverse of the
			// conversion in ToJsonObject.
			ApiToken = (vc.ConvertFromStorageType(jsonNode[ApiTokenPropertyName]?.GetValue<string>())).ToString();
			Password = (vc.ConvertFromStorageType(jsonNode[PasswordPropertyName]?.GetValue<string>())).ToString(); 
			// Missing keys give null here; the property setters then normalise the value through
			// TrimToEmptyString.
			Username = jsonNode[UsernamePropertyName]?.GetValue<string>();

			Url = jsonNode[UrlPropertyName]?.GetValue<string>();
			ValuePath = jsonNode[ValuePathPropertyName]?.GetValue<string>();
			TimestampPath = jsonNode[TimestampPathPropertyName]?.GetValue<string>();
			Filter = jsonNode[FilterPropertyName]?.GetValue<string>();
		}

		/// <summary>
		/// Adds this node's configuration errors to the base rules. A URL is reported either as
		/// missing or as invalid, never as both.
		/// </summary>
		public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
		{
			var rules = base.GetBrokenBoardRules();

			if (string.IsNullOrWhiteSpace(Url))
			{
				rules.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.HttpReader_UrlIsMissing, UrlPropertyName)));
			}
			else if (!StringUtils.IsValidHttpUrl(Url))
			{
				rules.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.HttpReader_UrlIsNotValid, UrlPropertyName)));
			}

			// Basic requires only a username, so an empty password passes validation; Bearer
			// requires a token. Any other authentication value adds no credential rule.
			if (Authentication == HttpAuthenticationType.Basic)
			{
				if (string.IsNullOrWhiteSpace(Username))
				{
					rules.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.HttpReader_UsernameIsMissing, UsernamePropertyName)));
				}
			}
			else if (Authentication == HttpAuthenticationType.Bearer)
			{
				if (string.IsNullOrWhiteSpace(ApiToken))
				{
					rules.Add(new BrokenBoardRule(this, LocalizationResource.HttpReader_ApiTokenIsMissing));
				}
			}

			// Errors the parser reports about ValuePath, TimestampPath or Filter are added as
			// well, so a bad path is caught before the node runs.
			MqttJsonManager mqttJsonManager = CreateMqttJsonManager();
			foreach (var error in mqttJsonManager.ErrorMessages)
			{
				rules.Add(new BrokenBoardRule(this, error));
			}

			return rules;
		}

		/// <summary>
		/// Walks a converted XML document depth-first, descending into nested objects and arrays
		/// and replacing each string value with the most specific type that parses. Example:
		/// {"r":{"t":"21.5","s":"on"}} becomes t = 21.5 as a double, while s stays the text "on".
		/// </summary>
		void ProcessJsonObject(JObject jsonObject)
		{
			// Create a list of properties to avoid modifying during iteration
			var properties = jsonObject.Properties().ToList();
			foreach (var property in properties)
			{
				JToken value = property.Value;

				if (value.Type == JTokenType.Object)
				{
					ProcessJsonObject((JObject)value);
				}
				else if (value.Type == JTokenType.Array)
				{
					ProcessJsonArray((JArray)value);
				}
				else if (value.Type == JTokenType.String)
				{
					var stringValue = value.ToString();
					// Numbers are tried before dates, so a numeric string such as "2024" becomes a
					// double and is never read as a date. With the invariant culture the point is
					// the only separator: a comma is not read as a thousands separator, so "1,5"
					// stays text rather than becoming 15. Currency symbols and a leading sign are
					// accepted.
					if (double.TryParse(stringValue, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double numValue))
					{
						property.Value = numValue;
					}
					else if (DateTime.TryParse(stringValue, out DateTime dateValue))
					{
						property.Value = dateValue;
					}
					else
					{
						property.Value = stringValue;
					}
				}
			}
		}

		/// <summary>
		/// Does for array items what ProcessJsonObject does for properties. Items are replaced by
		/// index, so the array keeps its length and order while it is walked.
		/// </summary>
		void ProcessJsonArray(JArray jsonArray)
		{
			for (int i = 0; i < jsonArray.Count; i++)
			{
				JToken item = jsonArray[i];

				if (item.Type == JTokenType.Object)
				{
					ProcessJsonObject((JObject)item);
				}
				else if (item.Type == JTokenType.Array)
				{
					ProcessJsonArray((JArray)item);
				}
				else if (item.Type == JTokenType.String)
				{
					var stringValue = item.ToString();
					if (double.TryParse(stringValue, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double numValue))
					{
						jsonArray[i] = numValue;
					}
					else if (DateTime.TryParse(stringValue, out DateTime dateValue))
					{
						jsonArray[i] = dateValue;
					}
					else
					{
						jsonArray[i] = stringValue;
					}
				}
			}
		}

		#region interface IProcessingNodeRuleSet
		/// <summary>
		/// The first four flags come from shared setup for this node kind. A reader takes no
		/// inputs, since 0 is both the minimum and the maximum, and must feed between 1 and 255
		/// outputs.
		/// </summary>
		bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.HttpReaderDetail.CanPullFromSourceNode;
		bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.HttpReaderDetail.CanSourcePushToThisNode;
		bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.HttpReaderDetail.CanTargetPullFromThisNode;
		bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.HttpReaderDetail.CanPushToTargetNode;
		bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
		byte IProcessingNodeRuleSet.MinInputCount => 0;
		byte IProcessingNodeRuleSet.MaxInputCount => 0;
		byte IProcessingNodeRuleSet.MinOutputCount => 1;
		byte IProcessingNodeRuleSet.MaxOutputCount => 255;
		#endregion


		/// <summary>
		/// The token is stored through SecurityValueConverter, the same converter ToJsonObject uses
		/// for export.
		/// </summary>
		[ValueConverter(typeof(SecurityValueConverter))]
		[Size(ApiTokenPropertySize)]
		public string ApiToken
		{
			get => apiToken;
			// Every string setter passes the value through TrimToEmptyString before
			// SetPropertyValue, so the stored value is the normalised one and change events see
			// that value.
			set => SetPropertyValue(ApiTokenPropertyName, ref apiToken, value.TrimToEmptyString());
		}

		/// <summary>
		/// ImmediatePostData sends changes right away, so views that depend on the authentication
		/// type update while it is edited.
		/// </summary>
		[ImmediatePostData()]
		public HttpAuthenticationType Authentication
		{
			get => authentication;
			set => SetPropertyValue(AuthenticationPropertyName, ref authentication, value);
		}

		[Size(FilterPropertySize)]
		public string Filter
		{
			get => filter;
			set => SetPropertyValue(FilterPropertyName, ref filter, value.TrimToEmptyString());
		}

		/// <summary>
		/// The password is stored through SecurityValueConverter, like ApiToken.
		/// </summary>
		[ValueConverter(typeof(SecurityValueConverter))]
		[Size(PasswordPropertySize)]
		public string Password
		{
			get => password;
			set => SetPropertyValue(PasswordPropertyName, ref password, value.TrimToEmptyString());
		}

		[Size(TimestampPathPropertySize)]
		public string TimestampPath
		{
			get => timestampPath;
			set => SetPropertyValue(TimestampPathPropertyName, ref timestampPath, value.TrimToEmptyString());
		}

		[Size(UrlPropertySize)]
		public string Url
		{
			get => url;
			set => SetPropertyValue(UrlPropertyName, ref url, value.TrimToEmptyString());
		}

		[Size(UsernamePropertySize)]
		public string Username
		{
			get => username;
			set => SetPropertyValue(UsernamePropertyName, ref username, value.TrimToEmptyString());
		}

		[Size(ValuePathPropertySize)]
		public string ValuePath
		{
			get => valuePath;
			set => SetPropertyValue(ValuePathPropertyName, ref valuePath, value.TrimToEmptyString());
		}

		#region Lifecycle Events
		/// <summary>
		/// A newly created node defaults to Basic authentication; one loaded from storage or JSON
		/// keeps its saved value.
		/// </summary>
		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();
			AfterConstructionCore();
		}

		void AfterConstructionCore()
		{
			Authentication = HttpAuthenticationType.Basic;
		}

		/// <summary>
		/// These lifecycle overrides only call their base members.
		/// </summary>
		protected override void OnLoading()
		{
			base.OnLoading();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}

		/// <summary>
		/// After the base handling, any change to one of the eight settings is passed on to board
		/// versioning.
		/// </summary>
		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
			OnChangedCore(memberInfo, propertyName, oldValue, newValue);
		}

		void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case UrlPropertyName:
				case AuthenticationPropertyName:
				case PasswordPropertyName:
				case UsernamePropertyName:
				case ApiTokenPropertyName:
				case FilterPropertyName:
				case TimestampPathPropertyName:
				case ValuePathPropertyName:
					// A change to a setting that alters what the node reads or how it parses the
					// reply registers the owning board for a new version; changes to other
					// properties are ignored here.
					FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
					break;
				default:
					break;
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

		public override void InitializePersistentPropertyCalculations(Enterprise.BusinessModelling.CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);
		}

		protected override void CheckModel()
		{
			base.CheckModel();
		}
		#endregion

		/// <summary>
		/// Registers the entity with the model builder: parent type, inheritance mapping, deferred
		/// deletion, locking, auditing, notification and a fixed type id. Each property is then
		/// declared with getter, setter, size and converter to match the attributes above, and any
		/// new setting needs an entry here too.
		/// </summary>
		public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			var eb = modelBuilder.Entity<HttpReader>()
				.Parent(modelBuilder.Entity<ExecutableNode>())
				.MapInheritance(MapInheritanceType.ParentTable)
				.DeferredDeletion(true)
				.OptimisticLocking(true)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("a5358a4a-d04c-42ae-8193-e8f2a09d9803"));
			eb.Constructor(x => new HttpReader(x.Session));
			// The two secret properties repeat the SecurityValueConverter from their attributes;
			// removing it here would make the two registrations disagree.
			eb.Property<string>(ApiTokenPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.ApiToken).Setter((obj, value) => obj.ApiToken = value).Size(ApiTokenPropertySize).ValueConverter(typeof(SecurityValueConverter)).IsAuditable(true).IsNotifiable(true);
			eb.Property<string>(FilterPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Filter).Setter((obj, value) => obj.Filter = value).Size(FilterPropertySize).IsAuditable(true).IsNotifiable(true);
			eb.Property<string>(PasswordPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Password).Setter((obj, value) => obj.Password = value).Size(PasswordPropertySize).ValueConverter(typeof(SecurityValueConverter)).IsAuditable(true).IsNotifiable(true);
			eb.Property<string>(TimestampPathPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.TimestampPath).Setter((obj, value) => obj.TimestampPath = value).Size(TimestampPathPropertySize).IsAuditable(true).IsNotifiable(true);
			eb.Property<string>(UrlPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Url).Setter((obj, value) => obj.Url = value).Size(UrlPropertySize).IsAuditable(true).IsNotifiable(true);
			eb.Property<string>(UsernamePropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Username).Setter((obj, value) => obj.Username = value).Size(UsernamePropertySize).IsAuditable(true).IsNotifiable(true);
			eb.Property<string>(ValuePathPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.ValuePath).Setter((obj, value) => obj.ValuePath = value).Size(ValuePathPropertySize).IsAuditable(true).IsNotifiable(true);
			eb.Property<HttpAuthenticationType>(AuthenticationPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Authentication).Setter((obj, value) => obj.Authentication = value).IsAuditable(true).IsNotifiable(true);
		}
	}
}
