using System;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
	public class ProcessingFlowInfoWriteState
	{
		public DateTime? DateFrom { get; set; }
		public DateTime? DateTo { get; set; }
		public bool IsCompleted { get; set; }
		/// <summary>
		/// False while a change still waits out the saving frequency, so the caller knows to check
		/// again later.
		/// </summary>
		public bool IsChanged { get; set; } // Akkor kell hozzá, hogy ha csak a frequency miatt nem kellet küldeni azt tudjam, hogy utána mikor kell küldeni
	}
}
