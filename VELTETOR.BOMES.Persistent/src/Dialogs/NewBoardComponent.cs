namespace VELTETOR.BOMES.Persistent.Dialogs {

	[DomainComponent]
	[TypeId("a124b9cc-1bec-43ea-bda2-6ec518ac803e")]
	public class NewBoardComponent : BaseNonPersistentClass {

		private string name;
		/// <summary>
		/// Name of new monitoring board.
		/// </summary>
		[RuleRequiredField("NewBoardComponent_Name_Required", DefaultContexts.Save)]
		[Size(255)]
		public string Name {
			get => name;
			// Whitespace is trimmed on assignment, so the required-field rule sees the trimmed
			// name and a blank entry fails validation.
			set => SetPropertyValue(nameof(Name), ref name, value.TrimToEmptyString());
		}

		private MonitoringBoardStartupType startupType;
		/// <summary>
		/// Manual or automated startup of monitoring board.
		/// </summary>
		public MonitoringBoardStartupType StartupType {
			get => startupType;
			set => SetPropertyValue(nameof(StartupType), ref startupType, value);
		}

		private bool enableDiagnosticOnStartup;
		/// <summary>
		/// Enables diagnostics of new monitoring board.
		/// </summary>
		public bool EnableDiagnosticOnStartup {
			get => enableDiagnosticOnStartup;
			set => SetPropertyValue(nameof(EnableDiagnosticOnStartup), ref enableDiagnosticOnStartup, value);
		}

		private string description;
		/// <summary>
		/// Description of new monitoring board.
		/// </summary>
		[Size(2000)]
		public string Description {
			get => description;
			// Trimmed like Name; the 2000 limit is checked against the trimmed text.
			set => SetPropertyValue(nameof(Description), ref description, value.TrimToEmptyString());
		}

		/// <summary>
		/// Non-persistent dialog object; the session is only handed to the base class.
		/// </summary>
		public NewBoardComponent(Session session) : base(session) { }
	}
}
