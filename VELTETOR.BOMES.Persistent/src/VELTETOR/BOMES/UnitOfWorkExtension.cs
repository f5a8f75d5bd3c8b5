/*
 * Makes edits to metric values in a unit of work leave history and a refreshed last value.
 * RegisterMetricValueModifications attaches a before-commit handler once per unit of work and sets
 * a metadata flag, which CanModifyMetricValues reads. When a unit of work that is not nested
 * commits, the handler groups its changed metric values by metric, allowing at most 500. It
 * deletes MetricModification and SignalStoragePushRequest objects that are already pending save.
 * It then creates a MetricModification for each value and recomputes each metric's
 * LastMetricValue.
 */
using System.Collections.Immutable;
using DevExpress.Data.Filtering;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.BOMES;

public static class UnitOfWorkExtension
{
    public static bool CanModifyMetricValues(this IElrivioUnitOfWork unitOfWork)
    {        
        return unitOfWork.HasMetadataValue("MetricValueModificationAllowed");
    }

    public static void RegisterMetricValueModifications(this IElrivioUnitOfWork unitOfWork)
    {        
        // A null unit of work does nothing. The flag stops the handler from being attached twice,
        // so one commit never creates duplicate history records.
        if (unitOfWork != null)
            if(!unitOfWork.HasMetadataValue("MetricValueModificationAllowed"))
            {
                unitOfWork.BeforeCommitTransaction += UnitOfWork_BeforeCommitTransaction;
                unitOfWork.SetMetadataValue("MetricValueModificationAllowed", true);                
            }
    }


    private static void UnitOfWork_BeforeCommitTransaction(object sender, DevExpress.Xpo.SessionManipulationEventArgs e)
    {
        IElrivioUnitOfWork unitOfWork = sender as IElrivioUnitOfWork;
        // Nested units of work return here, so only the outer commit builds the records.
        if (unitOfWork.IsNested) return;

        const int MAX_MODIFICATIONS_COUNT = 500;

        var metricToModificationMap = new Dictionary<Metric, List<MetricValue>>(2);
        int modificationsCount = 0;

        //taking all changed metric values and assigning them to corresponding metrics
        //Note: history values are not subject of modification - changes will mark to metric with null value and to be ignored
        var changedValues = unitOfWork.GetChangedObjects<MetricValue>().Where(x => x.Metric != null).OrderBy(x => x.Id);
        foreach (var metricValue in changedValues)
        {
            // The count is checked before the value is added. Exactly 500 values pass, and the
            // 501st throws.
            if (modificationsCount == MAX_MODIFICATIONS_COUNT)
                throw ModelValidationException.User($"You can edit only {MAX_MODIFICATIONS_COUNT} metric values at once!");

            if (!metricToModificationMap.TryGetValue(metricValue.Metric, out var modificationValues))
            {
                modificationValues = new List<MetricValue>(50);
                metricToModificationMap.Add(metricValue.Metric, modificationValues);
            }            
            metricValue.IsUserChange = true;
            modificationValues.Add(metricValue);
            modificationsCount++;
        }

        //exit if no metric got a modification to its values
        if (metricToModificationMap.Count == 0)
            return;

        //deleting metric entities marked for deletion
        var objectsToDelete = new List<ElrivioBaseObject>(100);
        // Pending objects of both types are deleted before any new ones are created, so the
        // records created below are not in this list.
        objectsToDelete.AddRange(unitOfWork.GetObjectsToSave<MetricModification>().Where(x => !x.IsDeleted));

        objectsToDelete.AddRange(unitOfWork.GetObjectsToSave<SignalStoragePushRequest>().Where(x => !x.IsDeleted));

        if(objectsToDelete.Count > 0)
            unitOfWork.Delete(objectsToDelete);

        DateTime now = DateTimeProvider.Now;

        //prefetching signal storreges
        unitOfWork.PreFetch<Metric>(metricToModificationMap.Keys, nameof(Metric.SignalStorages) + '.' + nameof(SignalStorage.OutputFlows));

        //performing metric value modifications        
        foreach (var pair in metricToModificationMap)
        {
            Metric metric = pair.Key;
            
            //finding signal storage pushes
            var pushes = metric.SignalStorages.Where(x => x.MonitoringBoard is MonitoringBoardInstance && x.OutputFlows.Any(a => a.ProcessingFlow != null && a.ProcessingFlow.FlowType == FlowType.Push)).ToArray();

            MetricValue lastValue = null;
            var changeValueIds = new List<long>(pair.Value.Count);

            //creating modification history records for resource values
            foreach (var metricValue in pair.Value)
            {
                metricValue.DateRecorded = now;

                MetricModification modification = new MetricModification(metricValue.Session);
                modification.Timestamp = metricValue.Timestamp;
                modification.Value = metricValue.Value;
                modification.DateInsert = now;
                modification.Metric = metricValue.Metric;

                // An invalid value gets an Invalidate record and no push requests. A valid value
                // gets an Update record and one push request per matching storage.
                if (!metricValue.IsValid)
                {
                    modification.Type = MetricModificationType.Invalidate;
                }
                else
                {
                    //request pushes if present
                    modification.Type = MetricModificationType.Update;
                    foreach (var push in pushes)
                    {
                        var pushRequest = new SignalStoragePushRequest(metricValue.Session);
                        pushRequest.MetricModification = modification;
                        pushRequest.SignalStorage = push;
                        pushRequest.DateRequested = now;
                    }
                }

                if (metricValue.IsValid)
                {
                    // Values are visited in Id order, and ties on timestamp go to the later one.
                    // For example, with two valid edits both at 10:00, the one with the higher Id
                    // becomes lastValue.
                    if (lastValue == null || metricValue.Timestamp >= lastValue.Timestamp)
                    {
                        lastValue = metricValue;
                    }
                }
                // Only Ids above zero are collected. The query then skips those rows and reads
                // only the stored values that were not edited.
                if(metricValue.Id > 0)
                {
                    changeValueIds.Add(metricValue.Id);
                }
            }

            //finding unchanged metric value
            MetricValue latest = unitOfWork.Query<MetricValue>()                
                .Where(x => x.Metric == metric && x.IsValid && !changeValueIds.Contains(x.Id))
                .OrderByDescending(x => x.Timestamp).FirstOrDefault();

            if (lastValue != null)
            {
                // If the newest valid edit is at 10:00 and the newest unchanged stored value is at
                // 09:00, the edit wins. If the stored value is at 11:00, the stored value stays.
                // On equal timestamps the edit wins.
                if(latest == null || lastValue.Timestamp >= latest.Timestamp)
                {
                    latest = lastValue;
                }
            }   

            //saving last metric value
            if(latest == null)
            {
                // When neither an edit nor a stored value is valid, the last value is reset to 0
                // and ZERO_DATE_TIME.
                metric.LastMetricValue.Value = 0;
                metric.LastMetricValue.Timestamp = ModelInfo.ZERO_DATE_TIME;
            }
            else
            {
                metric.LastMetricValue.Value = latest.Value;
                metric.LastMetricValue.Timestamp = latest.Timestamp;
            }
        }        
    }
}
