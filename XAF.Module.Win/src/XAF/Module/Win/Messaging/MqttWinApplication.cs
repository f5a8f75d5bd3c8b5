using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using VELTETOR.BOMES.Persistent.Dialogs;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.Editors.Tree;
using VELTETOR.Utils;
using XAF.Module.ELRIVIO;

namespace XAF.Module.Win.Messaging
{
	/// <summary>
	/// The BOMES Win application, the <see cref="IMqttApplication"/> the lifecycle controllers cast their application
	/// to: once a user has logged on, its <see cref="Mqtt4Xaf"/> connects to the TaskServer's broker of the application
	/// setup with the response handlers of <see cref="XafToMqttMessageMapping"/>; it disconnects when the application's
	/// message loop ends.
	/// </summary>
	public class MqttWinApplication : BaseWinApplication, IMqttApplication
	{
		public MqttWinApplication()
		{
			Mqtt4Xaf = new Mqtt4Xaf(this);
			Mqtt4Xaf.RegisterAllActions();
			LoggedOn += (sender, e) => TaskUtils.ToSynchronousTask(() => Mqtt4Xaf.StartMqttClientAsync()).Wait();
		}

		public Mqtt4Xaf Mqtt4Xaf { get; }

		public IManagedMqttClient MqttClient => Mqtt4Xaf.MqttClient;

		public MqttFactory MqttFactory => Mqtt4Xaf.MqttFactory;

		protected override XafTreeConfiguration CreateXafTreeConfiguration()
		{
			var configuration = base.CreateXafTreeConfiguration();
			var organizationUnits = configuration.FindOrCreateTypeConfiguration<OrganizationUnit>();
			organizationUnits.ParentPropertyName = OrganizationUnit.ParentItemPropertyName;
			organizationUnits.InitTreeChooser(session => new OrganizationUnitTreeChooser(session));
			return configuration;
		}

		public override void Start()
		{
			try
			{
				base.Start();
			}
			finally
			{
				TaskUtils.ToSynchronousTask(() => Mqtt4Xaf.StopMqttClientAsync()).Wait();
			}
		}
	}
}
