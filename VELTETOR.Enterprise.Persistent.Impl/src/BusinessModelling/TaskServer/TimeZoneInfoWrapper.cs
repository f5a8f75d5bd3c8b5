using System;
using System.ComponentModel;

using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;

using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling.TaskServer
{
	/// <summary>
	/// Wrapper class for the <see cref="TimeZoneInfo"/> class.
	/// </summary>
	[DomainComponent]
	[DefaultProperty(nameof(Name))]
	[TypeId("192d1ed0-40fb-4cbf-939f-6fb480783872")]
	public class TimeZoneInfoWrapper : BaseNonPersistentClass
	{
		/// <summary>
		/// Display text comes from the wrapped zone; null when no zone was given, since the
		/// constructor does not check its argument.
		/// </summary>
		public string Name => this.TimeZone?.DisplayName;

		[Browsable(false)]
		public TimeZoneInfo TimeZone { get; }

		/// <summary>
		/// Alapértelmezett konstruktor.
		/// </summary>
		/// <param name="session">Az objektumhoz tartozó session.</param>
		/// <param name="timeZone">Időzóna adata.</param>
		public TimeZoneInfoWrapper(Session session, TimeZoneInfo timeZone)
			: base(session)
		{
			this.TimeZone = timeZone;
		}

		/// <summary>
		/// Returns the same text as Name, so lists and lookups show the zone's display name.
		/// </summary>
		public override string ToString()
		{
			return this.TimeZone?.DisplayName;
		}
	}
}
