/*
 * Implements an XPO connection provider for PostgreSQL that makes string equality, IN lists,
 * StartsWith, EndsWith and Contains compare values wrapped in public.normalize_ci_ai, and builds
 * indexes on the same expression so those comparisons can use them. RegisterConnectionProvider
 * registers two provider keys, a plain one and a PostGis one; their creation delegates build an
 * Npgsql data source and hand the connection and data source back for disposal on disconnect.
 * Selects go through ElrivioSelectSqlGenerator, which receives this provider as its formatter, and
 * then through the base class's non-public SelectData reached by reflection. The PostGis flag, set
 * after construction, switches on geometry parameter typing and leaves geometry reads untouched.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Helpers;
using VELTETOR.Utils;
using VELTETOR.Xpo.Db;
using VELTETOR.Xpo.Db.Core;
using Npgsql;
using Npgsql.NetTopologySuite;
using NpgsqlTypes;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Xpo.Postgres
{
	public class ElrivioPostgresConnectionProvider : PostgreSqlConnectionProvider, IElrivioSqlGeneratorFormatter
	{
		public const string ElrivioPostgresProviderType = "ElrivioPostgres";
		public const string ElrivioPostGisProviderType = "ElrivioPostGis";

		/// <summary>
		/// Raised at the end of every constructor with the new instance; being static, one
		/// subscription sees providers of both keys. For the PostGis key UsePostGis is still false
		/// when it fires, because the flag is set after construction returns.
		/// </summary>
		public static event EventHandler<ProviderCreatedEventArgs> Created;

		/// <summary>
		/// If true, an index on a text column also gets a plain index beside the case and accent insensitive one
		/// </summary>
		public static bool GenerateSecondIndexOnString { get; set; } = true;

		/// <summary>
		/// Reads the instance template instead of the base one, so CreateIndex can swap in a unique
		/// variant for one index and every format call in CreateIndexCore picks it up.
		/// </summary>
		protected override string CreateIndexTemplate => CreateIndexTemplateCore;
		

		private string CreateIndexTemplateCore { get; set; }

		/// <summary>
		/// Lazily filled on the first select and shared by all instances; if the lookup finds
		/// nothing it stays null and CallSelectData returns null.
		/// </summary>
		private static MethodInfo _selectDataMethod = null;

		/// <summary>
		/// The LIKE wildcard and escape characters; a prefix containing any of them cannot be passed
		/// to LIKE as it stands.
		/// </summary>
		private static readonly char[] _likePatternChars = ['_', '%', '\\'];

		
		/// <summary>
		/// Set only by CreateProviderWithPostGis; gates the geometry handling in
		/// PreparePooledCommand and ReformatReadValue.
		/// </summary>
		public bool UsePostGis { get; private set; } = false;


        public ElrivioPostgresConnectionProvider(IDbConnection connection, AutoCreateOption autoCreateOption)
			: base(connection, autoCreateOption)
		{
			XpoProviderHelper.FillSqlDataFromConnectionString(this, connection.ConnectionString);
			CreateIndexTemplateCore = base.CreateIndexTemplate;
            Created?.Invoke(this, new ProviderCreatedEventArgs(this));
		}

		public override void CreateIndex(DBTable table, DBIndex index)
		{
			if (index.IsUnique)
			{
				try
				{
					// Unique indexes get NULLS NOT DISTINCT, so two rows with nulls in the same
					// indexed columns count as duplicates; the placeholders are the unique
					// keyword, index name, table and column list.
					CreateIndexTemplateCore = "create {0} index {1} on {2}({3}) NULLS NOT DISTINCT";
					CreateIndexCore(table, index);
				}
				finally
				{
					// Restored in finally so a failing creation does not leave the unique template
					// in place for later, non-unique indexes.
					CreateIndexTemplateCore = base.CreateIndexTemplate;
				}
			}
			else
			{
				CreateIndexCore(table, index);
			}
		}

		/// <summary>
		/// Builds two column lists: items wraps each string column in public.normalize_ci_ai,
		/// items2 keeps every column as formatted. For an index on Name (string) and Age (int),
		/// items is normalize_ci_ai(Name),Age and items2 is Name,Age. With any string column it
		/// creates the expression index under the name plus _UL and, if enabled, a plain index
		/// under the bare name; otherwise a single index from items2.
		/// </summary>
		private void CreateIndexCore(DBTable table, DBIndex index)
		{
			var items = new System.Collections.Specialized.StringCollection();
			var items2 = new System.Collections.Specialized.StringCollection();
			var hadString = false;
			for (int i = 0; i < index.Columns.Count; ++i) 
			{
				var columnName = index.Columns[i];
				// A column not found in the table gives null and is treated as non-string, so it
				// is indexed unwrapped.
				var column = table.Columns.FirstOrDefault(x => x.Name == columnName);

				var formatted = FormatColumnSafe(index.Columns[i]);
                if (column != null && column.ColumnType == DBColumnType.String)
                {
                    items.Add("public.normalize_ci_ai(" + formatted + ")");
                    hadString = true;
                }
                else
				{
					items.Add(formatted);
				}
                items2.Add(formatted);
            }

            var indexName = GetIndexName(index, table);
            var unique = index.IsUnique ? "unique" : string.Empty;

			if (hadString)
			{
				if (GenerateSecondIndexOnString)
				{
					// The plain index always passes an empty unique keyword, so uniqueness is
					// enforced only by the index below, on the normalized values.
					ExecuteSqlSchemaUpdate("Index", indexName, table.Name,
                        alterDatabaseSql: string.Format(CultureInfo.InvariantCulture, CreateIndexTemplate,
                                                        string.Empty,
                                                        FormatConstraintSafe(indexName),
                                                        FormatTableSafe(table),
                                                        StringListHelper.DelimitedText(items2, ",")));
				}

				// The suffix keeps the normalized index's name apart from the plain one created
				// above.
				indexName += "_UL";
				ExecuteSqlSchemaUpdate("Index", indexName ?? "", table.Name,
                    alterDatabaseSql: string.Format(CultureInfo.InvariantCulture, CreateIndexTemplate,
                                                    unique,
                                                    FormatConstraintSafe(indexName),
                                                    FormatTableSafe(table),
                                                    StringListHelper.DelimitedText(items, ",")));
			}
			else
			{
                ExecuteSqlSchemaUpdate("Index", indexName, table.Name,
                    alterDatabaseSql: string.Format(CultureInfo.InvariantCulture, CreateIndexTemplate,
                                                    unique,
                                                    FormatConstraintSafe(indexName),
                                                    FormatTableSafe(table),
                                                    StringListHelper.DelimitedText(items2, ",")));
            }
		}

        /// <summary>
        /// Calls the base class's non-public SelectData(Query, CriteriaOperatorCollection, bool) by
        /// reflection; exceptions thrown inside it arrive wrapped in TargetInvocationException, and
        /// a result that is not a SelectStatementResult becomes null.
        /// </summary>
        private SelectStatementResult CallSelectData(Query query, CriteriaOperatorCollection targets, bool includeMetadata)
        {
            if (_selectDataMethod == null)
            {
                _selectDataMethod = typeof(ConnectionProviderSql).GetMethod("SelectData", BindingFlags.NonPublic | BindingFlags.Instance, [typeof(Query), typeof (CriteriaOperatorCollection), typeof (bool)]);
            }

            return _selectDataMethod?.Invoke(this, [query, targets, includeMetadata]) as SelectStatementResult;
        }

        protected override SelectStatementResult ProcessSelectData(SelectStatement selects)
        {
            // The generator is given this provider, which implements
            // IElrivioSqlGeneratorFormatter, so the SQL it builds can use the normalizing
            // formatters here; metadata is not requested.
            var generator = new ElrivioSelectSqlGenerator(this);
			generator.SetEnableNodeAliasEscaping(true);
            
            Query sql = generator.GenerateSql(selects);

            return CallSelectData(sql, selects.Operands, false);
        }
        
        /// <summary>
        /// Create the order clause for the orderables.
        /// </summary>
        /// <param name="theOperator">Criteria to format.</param>
        /// <param name="formattedValue">SQL equivalence.</param>
        /// <param name="direction">Direction asc/desc.</param>
        /// <returns>An sql string with the order clause.</returns>
        public string FormatOrder(CriteriaOperator theOperator, string formattedValue, SortingDirection direction, ElrivioCommandType commandType)
        {
            // Only the Default command type adds a collation: a string column or a ToStr result
            // gets COLLATE "cs", e.g. a formatted Name becomes Name COLLATE "cs" before base
            // appends the direction; other operators and command types sort as formatted.
            if(commandType == ElrivioCommandType.Default)
            {
                if(theOperator is QueryOperand qo)
                {
                    if(qo.ColumnType == DBColumnType.String)
                        formattedValue += " COLLATE \"cs\"";
                }
                if(theOperator is FunctionOperator fo && fo.OperatorType == FunctionOperatorType.ToStr)
                    formattedValue += " COLLATE \"cs\"";
            }
            return base.FormatOrder(formattedValue, direction);
        }

		private static bool IsConstant(string operand) => operand.StartsWith("E'");

		private static bool IsParameter(string operand) => operand.Length > 2 && operand[0] == '@' && operand[1] == 'p' && char.IsNumber(operand[2]);

		private static bool IsColumn(string operand) => operand.Length > 1 && operand[0] == 'N' && char.IsNumber(operand[1]);

		protected override void PreparePooledCommand(IDbCommand command)
		{
			// With PostGis on, each Npgsql parameter still of Unknown type gets Geometry when it
			// holds a NetTopologySuite geometry and Bytea when it holds null or DBNull; parameters
			// already typed and other values are left alone before the base preparation runs.
			if (UsePostGis)
			{
				if (command is NpgsqlCommand npgsqlCommand)
				{
					var geoParameters = npgsqlCommand.Parameters.OfType<NpgsqlParameter>().Where(x => x.NpgsqlDbType == NpgsqlDbType.Unknown);
					foreach (var parameter in geoParameters)
					{
						if (parameter.NpgsqlValue is NetTopologySuite.Geometries.Geometry)
						{
							parameter.NpgsqlDbType = NpgsqlDbType.Geometry;
						}
						else if(parameter.NpgsqlValue is DBNull or null)
                        {
                            parameter.NpgsqlDbType = NpgsqlDbType.Bytea;
                        }
					}
				}
			}
			base.PreparePooledCommand(command);
		}

		protected override object ConvertToDbParameter(object clientValue, TypeCode clientValueTypeCode)
		{
			// Model types go to the database as their Key, not as the object; other values use the
			// base conversion.
			if(clientValue is IModelType modelType)
			{
				return modelType.Key;
			}
			return base.ConvertToDbParameter(clientValue, clientValueTypeCode);
		}
		
		public override string GetSqlCreateColumnFullAttributes(DBTable table, DBColumn column, bool forTableCreate)
		{
			return base.GetSqlCreateColumnFullAttributes(table, column, forTableCreate);
		}

		#region ReformatReadValue

		protected override object ReformatReadValue(object value, ConnectionProviderSql.ReformatReadValueArgs args)
		{
			// Geometry values read through the NetTopologySuite mapping are returned as they are,
			// skipping the base reformatting.
			if (UsePostGis && value is NetTopologySuite.Geometries.Geometry geometry)
			{
				return value;
			}

			return base.ReformatReadValue(value, args);
		}

		#endregion

		/// <summary>
		/// Trys to register the datastore connection provide with the DevExpress.Xpo core.
		/// </summary>
		/// <param name="providerType">The application datbase provider type. Use <see cref="DatabaseProviderType.PostgreSql"/></param>
		/// <param name="dataConnectionHelperRegistration">Optional. A delegate of type <see cref="Action{string, DataStoreCreationFromStringDelegate}"/> to handle DB connection processing and UI. To be passed if required. E.g. <see cref=" DataConnectionHelperRegistration.RegisterDataStoreProvider(string, DataStoreCreationFromStringDelegate)"/></param>
		/// <returns></returns>
		public static bool TryRegisterConnectionProvider(DatabaseProviderType providerType, Action<string, DataStoreCreationFromStringDelegate> dataConnectionHelperRegistration = null)
		{
			// Only PostgreSql registers anything; any other type returns false and leaves
			// registration untouched.
			if (providerType == DatabaseProviderType.PostgreSql)
			{
				RegisterConnectionProvider(dataConnectionHelperRegistration);
				return true;
			}

			return false;
		}


		/// <summary>
		/// Registers an XpoConnectionProvider. 
		/// </summary>
		public static void RegisterConnectionProvider(Action<string, DataStoreCreationFromStringDelegate> dataConnectionHelperRegistration = null)
		{
			// Each key is registered with its creation delegate and a factory whose ProviderKey
			// matches, and the optional callback receives the same key and delegate.
			DataStoreBase.RegisterDataStoreProvider(ElrivioPostgresProviderType, CreateProvider);
			DataStoreBase.RegisterFactory(new ElrivioPostgresProviderFactory());
			if(dataConnectionHelperRegistration is not null)
			{
                dataConnectionHelperRegistration(ElrivioPostgresProviderType, CreateProvider);
            }

			DataStoreBase.RegisterDataStoreProvider(ElrivioPostGisProviderType, CreateProviderWithPostGis);
			DataStoreBase.RegisterFactory(new ElrivioPostGisProviderFactory());
			if(dataConnectionHelperRegistration is not null)
			{
                dataConnectionHelperRegistration(ElrivioPostGisProviderType, CreateProviderWithPostGis);
            }
		}

		private static ElrivioPostgresConnectionProvider CreateProviderWithPostGis(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
			var dataSourceBuilder = new NpgsqlDataSourceBuilder(connectionString);
			// UseNetTopologySuite maps PostGIS geometry types to NetTopologySuite objects on this
			// data source; UsePostGis is then set on the returned provider.
			dataSourceBuilder.UseNetTopologySuite();
			var provider = CreateProviderCore(dataSourceBuilder.Build(), autoCreateOption, out objectsToDisposeOnDisconnect);
			provider.UsePostGis = true;
			return provider;
		}

        static ElrivioPostgresConnectionProvider CreateProvider(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
			return CreateProviderCore(new NpgsqlDataSourceBuilder(connectionString).Build(), autoCreateOption, out objectsToDisposeOnDisconnect);
        }

		static ElrivioPostgresConnectionProvider CreateProviderCore(NpgsqlDataSource dataSource, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
		{
			NpgsqlConnection connection = dataSource.CreateConnection();
			// The provider gets only the connection; connection and data source are returned for
			// disposal on disconnect, connection first.
			objectsToDisposeOnDisconnect = [connection, dataSource];
			return new ElrivioPostgresConnectionProvider(connection, autoCreateOption);
		}

		#region FormatFunction

		public override string FormatFunction(FunctionOperatorType operatorType, params string[] operands)
		{
			return base.FormatFunction(operatorType, operands);
		}

        public override string FormatFunction(ProcessParameter processParameter, FunctionOperatorType operatorType, params object[] operands)
        {
            // EndsWith and Contains normalize their operands and then format through the string
            // overload, which is the base behavior; StartsWith has its own LIKE-based form; all
            // others go to the base unchanged.
            switch (operatorType)
            {
                case FunctionOperatorType.EndsWith:
                case FunctionOperatorType.Contains:
                    return FormatDefaultFunction(processParameter, operatorType, operands);

                case FunctionOperatorType.StartsWith:
                    return FormatStartsWithFunction(processParameter, operands);

                default:
                    return base.FormatFunction(processParameter, operatorType, operands);
            }
        }

		/// <summary>
		/// Reads the first two operands as the value and the prefix. A constant prefix with no _, %
		/// or \ becomes LIKE with prefix%, e.g. 'abc' gives value LIKE 'abc%'. If a wildcard first
		/// appears at index k &gt; 0, e.g. 'ab_c' with k = 2, LIKE 'ab%' narrows the rows and a
		/// substring comparison over the full prefix length decides. A prefix starting with a
		/// wildcard, or a non-constant one, uses the substring comparison alone. Both sides pass
		/// through HandleCriteriaOperator, so string operands are normalized.
		/// </summary>
		private string FormatStartsWithFunction(ProcessParameter processParameter, params object[] operands)
        {
			var prm0 = operands[0];
			var prm1 = operands[1];

			var processed0 = processParameter(prm0);
            processed0 = HandleCriteriaOperator(prm0 as CriteriaOperator, processed0);

			string processed1 = null;
            if (prm1 is OperandValue ov1)
            {
                if (ov1.Value is string v1)
                {
                    var patternCharIndex = v1.IndexOfAny(_likePatternChars);

                    if(patternCharIndex < 0)
                    {
                        prm1 = new ConstantValue(v1 + '%');
                        processed1 = processParameter(prm1);
                        processed1 = HandleCriteriaOperator(prm1 as CriteriaOperator, processed1);

                        return $"({processed0} likE {processed1})";
                    }
                    else if(patternCharIndex > 0)
                    {
                        processed1 = processParameter(prm1);
                        processed1 = HandleCriteriaOperator(prm1 as CriteriaOperator, processed1);
                        var newCst = new ConstantValue(v1.Substring(0, patternCharIndex) + "%");
                        var processed1b = processParameter(newCst);
                        processed1b = HandleCriteriaOperator(newCst, processed1b);
                        return $"(({processed0} likE {processed1b}) And (SubstR({processed0}, 1, Length({processed1})) = ({processed1})))";
                    }
                }
            }

            processed1 = processParameter(prm1);
            processed1 = HandleCriteriaOperator(prm1 as CriteriaOperator, processed1);
            return $"(SubstR({processed0}, 1, Length({processed1})) = ({processed1}))";
        }

		/// <summary>
		/// Formats each operand with processParameter and normalizes it by the rules of
		/// HandleCriteriaOperator when it is a criteria operator; for Custom types the first
		/// operand, the function name, is kept as given.
		/// </summary>
		private string FormatDefaultFunction(ProcessParameter processParameter, FunctionOperatorType operatorType, params object[] operands)
        {
            var processed = new string[operands.Length];
            for (int i = 0; i < operands.Length; i++)
            {
                var prm = operands[i];
                if (i == 0 && (operatorType == FunctionOperatorType.Custom || operatorType == FunctionOperatorType.CustomNonDeterministic))
                {
					processed[i] = (string)prm;
                }
                else
                {
                    var thisProcessed = processParameter(operands[i]);

                    if (prm is CriteriaOperator co)
                    {
                        thisProcessed = HandleCriteriaOperator(co, thisProcessed);
                    }

                    processed[i] = thisProcessed;
                }

            }

            return FormatFunction(operatorType, processed);
        }

		#endregion

		#region FormatBinary
		
		/// <summary>
		/// Applies the first matching rule: a query operand is wrapped only if it is a string
		/// column, an operand value only if it holds a string, and anything else always. A null
		/// operator, such as an operand that is not a criteria operator, returns the text
		/// unchanged.
		/// </summary>
		private string HandleCriteriaOperator(CriteriaOperator theOperator, string processed0)
		{
			if (theOperator is null)
				return processed0;

            switch (true)
            {
                case true when TryHandleQueryOperand(theOperator, ref processed0):
                    break;

                case true when TryHandleOperandValue(theOperator, ref processed0):
                    break;

                default:
					TryHandleDefaultOperand(theOperator, ref processed0);
                    break;
            }

			return processed0;

        }

		public string FormatBinary(BinaryOperator theOperator, string processedLeftOperator, string processedRightOperator)
		{
			// Only Equal and NotEqual normalize both sides; ordering comparisons such as Less pass
			// through raw. E.g. a string column equal to a string parameter becomes
			// normalize_ci_ai(column) = normalize_ci_ai(parameter), while an int column compared
			// to a number stays as is.
			if (theOperator.OperatorType == BinaryOperatorType.Equal || theOperator.OperatorType == BinaryOperatorType.NotEqual)
			{
				switch (true)
				{
					case true when TryHandleQueryOperand(theOperator.LeftOperand, ref processedLeftOperator):
						break;
					case true when TryHandleOperandValue(theOperator.LeftOperand, ref processedLeftOperator):
						break;
					default:
						TryHandleDefaultOperand(theOperator.LeftOperand, ref processedLeftOperator);
						break;
				}

				switch (true)
				{
					case true when TryHandleQueryOperand(theOperator.RightOperand, ref processedRightOperator):
						break;
					case true when TryHandleOperandValue(theOperator.RightOperand, ref processedRightOperator):
						break;
					default:
						TryHandleDefaultOperand(theOperator.RightOperand, ref processedRightOperator);
						break;
				}
			}

			return base.FormatBinary(theOperator.OperatorType, processedLeftOperator, processedRightOperator);
		}

		/// <summary>
		/// Returns true for every operand value, so a null or numeric value is claimed here and
		/// left unwrapped instead of falling to the default rule.
		/// </summary>
		private bool TryHandleOperandValue(CriteriaOperator op, ref string processedValue)
		{
			if (op is OperandValue ov)
			{
				if (ov.Value is string)
					processedValue = "public.normalize_ci_ai(" + processedValue + ")";

				return true;
			}

			return false;
		}
		
		private bool TryHandleQueryOperand(CriteriaOperator op, ref string processedValue)
		{
			if (op is QueryOperand qo)
			{
				if (qo.ColumnType == DBColumnType.String)
					processedValue = "public.normalize_ci_ai(" + processedValue + ")";

				return true;
			}

			return false;
		}

		/// <summary>
		/// The fallback for functions and other expressions: wraps whatever text it gets, whatever
		/// type the expression has.
		/// </summary>
		private bool TryHandleDefaultOperand(CriteriaOperator op, ref string processedValue)
		{
			processedValue = "public.normalize_ci_ai(" + processedValue + ")";
			return true;
		}

		#endregion

		/// <summary>
		/// Normalizes the left operand of an IN by the same three rules as FormatBinary, so it
		/// matches values normalized by FormatRightInOperand.
		/// </summary>
		public string FormatLeftInOperand(CriteriaOperator leftOperand, string left)
		{
			switch (true)
			{
				case true when TryHandleQueryOperand(leftOperand, ref left):
					break;
				case true when TryHandleOperandValue(leftOperand, ref left):
					break;
				default:
					TryHandleDefaultOperand(leftOperand, ref left);
					break;
			}

			return left;
		}

		/// <summary>
		/// Same rules for an IN value; a string parameter is wrapped, a numeric one is not.
		/// </summary>
		public string FormatRightInOperand(CriteriaOperator value, string right)
		{
			switch (true)
			{
				case true when TryHandleQueryOperand(value, ref right):
					break;
				case true when TryHandleOperandValue(value, ref right):
					break;
				default:
					TryHandleDefaultOperand(value, ref right);
					break;
			}

			return right;
		}
	}
}
