/*
 * Plain holder naming one scheduled business object by guid, name and type, plus its cron
 * expression.
 */
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.TaskServer.Impl.Core {

	public class InMemoryCronObject {

		public string CronExpression { get; set; }

		public string ObjectName { get; set; }

		public Guid ObjectGuid { get; set; }

		public BusinessModelType ObjectType { get; set; }
	}
}
