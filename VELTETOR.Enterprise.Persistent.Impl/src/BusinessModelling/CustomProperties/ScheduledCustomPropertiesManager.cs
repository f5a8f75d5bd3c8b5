/*
 * Recalculates stored values of calculated custom properties, given their ids, in two phases. The
 * first phase uses one read session to load the requested properties ordered by supported type and
 * schema. It checks each type's schema-path attribute and parses expressions and target criteria,
 * caching them by text. Valid properties are grouped into one ScheduledSchema per schema and
 * queued, and problems go into one indented report that is logged once. The second phase dequeues
 * each schema and pages through its objects with a view that computes every expression in the
 * query. It writes the results into the matching persistent objects and commits once per page.
 */
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using System.Collections;
using System.Linq.Expressions;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.BusinessModelling.CustomProperties
{
    /// <summary>
    /// Holds no state of its own; all grouping, caching and header-tracking state lives in locals
    /// of a single RecalculateCustomPropertiesAsync call and is threaded through the helpers by
    /// ref.
    /// </summary>
    public static class ScheduledCustomPropertiesManager
    {
        /// <summary>
        /// The read session is disposed before any object is updated. Each page of phase two then
        /// gets its own unit of work from the same factory.
        /// </summary>
        public static async Task RecalculateCustomPropertiesAsync(IUnitOfWorkFactory unitOfWorkFactory, List<int> propertyIds, CancellationToken cancellationToken = default)
        {
            // A null or empty id list returns immediately without opening a session or logging
            // anything.
            if (propertyIds is { Count: > 0 })
            {
                // Schemas are enqueued in the order they are first met, which follows the query's
                // type-then-schema ordering.
                var queue = new Queue<ScheduledSchema>(100);

                using (var session = unitOfWorkFactory.CreateSession())
                {
                    // Accumulates a hierarchical report: a type line, an indented schema line, a
                    // further indented property line, then one line per problem.
                    var errorLogger = new StringBuilder(255);

                    // Parse cache keyed by the raw text, shared by Expression and TargetCriteria
                    // strings, so identical text is parsed once per call. A parse that throws is
                    // not stored, so the same bad text is reparsed and reported for every property
                    // that uses it.
                    var parsedExpressions = new Dictionary<string, CriteriaOperator>(100);

                    // These track the group being built; the next row is compared against them to
                    // detect a change of type, schema or property.
                    ScheduledSchema currentScheduledSchema = null;
                    ScheduledCustomProperty currentScheduledCustomProperty = null;

                    BusinessModelType businessModelType = null;
                    CriteriaOperator pathToSchemaGuid = null;

                    // Applies to the whole current type: while false, every row of that type is
                    // skipped after the group bookkeeping below.
                    var validSchema = false;

                    // Each flag makes its header line appear at most once per type, schema or
                    // property, even when several problems are reported under it.
                    var typeWritten = false;
                    var schemaWritten = false;
                    var propertyWritten = false;

                    // The filter keeps only calculated properties whose schema has a supported
                    // type. Ordering by type and then schema id makes each type's rows, and within
                    // it each schema's rows, arrive together; the change detection below relies on
                    // that.
                    foreach (var obj in await session.Query<CustomProperty>()
                                       .Where(x => propertyIds.Contains(x.Id) && x.PropertyType == CustomPropertyType.Calculated && x.CustomPropertySchema.SupportedObjectType != null)
                                       .Select(
                                           x => new
                                           {
                                               x.Code,
                                               x.Expression,
                                               x.TargetCriteria,
                                               x.Id,
                                               x.DataType,
                                               x.WriteLastCalculationDate,
                                               SchemaType = x.CustomPropertySchema.SupportedObjectType,
                                               SchemaCode = x.CustomPropertySchema.Code,
                                               SchemaId = x.CustomPropertySchema.Id,
                                               SchemaGuid = x.CustomPropertySchema.Guid
                                           }
                                       )
                                       .OrderBy(x => x.SchemaType)
                                       .ThenBy(x => x.SchemaId).EnumerateAsync(cancellationToken))
                    {
                        // Checked once per row; cancellation here leaves the loop before the
                        // accumulated report is logged.
                        cancellationToken.ThrowIfCancellationRequested();


                        // A new type starts: reset all per-type state and re-validate the type
                        // once, instead of once per property.
                        if (businessModelType != obj.SchemaType)
                        {
                            pathToSchemaGuid = null;

                            validSchema = true;

                            currentScheduledSchema = null;
                            currentScheduledCustomProperty = null;

                            businessModelType = obj.SchemaType;

                            typeWritten = false;
                            propertyWritten = false;
                            schemaWritten = false;

                            if (businessModelType != null)
                            {
                                if (!businessModelType.IsValid)
                                {
                                    WriteHeader(errorLogger, businessModelType, ref typeWritten);
                                    validSchema = false;
                                }
                                else
                                {
                                    // The attribute supplies a criteria path from an object of
                                    // this type to its schema Guid; phase two compares it with
                                    // each schema's Guid to select that schema's objects.
                                    var pathToCustomPropertySchemaGuidAttribute = businessModelType.SystemTypeInfo.FindAttribute<PathToCustomPropertySchemaGuidAttribute>();

                                    if (pathToCustomPropertySchemaGuidAttribute == null || string.IsNullOrWhiteSpace(pathToCustomPropertySchemaGuidAttribute.Path))
                                    {
                                        WriteHeader(errorLogger, businessModelType, ref typeWritten);
                                        errorLogger.AppendLine(" - missing PathToCustomPropertySchemaGuid attribute");
                                        validSchema = false;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Validating against the system type here reports a
                                            // bad path once, in the report, rather than failing on
                                            // every page later. A null parse result is kept
                                            // without validation.
                                            var parsedPath = session.ParseCriteriaSafely(pathToCustomPropertySchemaGuidAttribute.Path);

                                            if(parsedPath != null)
                                                session.Session.ValidateCriteria(businessModelType.SystemType, parsedPath);

                                            pathToSchemaGuid = parsedPath;
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteHeader(errorLogger, businessModelType, ref typeWritten);
                                            errorLogger.AppendLine($" - invalid path in PathToCustomPropertySchemaAttribute => {ex.Message}");
                                            validSchema = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                validSchema = false;
                            }
                        }

                        // A new schema within the same type: clearing the current schema makes the
                        // next valid row create and enqueue a fresh ScheduledSchema. These resets
                        // also run for invalid types, so header flags stay correct.
                        if (currentScheduledSchema?.Key != obj.SchemaId)
                        {
                            schemaWritten = false;
                            propertyWritten = false;
                            currentScheduledSchema = null;
                            currentScheduledCustomProperty = null;
                        }

                        // Property ids are distinct rows, so this normally resets the property
                        // header flag for every row, giving each property its own header line.
                        if (currentScheduledCustomProperty?.Id != obj.Id)
                        {
                            propertyWritten = false;
                            currentScheduledCustomProperty = null;
                        }

                        if (!validSchema)
                            continue;

                        // All checks run even after one fails, so every problem of a property is
                        // reported instead of only the first.
                        var add = true;
                        CriteriaOperator parsedTargetCriteria = null;
                        CriteriaOperator parsedExpression = null;

                        // Code is the key under which the value and its "_LastUpdate" companion
                        // are stored, so an empty one rejects the property.
                        if (string.IsNullOrWhiteSpace(obj.Code))
                        {
                            WritePropertyHeader(errorLogger, obj.SchemaType, obj.SchemaId, obj.SchemaCode, obj.Id, obj.Code, ref typeWritten, ref schemaWritten, ref propertyWritten);
                            errorLogger.AppendLine("   - empty Code");
                            add = false;
                        }

                        if (string.IsNullOrWhiteSpace(obj.Expression))
                        {
                            WritePropertyHeader(errorLogger, obj.SchemaType, obj.SchemaId, obj.SchemaCode, obj.Id, obj.Code, ref typeWritten, ref schemaWritten, ref propertyWritten);
                            errorLogger.AppendLine("   - empty Expression");
                            add = false;
                        }
                        else
                        {
                            // A cache hit reuses the earlier parse, which may come from another
                            // property's Expression or TargetCriteria with the same text.
                            if (parsedExpressions.TryGetValue(obj.Expression, out var pe))
                            {
                                parsedExpression = pe;
                            }
                            else
                            {
                                try
                                {
                                    parsedExpression = session.ParseCriteriaSafely(obj.Expression);
                                    parsedExpressions[obj.Expression] = parsedExpression;
                                }
                                catch (Exception ex)
                                {
                                    WritePropertyHeader(errorLogger, obj.SchemaType, obj.SchemaId, obj.SchemaCode, obj.Id, obj.Code, ref typeWritten, ref schemaWritten, ref propertyWritten);
                                    errorLogger.AppendLine($"   - invalid Expression => {ex.Message}");
                                    add = false;
                                }
                            }
                        }

                        // TargetCriteria is optional; when it is blank the property applies to
                        // every object of its schema.
                        if (!string.IsNullOrWhiteSpace(obj.TargetCriteria))
                        {
                            if (parsedExpressions.TryGetValue(obj.TargetCriteria, out var tc))
                            {
                                parsedTargetCriteria = tc;
                            }
                            else
                            {
                                try
                                {
                                    parsedTargetCriteria = session.ParseCriteriaSafely(obj.TargetCriteria);
                                    parsedExpressions[obj.TargetCriteria] = parsedTargetCriteria;
                                }
                                catch (Exception ex)
                                {
                                    WritePropertyHeader(errorLogger, obj.SchemaType, obj.SchemaId, obj.SchemaCode, obj.Id, obj.Code, ref typeWritten, ref schemaWritten, ref propertyWritten);
                                    errorLogger.AppendLine($"   - invalid TargetCriteria => {ex.Message}");
                                    add = false;
                                }
                            }
                        }

                        // The schema is created lazily on its first valid property, so a schema
                        // whose properties all failed is never queued.
                        if (add)
                        {
                            if (currentScheduledSchema == null)
                            {
                                currentScheduledSchema = new ScheduledSchema
                                {
                                    Code = obj.SchemaCode,
                                    Key = obj.SchemaId,
                                    PathToSchemaGuid = pathToSchemaGuid,
                                    Type = businessModelType,
                                    Guid = obj.SchemaGuid
                                };

                                queue.Enqueue(currentScheduledSchema);
                            }

                            // Kept as current so the next row's id comparison can tell whether the
                            // property changed.
                            currentScheduledCustomProperty = new ScheduledCustomProperty(obj.Id)
                            {
                                Code = obj.Code,
                                DataType = obj.DataType,
                                Expression = parsedExpression,
                                TargetCriteria = parsedTargetCriteria,
                                WriteLastCalculationDate = obj.WriteLastCalculationDate
                            };

                            currentScheduledSchema.CustomProperties.Add(currentScheduledCustomProperty);
                        }
                    }

                    // All validation problems of this call go out as one log entry; nothing is
                    // logged when every property was valid.
                    if (errorLogger.Length > 0)
                    {
                        ElrivioLogger.Get(typeof(ScheduledCustomPropertiesManager)).LogError(ElrivioLogSections.CUSTOM_PROPERTIES, $"Errors in calculated custom properties by schema:{Environment.NewLine}{Environment.NewLine}{errorLogger}");
                    }
                }

                // Phase two runs only after the read session is disposed.
                if (queue.Count > 0)
                {
                    ScheduledSchema scheduledSchema = null;
                    Dictionary<string, CriteriaOperator> parsedExpressions;

                    // One timestamp, floored to the second, is used as the last calculation date
                    // for every schema and page of this call.
                    var key = DateTimeUtils.FloorToSecond(DateTimeProvider.Now);

                    do
                    {
                        int batchSize;
                        int totalBatchSize;

                        parsedExpressions = new Dictionary<string, CriteriaOperator>(10);

                        // Paging continues while a page comes back full. For example, with 1700
                        // matching objects pages return 800, 800 and 100, and the loop stops after
                        // the third. With exactly 1600, a third query returns 0 rows and nothing
                        // is committed.
                        totalBatchSize = batchSize = 800;
                        var page = 0;

                        scheduledSchema = queue.Dequeue();

                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            while (batchSize >= totalBatchSize)
                            {
                                // Reused here only to collect the distinct target criteria by
                                // text; cleared because it is rebuilt for every page.
                                parsedExpressions.Clear();

                                // A fresh unit of work per page limits loaded objects and pending
                                // changes to one page, committed together.
                                using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
                                {
                                    using (var viewContext = new ElrivioXPView(unitOfWork, scheduledSchema.Type.SystemTypeInfo.XPClassInfo))
                                    {
                                        viewContext.TopReturnedRecords = batchSize;
                                        // batchSize stays 800 while pages are full, so the skip is
                                        // page times 800.
                                        viewContext.SkipReturnedRecords = page * batchSize;
                                        // Sorting by Id ascending gives skip/take paging a stable
                                        // order between queries.
                                        viewContext.AddProperty("Id", "Id", false, true, SortDirection.Ascending);

                                        foreach (var schemaCustomProperty in scheduledSchema.CustomProperties)
                                        {
                                            if (schemaCustomProperty.TargetCriteria != null)
                                            {
                                                parsedExpressions[schemaCustomProperty.TargetCriteria.ToString()] = schemaCustomProperty.TargetCriteria;

                                                // With a target criteria, the value column is NULL
                                                // for objects outside it. The "_Relevant" column
                                                // holds the criteria's own boolean result, so the
                                                // writer can tell a NULL result from an object the
                                                // property does not apply to.
                                                viewContext.AddProperty(schemaCustomProperty.XPViewName, $"Iif({schemaCustomProperty.TargetCriteria}, {schemaCustomProperty.Expression}, NULL)");
                                                viewContext.AddProperty(schemaCustomProperty.XPViewName + "_Relevant", schemaCustomProperty.TargetCriteria);
                                            }
                                            else
                                            {
                                                viewContext.AddProperty(schemaCustomProperty.XPViewName, schemaCustomProperty.Expression);
                                                // Without a target criteria the property is relevant
                                                // to every returned object.
                                                viewContext.AddProperty(schemaCustomProperty.XPViewName + "_Relevant", "True");
                                            }
                                        }

                                        // Restricts the view to objects whose schema path resolves
                                        // to this schema's Guid.
                                        CriteriaOperator criteria = new BinaryOperator(scheduledSchema.PathToSchemaGuid, new ConstantValue(scheduledSchema.Guid), BinaryOperatorType.Equal);

                                        if (parsedExpressions.Count == 0)
                                        {
                                            viewContext.Criteria = criteria;
                                        }
                                        else
                                        {
                                            // When any property has a target criteria, the schema
                                            // filter is ANDed with the OR of the distinct target
                                            // criteria collected above.
                                            viewContext.Criteria = CriteriaOperator.And(criteria, CriteriaOperator.Or(parsedExpressions.Values));
                                        }

                                        // This count is both this page's size and the loop
                                        // condition for fetching another page.
                                        batchSize = viewContext.Count;

                                        // The key's member type picks the dictionary's key type;
                                        // only int and long keys are matched to view rows.
                                        var keyProperty = scheduledSchema.Type.SystemTypeInfo.XPClassInfo.KeyProperty;
                                        var batch = new List<(ViewRecord, ICustomPropertiesWithSchema)>(viewContext.Count);

                                        if (keyProperty.MemberType == typeof(int))
                                        {
                                            // Maps each Id to its computed row, so objects loaded
                                            // by one query can find their values.
                                            var dictionary = new Dictionary<int, ViewRecord>(viewContext.Count);

                                            foreach (ViewRecord row in viewContext)
                                            {
                                                dictionary[(int)row["Id"]] = row;
                                            }

                                            // Loads every object of the page in one IN query;
                                            // OfType keeps only objects that implement
                                            // ICustomPropertiesWithSchema.
                                            foreach (var obj in (await unitOfWork.GetObjectsAsync(scheduledSchema.Type.SystemTypeInfo.XPClassInfo,
                                                         new InOperator("Id", dictionary.Keys), cancellationToken: cancellationToken)).OfType<ICustomPropertiesWithSchema>())
                                            {
                                                // The indexer throws if a loaded object has no view
                                                // row; that exception fails the whole page.
                                                var viewRecord = dictionary[(int)keyProperty.GetValue(obj)];

                                                batch.Add((viewRecord, obj));
                                            }
                                        }
                                        else if (keyProperty.MemberType == typeof(long))
                                        {
                                            // Same matching as the int branch, for long keys.
                                            var dictionary = new Dictionary<long, ViewRecord>(viewContext.Count);

                                            foreach (ViewRecord row in viewContext)
                                            {
                                                dictionary[(long)row["Id"]] = row;
                                            }

                                            foreach (var obj in (await unitOfWork.GetObjectsAsync(scheduledSchema.Type.SystemTypeInfo.XPClassInfo,
                                                         new InOperator("Id", dictionary.Keys), cancellationToken: cancellationToken)).OfType<ICustomPropertiesWithSchema>())
                                            {
                                                var viewRecord = dictionary[(long)keyProperty.GetValue(obj)];

                                                batch.Add((viewRecord, obj));
                                            }
                                        }

                                        if (batch.Count > 0)
                                        {
                                            foreach ((ViewRecord row, ICustomPropertiesWithSchema obj) in batch)
                                            {
                                                // Brackets all custom-value writes for one object
                                                // between BeginUpdate and EndUpdate.
                                                obj.CustomProperties.BeginUpdate();

                                                foreach (var schemaCustomProperty in scheduledSchema.CustomProperties)
                                                {
                                                    // Properties not relevant to this object are left
                                                    // untouched, not cleared.
                                                    if ((bool)row[schemaCustomProperty.XPViewName + "_Relevant"])
                                                    {
                                                        // Integer and Double go through Convert, so another
                                                        // numeric result type is accepted; a long 5 becomes
                                                        // int 5. String, Boolean and DateTime use direct
                                                        // casts, so any other type throws here.
                                                        try
                                                        {
                                                            // ReSharper disable once SwitchExpressionHandlesSomeKnownEnumValuesWithExceptionInDefault
                                                            object value = schemaCustomProperty.DataType switch
                                                            {
                                                                CustomPropertyDataType.String => (string)row[schemaCustomProperty.XPViewName],
                                                                CustomPropertyDataType.Boolean => (bool?)row[schemaCustomProperty.XPViewName],
                                                                CustomPropertyDataType.Integer => row[schemaCustomProperty.XPViewName] is { } intValue ? Convert.ToInt32(intValue) : (int?)null,
                                                                CustomPropertyDataType.Double => row[schemaCustomProperty.XPViewName] is { } doubleValue ? Convert.ToDouble(doubleValue) : (double?)null,
                                                                CustomPropertyDataType.DateTime => (DateTime?)row[schemaCustomProperty.XPViewName],
                                                                _ => throw ElrivioNotSupportedException.Create(schemaCustomProperty.DataType)
                                                            };

                                                            obj.SetCustomValue(schemaCustomProperty.Code, value);

                                                            // Each value has a companion "<Code>_LastUpdate"
                                                            // entry, set to the call's timestamp or cleared to
                                                            // null depending on the property's flag.
                                                            var customPropertyLastUpdate = schemaCustomProperty.Code + "_LastUpdate";

                                                            if (schemaCustomProperty.WriteLastCalculationDate)
                                                                obj.SetCustomValue(customPropertyLastUpdate, key);
                                                            else
                                                                obj.SetCustomValue(customPropertyLastUpdate, null);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // Any failure for one object aborts the page: this
                                                            // page is not committed, and the remaining pages of
                                                            // this schema are skipped.
                                                            throw new InvalidOperationException($"Calculated expression result for property '{schemaCustomProperty.Code}' in schema '{scheduledSchema.Code}' must be of type '{schemaCustomProperty.DataType}' (can be nullable)!", e);
                                                        }
                                                    }
                                                }

                                                obj.CustomProperties.EndUpdate();
                                            }

                                            // Commits only pages that matched at least one object.
                                            unitOfWork.CommitChanges();
                                        }


                                    }
                                }

                                page++;
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures are logged per schema, and processing continues with the
                            // next queued schema; pages already committed for this schema stay
                            // saved.
                            ElrivioLogger.Get(typeof(ScheduledCustomPropertiesManager)).LogError(ElrivioLogSections.CUSTOM_PROPERTIES, e, $"Error while calculating custom property schema {scheduledSchema?.Code} (type: {scheduledSchema?.Type?.GetName()})");
                        }

                    } while (queue.Count > 0);
                }
            }
        }

        /// <summary>
        /// Writes the type, schema and property header lines that are still missing, with growing
        /// indentation. The flags are passed by ref so the caller's state records what was written.
        /// </summary>
        static void WritePropertyHeader(StringBuilder logBuilder, BusinessModelType type, int schemaId, string schemaCode, int propertyId, string propertyCode, ref bool typeWritten, ref bool schemaWritten, ref bool propertyWritten)
        {
            WriteHeader(logBuilder, type, ref typeWritten);

            if (!schemaWritten)
            {
                logBuilder.AppendLine($" Schema {schemaCode} ({schemaId})");

                schemaWritten = true;
            }

            if (!propertyWritten)
            {
                logBuilder.AppendLine($"  {propertyCode} ({propertyId})");

                propertyWritten = true;
            }
        }

        /// <summary>
        /// Separates type blocks with a blank line, except before the first entry, and falls back
        /// to the type's key when it has no name.
        /// </summary>
        static void WriteHeader(StringBuilder logBuilder, BusinessModelType type, ref bool typeWritten)
        {
            if (!typeWritten)
            {
                if (logBuilder.Length > 0)
                {
                    logBuilder.AppendLine();
                }

                logBuilder.AppendLine(type.GetName() ?? $"type not found, key: {type.Key}");
                typeWritten = true;
            }
        }
    }
}
