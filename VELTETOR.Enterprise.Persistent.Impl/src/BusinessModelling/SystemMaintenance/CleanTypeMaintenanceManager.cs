using System;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.SystemMaintenance
{
	/// <summary>
	/// Task kezelő osztály.
	/// </summary>
	public static class CleanTypeMaintenanceManagerImpl
	{
		/// <summary>
		/// Kitakarítja a rendszer által tartalmazott elemeket.
		/// </summary>
		/// <param name="uowFactory">Adatbázis tranzakció a szükséges lekérdezésekhez.</param>
		/// <param name="cancellationToken">CancellationToken.</param>
		/// <returns>Task.</returns>
		public static async Task ExecuteAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken = default(CancellationToken))
		{
			ElrivioArgumentException.ThrowIfNull(uowFactory, nameof(uowFactory));

			using (IElrivioSession session = uowFactory.CreateSession())
			{
				// The setup record is read with a short-lived session that stays open until the
				// manager finishes.
				ICleanTypeMaintenance configuration = await SystemSetup.GetConfigurationAsync(session);
				if (configuration == null)
				{
					throw new InvalidOperationException("Configuration (SystemSetup) was not found in the database!");
				}

				using (CleanTypeMaintenanceManager manager = new CleanTypeMaintenanceManager(uowFactory, configuration))
				{
					await manager.ExecuteAsync(cancellationToken);
				}
			}
		}

		/// <summary>
		/// Összegyűjti a törölt objektumokat, és kitörli őket. A törlés során törölt objektumok számával visszatér.
		/// </summary>
		/// <param name="uowFactory">UoW (xpo database tranzakció) eléréshez a gyár!</param>
		/// <returns>PurgeStatus</returns>
		public static Task<PurgeStatus> PurgeDeletedObjectsAndSaveResultAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The token only stops the task from starting; the purge itself does not observe it
			// once running.
			Task<PurgeStatus> task = Task.Run(() => { return PurgeDeletedObjectsAndSaveResult(uowFactory); }, cancellationToken);
			return task;
		}

		/// <summary>
		/// Tisztára kitörli az összes törölt objektumot és adatot.
		/// </summary>
		/// <param name="uowFactory">UoW (xpo database tranzakció) eléréshez a gyár!</param>
		/// <returns>PurgeStatus</returns>
		private static PurgeStatus PurgeDeletedObjectsAndSaveResult(IUnitOfWorkFactory uowFactory)
		{
			using (IElrivioUnitOfWork uow = uowFactory.CreateUnitOfWork())
			{
				// Start and end times are taken around the purge alone, so the stored duration
				// excludes the commit.
				var dateStart = DateTimeProvider.Now;
				var result = uow.UnitOfWork.PurgeDeletedObjects();
				var dateEnd = DateTimeProvider.Now;

				PurgeResult purgeResult = new PurgeResult(uow.Session)
				{
					NonPurged = result.NonPurged,
					Processed = result.Processed,
					Purged = result.Purged,
					ReferencedByNonDeletedObjects = result.ReferencedByNonDeletedObjects,
					DatePurgeStarted = dateStart,
					DatePurgeFinished = dateEnd
				};
				// The PurgeResult row is saved in the same unit of work that ran the purge.
				uow.CommitChanges();
				// The status is a detached copy, so callers can use it after the unit of work is
				// disposed.
				return PurgeStatus.Create(purgeResult);
			}
		}
	}

	/// <summary>
	/// Kitakarítás státusza
	/// </summary>
	public sealed class PurgeStatus
	{
		public DateTime DatePurgeStarted { get; set; }

		public DateTime DatePurgeFinished { get; set; }

		/// <summary>
		/// Processed objects.
		/// </summary>
		public int Processed { get; set; }

		/// <summary>
		/// Purged count.
		/// </summary>
		public int Purged { get; set; }

		/// <summary>
		/// Cannot be purged because of constraints.
		/// </summary>
		public int NonPurged { get; set; }

		/// <summary>
		/// Deleted objects, referenced by non deleted ones.
		/// </summary>
		public int ReferencedByNonDeletedObjects { get; set; }

		/// <summary>
		/// Létrehoz egy új példányt a megadott <see cref="PurgeResult"/> alapján!
		/// </summary>
		public static PurgeStatus Create(PurgeResult purgeResult)
		{
			return new PurgeStatus()
			{
				DatePurgeFinished = purgeResult.DatePurgeFinished,
				DatePurgeStarted = purgeResult.DatePurgeStarted,
				NonPurged = purgeResult.NonPurged,
				Processed = purgeResult.Processed,
				Purged = purgeResult.Purged,
				ReferencedByNonDeletedObjects = purgeResult.ReferencedByNonDeletedObjects
			};
		}
	}
}
