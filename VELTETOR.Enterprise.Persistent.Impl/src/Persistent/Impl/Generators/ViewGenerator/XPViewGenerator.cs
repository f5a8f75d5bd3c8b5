using System.Collections;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Logger;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System.Text;
using System.Text.RegularExpressions;

namespace VELTETOR.Enterprise.Persistent.Impl.Generators.ViewGenerator;

public class XPViewGenerator : IDisposable, IEnumerable, IFilteredDataSource, IXPClassInfoAndSessionProvider,
  IXPClassInfoProvider, IXPDictionaryProvider, ISessionProvider, IObjectLayerProvider, IDataLayerProvider, ISupportInitialize, ITypedList, IList, ICollection, IFilteredXtraBindingList, IBindingList
{
  XPView XpView { get; set; }

  public string DocumentationFilePrefix { get; set; }
  public string DatabaseViewFilePrefix { get; set; }
  public string ViewName { get; set; }

  /// <summary>
  /// Key - criteria property name
  /// Value - property handler to replace
  /// </summary>
  public Dictionary<string, string> CustomCriteriaPropertyHolders { get; private set; }

  private string TestModePostFix => "xxxTestMode";

  /// <summary>
  /// XP view generator needed a database namespace and everytime it comes without the database name
  /// The reason is that this genrator calls session.ExtecuteQuery two times, once is to find column names
  /// of the view and another one is to exclude it when it is returned from creation SQL command
  /// Once we create raw SQL, it is formatted by the formatter, that is 3rd party open source component
  /// This component formats one line SQL into a multiple lines sql 
  /// To format a string to a multiple lines sql we need to parse many lines so we replace key words
  /// it mess all the database namespaces 
  /// (instead of [OtherDatabase].[dbo].[AdGroup] we get [OtherDatabase] . [dbo] . [AdGroup])
  /// So in order to solve this mess we we need to delete database reference from source sql
  /// and when we pass formatted SQL we need to insert it back
  /// </summary>
  private string LastFormattedDatabaseName { get; set; }

  #region XPView implement interface methods
  public bool CaseSensitive
  {
    get => XpView.CaseSensitive;
    set => XpView.CaseSensitive = value;
  }

  public CriteriaOperator Criteria
  {
    get => XpView.Criteria;
    set => XpView.Criteria = value;
  }

  public string CriteriaString
  {
    get => XpView.CriteriaString;
    set => XpView.CriteriaString = value;
  }

  public CriteriaOperator GroupCriteria
  {
    get => XpView.GroupCriteria;
    set => XpView.GroupCriteria = value;
  }

  public string GroupCriteriaString
  {
    get => XpView.GroupCriteriaString;
    set => XpView.GroupCriteriaString = value;
  }

  [DefaultValue(false)]
  public bool SelectDeleted
  {
    get => XpView.SelectDeleted;
    set => XpView.SelectDeleted = value;
  }

  [DefaultValue(0)]
  public int SkipReturnedRecords
  {
    get => XpView.SkipReturnedRecords;
    set => XpView.SkipReturnedRecords = value;
  }

  public SortingCollection Sorting
  {
    get => XpView.Sorting;
    set => XpView.Sorting = value;
  }

  [DefaultValue(0)]
  public int TopReturnedRecords
  {
    get => XpView.TopReturnedRecords;
    set => XpView.TopReturnedRecords = value;
  }

  public ViewRecord this[int index] => XpView[index];

  public ViewPropertiesCollection Properties => XpView.Properties;

  public XPViewGenerator(Session session, Type objectType, string viewName)
  {
    ElrivioArgumentException.ThrowIfNull(session, nameof(session));
    ElrivioArgumentException.ThrowIfNullOrWhiteSpace(viewName, nameof(viewName));

    XpView = new XPView(session, objectType);
    DocumentationFilePrefix = "Documentation_";
    DatabaseViewFilePrefix = "CREATE_VIEW_";
    ViewName = viewName;
    CustomCriteriaPropertyHolders = new Dictionary<string, string>();
  }

  public XPViewGenerator(IElrivioSession session, Type objectType)
  {
    ArgumentNullException.ThrowIfNull(session, nameof(session));
    ElrivioSession = session;
    XpView = new XPView(session.Session, objectType);
    DocumentationFilePrefix = "Documentation_";
    DatabaseViewFilePrefix = "CREATE_VIEW_";
    ViewName = objectType.Name;
    CustomCriteriaPropertyHolders = new Dictionary<string, string>();
  }

  public void Dispose()
  {
    if (!IsDisposed)
    {
      XpView?.Dispose();
      IsDisposed = true;
      GC.SuppressFinalize(this);
    }
  }

  private bool IsDisposed { get; set; }
  public IElrivioSession ElrivioSession { get; }
  public Session Session => XpView.Session;

  IObjectLayer IObjectLayerProvider.ObjectLayer => ((IObjectLayerProvider)XpView).ObjectLayer;

  IDataLayer IDataLayerProvider.DataLayer => ((IDataLayerProvider)XpView).DataLayer;

  public XPClassInfo ClassInfo => ((IXPClassInfoProvider)XpView).ClassInfo;

  public XPDictionary Dictionary => ((IXPDictionaryProvider)XpView).Dictionary;

  public CriteriaOperator Filter { get => XpView.Filter; set => XpView.Filter = value; }

  void IBindingList.AddIndex(PropertyDescriptor property) => ((IBindingList)XpView).AddIndex(property);

  object IBindingList.AddNew() => ((IBindingList)XpView).AddNew();

  bool IBindingList.AllowEdit => ((IBindingList)XpView).AllowEdit;
  bool IBindingList.AllowNew => ((IBindingList)XpView).AllowNew;
  bool IBindingList.AllowRemove => ((IBindingList)XpView).AllowRemove;

  void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => ((IBindingList)XpView).ApplySort(property, direction);

  int IBindingList.Find(PropertyDescriptor property, object key) => ((IBindingList)XpView).Find(property, key);

  bool IBindingList.IsSorted => ((IBindingList)XpView).IsSorted;

  int IList.Add(object value) => ((IList)XpView).Add(value);

  void IList.Clear() => ((IList)XpView).Clear();

  bool IList.Contains(object value) => ((IList)XpView).Contains(value);

  int IList.IndexOf(object value) => ((IList)XpView).IndexOf(value);

  void IList.Insert(int index, object value) => ((IList)XpView).Insert(index, value);

  bool IList.IsFixedSize => ((IList)XpView).IsFixedSize;

  bool IList.IsReadOnly => ((IList)XpView).IsReadOnly;

  void IList.Remove(object value) => ((IList)XpView).Remove(value);

  void IList.RemoveAt(int index) => ((IList)XpView).RemoveAt(index);

  object IList.this[int index] { get => ((IList)XpView)[index]; set => ((IList)XpView)[index] = value; }

  void ICollection.CopyTo(Array array, int index) => ((ICollection)XpView).CopyTo(array, index);

  public int Count => ((ICollection)XpView).Count;

  bool ICollection.IsSynchronized => ((ICollection)XpView).IsSynchronized;

  object ICollection.SyncRoot => ((ICollection)XpView).SyncRoot;

  IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)XpView).GetEnumerator();

  void ISupportInitialize.BeginInit() => ((ISupportInitialize)XpView).BeginInit();

  void ISupportInitialize.EndInit() => ((ISupportInitialize)XpView).EndInit();

  PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[]? listAccessors) => ((ITypedList)XpView).GetItemProperties(listAccessors);

  string ITypedList.GetListName(PropertyDescriptor[]? listAccessors) => ((ITypedList)XpView).GetListName(listAccessors);

  event ListChangedEventHandler? IBindingList.ListChanged { add => ((IBindingList)XpView).ListChanged += value; remove => ((IBindingList)XpView).ListChanged -= value; }

  void IBindingList.RemoveIndex(PropertyDescriptor property) => ((IBindingList)XpView).RemoveIndex(property);

  void IBindingList.RemoveSort() => ((IBindingList)XpView).RemoveSort();

  ListSortDirection IBindingList.SortDirection => ((IBindingList)XpView).SortDirection;

  PropertyDescriptor? IBindingList.SortProperty => ((IBindingList)XpView).SortProperty;

  bool IBindingList.SupportsChangeNotification => ((IBindingList)XpView).SupportsChangeNotification;

  bool IBindingList.SupportsSearching => ((IBindingList)XpView).SupportsSearching;

  bool IBindingList.SupportsSorting => ((IBindingList)XpView).SupportsSorting;
  #endregion

  public void AddProperty(XPViewProperty property)
  {
    XpView.Properties.Add(property);
  }

  public void Reload()
  {
    XpView.Reload();
  }

  /// <summary>
  /// Get raw sql from the view
  /// then format all columns and alias them
  /// insert the columns and exclude any static values
  /// then switch object type key to string so it can be used asa type name instead of a key
  /// </summary>
  /// 
  /// <returns>Formatted sql for create view administration:)</returns>
  public string GetSqlForCreatingDatabaseView(string? databaseName)
  {
    // Sort directions are saved by position and restored by index later, so the Properties
    // collection must keep the same count and order until restoration; otherwise the restore loop
    // goes out of range or pairs the wrong directions.
    List<SortDirection> sortPropertyBackup = new List<SortDirection>();
    foreach (ViewProperty indexedViewProperty in Properties)
    {
      sortPropertyBackup.Add(indexedViewProperty.Sorting);
      indexedViewProperty.Sorting = SortDirection.None;
    }

    // Clear sorting so it won't be included in sql select statement
    List<SortProperty> sortCollectionBackup = new List<SortProperty>();
    foreach (SortProperty sortProperty in Sorting)
    {
      sortCollectionBackup.Add(sortProperty);
    }

    Sorting.Clear();

    // The captured log text starts with "Executing sql '". Replacing that prefix turns the logged
    // statement directly into the view header.
    string sqlCreateView = GetRawSelectSqlFromView(databaseName)
      .Replace("Executing sql '", $"CREATE VIEW {ViewName}{Environment.NewLine}AS{Environment.NewLine}");

    // Read more comment at: LastFormattedDatabaseName
    int startIndex = sqlCreateView.IndexOf("select ") + 7;
    sqlCreateView = FindAndReplaceAllProperties(startIndex, sqlCreateView);

    // Since we are in the create one by one model (formatting later sql and assign with database name)
    // This function can throw an exception, maybe we should not throw an exception but log it
    sqlCreateView = SwitchObjectTypeWithSelect(sqlCreateView, databaseName);

    sqlCreateView = SwitchAllCriteriaPropertyHandlers(sqlCreateView);

    sqlCreateView = new SqlFormatter(sqlCreateView).Format();

    // Get properties back line was deleted above so it won't mess up our raw query
    for (int i = 0; i < Properties.Count; i++)
    {
      Properties[i].Sorting = sortPropertyBackup[i];
    }

    // Get sorting back, it was removed to get only the data that we need for raw query parsing to string
    // and not including sorting in to the raw data
    foreach (SortProperty sortProperty in sortCollectionBackup)
    {
      Sorting.Add(sortProperty);
    }

    return sqlCreateView;
  }

  /// <summary>
  /// Properly switch all property handlers
  /// </summary>
  /// <param name="createViewSqlCommand"></param>
  /// <returns></returns>
  private string SwitchAllCriteriaPropertyHandlers(string createViewSqlCommand)
  {
    // Each key is replaced everywhere in the text as a plain substring, in dictionary enumeration
    // order. A key that is contained in another key, or that appears inside an earlier replacement
    // value, is replaced as well.
    string result = createViewSqlCommand;
    if (this.CustomCriteriaPropertyHolders != null && this.CustomCriteriaPropertyHolders.Count > 0)
    {
      foreach (KeyValuePair<string, string> keyValuePair in this.CustomCriteriaPropertyHolders)
      {
        result = result.Replace(keyValuePair.Key, keyValuePair.Value);
      }
    }

    return result;
  }

  public string GetSqlSelectFromActualView(string databaseName)
  {
    // Drops the first 15 characters, the length of the logged prefix "Executing sql '", leaving a
    // plain select instead of a CREATE VIEW header.
    string selectSql = GetRawSelectSqlFromView(databaseName).Remove(0, 15);
    int startIndex = selectSql.IndexOf("select ") + 7;
    selectSql = FindAndReplaceAllProperties(startIndex, selectSql);
    selectSql = SwitchObjectTypeWithSelect(selectSql, databaseName);
    selectSql = new SqlFormatter(selectSql).Format();

    return selectSql;
  }

  /// <summary>
  /// Find all alias of a property and remove static value
  /// </summary>
  /// <param name="startIndex"></param>
  /// <param name="sqlCommand"></param>
  private string FindAndReplaceAllProperties(int startIndex, string sqlCommand)
  {
    // Properties are matched to select columns strictly in order. Each search starts where the
    // previous formatted column ended, so the view's property order must match the generated
    // column order.
    for (int propertyIndex = 0; propertyIndex < Properties.Count; propertyIndex++)
    {
      XPViewProperty? indexedViewProperty = Properties[propertyIndex] as XPViewProperty;
      XPViewProperty property = FindNextProperty(sqlCommand, startIndex, indexedViewProperty, propertyIndex == Properties.Count - 1);
      if (!property.IsPropertyFoundInSqlText)
      {
        throw new InvalidOperationException($"Error while parsing property with name: '{indexedViewProperty.Name}'");
      }

      // A static value has no counterpart in the generated SQL. Nothing is removed for it; its
      // text is only inserted at the current position.
      if (!property.HasStaticValue)
      {
        sqlCommand = sqlCommand.Remove(property.Index, property.OriginalString.Length);
      }

      // The newline on the last column keeps the closing column and the following FROM on separate
      // lines.
      if (Properties.Count - 1 == propertyIndex)
      {
        property.FormattedString += Environment.NewLine;
      }

      sqlCommand = sqlCommand.Insert(property.Index, property.FormattedString);

      // EndIndex is measured in the rewritten text, after the formatted string was inserted, not
      // in the original text.
      startIndex = property.EndIndex;
    }

    return sqlCommand;
  }

  /// <summary>
  /// Defines object type according to TypeName column sql query.
  /// This method does not take responsibility about validity of key.
  /// </summary>
  /// <remarks>
  /// Example: 
  /// Sql:"ObjectType" = '00000000-0000-0000-0000-000000000000' 
  /// Switch to: "ObjectType" = (SELECT OID FROM OidDatabaseName.[dbo].[XPObjectType] WHERE TypeName = 'ADGroup')</remarks>
  /// <param name="sqlCommand">Sql command.</param>
  /// <param name="databaseName">Database name</param>
  /// <returns>Changed sql command or original sql passed as parameter.</returns>
  private string SwitchObjectTypeWithSelect(string sqlCommand, string? databaseName)
  {
    string selectValueKeyword = "\"ObjectType\" = '";
    string sqlReader = "(SELECT OID FROM {0}\"dbo\".\"XPObjectType\" WHERE TypeName = '{1}')";
    string xpObjectSelect = "SELECT TypeName FROM \"XPObjectType\" WHERE OID = '{0}'";
    if (ElrivioSession?.DatabaseProvider == DatabaseProviderType.PostgreSqlServer)
    {
      sqlReader = "(SELECT \"OID\" FROM {0}public.\"XPObjectType\" WHERE \"TypeName\" = '{1}')";
      xpObjectSelect = "SELECT \"TypeName\" FROM \"XPObjectType\" WHERE \"OID\" = '{0}'";
    }

    // Each pass replaces the first remaining literal OID with a subselect that no longer contains
    // the search pattern, so the loop ends. It also stops early when no closing quote follows.
    while (sqlCommand.Contains(selectValueKeyword))
    {
      int indexOfValue = sqlCommand.IndexOf(selectValueKeyword) + selectValueKeyword.Length;
      // The search starts one character past the value start, so the value is at least one
      // character long.
      int nextCharIndex = sqlCommand.IndexOf('\'', indexOfValue + 1);
      if (nextCharIndex < 0 || indexOfValue > nextCharIndex)
      {
        break;
      }

      string oid = sqlCommand.Substring(indexOfValue, nextCharIndex - indexOfValue);

      // Runs one query per OID against the current session's XPObjectType table. The database name
      // is not applied here, only in the inserted subselect.
      SelectedData data = Session.ExecuteQuery(string.Format(xpObjectSelect, oid));
      string? typeName = GetValueFromSqlData(data) as string;
      if (string.IsNullOrWhiteSpace(typeName))
      {
        throw new InvalidOperationException($"Cannot get typeName from XPObjectType table with OID: '{oid}'");
      }

      // The removal starts one character earlier and is two characters longer, so both quotes go
      // with the OID. For example, '12' (4 characters) is removed and the subselect is inserted in
      // its place.
      sqlCommand = sqlCommand.Remove(indexOfValue - 1, oid.Length + 2);
      string newValue = string.Format(sqlReader, GetDatabaseNameFormatted(databaseName), typeName);
      sqlCommand = sqlCommand.Insert(indexOfValue - 1, newValue);
    }

    return sqlCommand;
  }

  /// <summary>
  /// Gets the sql select query from the view.
  /// </summary>
  /// <param name="databaseName">This parameter is needed to write out of database object values (example: ObjectType), the raw query places only an unsigned table reference without schema, the generator needed to be reunited with query in Execution Builder, thank you</param>
  /// <returns></returns>
  /// <exception cref="InvalidOperationException"></exception>
  private string GetRawSelectSqlFromView(string? databaseName = null)
  {
    // The logger holds up to 10000 messages and becomes the global XPO log transport. Reload
    // followed by reading Count forces the view to query the database, so its SQL is logged. The
    // newest DbCommand message is taken as the view's statement.
    LoggerBase logger = new LoggerBase(10000);
    LogManager.SetTransport(logger);
    Reload();
    _ = Count;
    LogMessage? errorMessage = logger
      .GetCompleteLog()
      .Where(x => x.MessageType == LogMessageType.DbCommand)
      .OrderByDescending(x => x.Date)
      .FirstOrDefault(x => true);
    string rawSql;

    // Parameterized statements are logged as "... with parameters {a,b,...}". Each value is
    // inlined in place of @p0, @p1 and so on, in the order listed, so the view text has no
    // parameters left.
    if (errorMessage.MessageText.Contains("with parameters"))
    {
      int withParametersSelectTextIndex = errorMessage.MessageText.LastIndexOf("with parameters");
      int beginParameterIndex = errorMessage.MessageText.IndexOf('{', withParametersSelectTextIndex);
      string getAllParameters = errorMessage.MessageText.Substring(beginParameterIndex + 1);
      int paramaterIndex = 0;
      foreach (string parameter in getAllParameters.Split(','))
      {
        if (string.IsNullOrWhiteSpace(parameter))
        {
          continue;
        }

        string parameterCpy = parameter;

        if (parameterCpy.Contains('}'))
        {
          // The braces around the parameter list stay on the first and last values after splitting
          // on commas, so they are stripped here.
          parameterCpy = parameterCpy.Replace("}", null);
        }

        if (parameterCpy.Contains('{'))
        {
          parameterCpy = parameterCpy.Replace("{", null);
        }

        // A parameter that parses as a date in the current culture is rewritten as yyyy-MM-dd
        // HH:mm:ss. Any other value is inlined as text in quotes.
        parameterCpy = GetCorrectDateTimeFormat(parameterCpy);

        errorMessage.MessageText = Regex.Replace(errorMessage.MessageText, "@p" + paramaterIndex + @"(?!\d)", m => "'" + parameterCpy + "'");
        paramaterIndex++;
      }
    }

    // Cuts at the last single quote, which drops the quote that closes the logged statement and
    // everything after it, including the parameter list.
    rawSql = errorMessage.MessageText.Substring(0, errorMessage.MessageText.LastIndexOf('\''));

    // Every "dbo" qualifier gets the database name, so the view can read tables in another
    // database. LastFormattedDatabaseName records the inserted text so the test methods can undo
    // it.
    if (!string.IsNullOrWhiteSpace(databaseName))
    {
      LastFormattedDatabaseName = $"\"{databaseName}\".\"dbo\"";
      rawSql = rawSql.Replace("\"dbo\"", LastFormattedDatabaseName);
    }
    else
    {
      LastFormattedDatabaseName = null;
    }

    return rawSql;
  }

  private string GetCorrectDateTimeFormat(string parameter)
  {
    string newParamater = parameter;
    DateTime date = DateTime.Now;
    if (DateTime.TryParse(parameter, out date))
    {
      newParamater = date.ToString("yyyy-MM-dd HH:mm:ss");
    }

    return newParamater;
  }

  /// <summary>
  /// Find next property and if from is found it sets EndIndex and StartIndex
  /// </summary>
  /// <param name="text">Sql command</param>
  /// <param name="startIndex">Index where previous property was found</param>
  /// <param name="xpViewProperty">View property that holds data about this property - passed by reference</param>
  /// <param name="isLastProperty">True if it is last property in the view</param>
  private XPViewProperty FindNextProperty(string text, int startIndex, XPViewProperty xpViewProperty, bool isLastProperty)
  {
    // A static value is not looked up in the SQL. It is formatted with a trailing comma unless it
    // is the last property, and it is always reported as found.
    if (xpViewProperty.HasStaticValue)
    {
      xpViewProperty.Index = startIndex;
      xpViewProperty.OriginalString = xpViewProperty.StaticValue;
      xpViewProperty.FormattedString = FormatProperty(xpViewProperty, xpViewProperty.OriginalString, isLastProperty ? null : ",");
      xpViewProperty.EndIndex = xpViewProperty.Index + xpViewProperty.FormattedString.Length;
      xpViewProperty.IsPropertyFoundInSqlText = true;
    }
    else
    {
      // A comma or "from" ends the column only at depth zero. Commas inside parentheses, such as
      // function arguments, or inside case...end belong to the current expression.
      int caseWhenLevel = 0; // SQL CASE WHEN statement, for some reason we need to count when iterating sql in, "End" is stricly when delimiter
      int openCloseBracesLevel = 0; // for every open brace '(' - openCloseBracesLevel ++ end decrement it on close ')'
      int bracesCaseWhenLevelMontior = 0;
      StringBuilder property = new StringBuilder();
      for (int indexOfFromBegin = startIndex; indexOfFromBegin < text.Length; indexOfFromBegin++)
      {
        if (xpViewProperty.IsPropertyFoundInSqlText)
        {
          break;
        }

        char nextChar = text[indexOfFromBegin];
        switch (nextChar)
        {
          case ',':
            if (caseWhenLevel == 0 && openCloseBracesLevel == 0)
            {
              // In the comma case the comma is not part of OriginalString or FormattedString. It
              // stays in the text after the inserted column, so EndIndex adds 1 to skip past it.
              xpViewProperty.Index = startIndex;
              xpViewProperty.OriginalString = text.Substring(startIndex, indexOfFromBegin - startIndex);
              xpViewProperty.FormattedString = FormatProperty(xpViewProperty, property.ToString());
              xpViewProperty.EndIndex = xpViewProperty.Index + xpViewProperty.FormattedString.Length + 1;
              xpViewProperty.IsPropertyFoundInSqlText = true;
              continue;
            }

            property.Append(nextChar);
            continue;
          case '(':
            openCloseBracesLevel++;
            property.Append(nextChar);
            continue;
          case ')':
            openCloseBracesLevel--;
            property.Append(nextChar);
            continue;
          case 'c':
            // Only lowercase keywords are recognized, matching the lowercase SQL that this parsing
            // expects.
            if (SqlFormatter.IsKeyWord(indexOfFromBegin, text, "case"))
            {
              caseWhenLevel++;
              bracesCaseWhenLevelMontior++;
              property.Append(nextChar);
              continue;
            }

            property.Append(nextChar);
            continue;
          case 'e':
            if (caseWhenLevel > 0 && SqlFormatter.IsKeyWord(indexOfFromBegin, text, "end"))
            {
              caseWhenLevel--;
              bracesCaseWhenLevelMontior--;
              property.Append(nextChar);
              continue;
            }

            property.Append(nextChar);
            continue;
          case 'f': // we will look for from
            // The column before "from" is the last select column. Its trailing comma comes from
            // the isLastProperty flag rather than from the text.
            if (indexOfFromBegin + 4 < text.Length && SqlFormatter.IsKeyWord(indexOfFromBegin, text, "from"))
            {
              if (caseWhenLevel == 0 && openCloseBracesLevel == 0)
              {
                xpViewProperty.Index = startIndex; // start of this property
                xpViewProperty.OriginalString = text.Substring(startIndex, indexOfFromBegin - startIndex); // inclusive 'as propertyname'
                xpViewProperty.FormattedString = FormatProperty(xpViewProperty, property.ToString(), isLastProperty ? null : ",");
                xpViewProperty.IsPropertyFoundInSqlText = true;
                int endIndex = xpViewProperty.Index + xpViewProperty.FormattedString.Length;
                xpViewProperty.EndIndex = endIndex;
                continue;
              }

              property.Append(nextChar);
              continue;
            }

            property.Append(nextChar);
            continue;
          case '*':
          case '+':
          case 'd': // distinct
            property.Append(nextChar);
            continue;
          default:
            property.Append(nextChar);
            continue;
        }
      }
    }

    return xpViewProperty;
  }

  /// <summary>
  /// If value object type is set, then it is formatte with database type
  /// For example, some types from Snowflake database need object type to be defined when handling NULL value (string with NULL => cast(NULL as string))
  /// It is possible to get database type from XPViewProperty class using: GetAssociatedType that will pars VELTETOR attribute with database type
  /// </summary>
  /// <param name="xpViewProperty"></param>
  /// <param name="property">String that describe sql command</param>
  /// <param name="end">String inserted after property.</param>
  /// <returns>Formatted property.</returns>
  private string FormatProperty(XPViewProperty xpViewProperty, string property, string? end = null)
  {
    // A DatabaseType wraps the expression in Cast(... as type), which gives columns such as NULL
    // constants a concrete type. The result is also stored on the property, and FindNextProperty
    // later reads it for EndIndex.
    if (!string.IsNullOrWhiteSpace(xpViewProperty.DatabaseType))
    {
      return xpViewProperty.FormattedString = $"{Environment.NewLine}\tCast({property} as {xpViewProperty.DatabaseType}) as {xpViewProperty.Name}{end}";
    }
    else
    {
      return xpViewProperty.FormattedString = $"{Environment.NewLine}\t{property} as {xpViewProperty.Name}{end}";
    }
  }

  /// <summary>
  /// Returns a value only for exactly one result set with one row and one column. Any other shape
  /// gives null, which the caller reports as a missing type name.
  /// </summary>
  private object GetValueFromSqlData(SelectedData data)
  {
    if (data.ResultSet.Length == 1)
    {
      if (data.ResultSet[0].Rows.Length == 1)
      {
        object[] values = data.ResultSet[0].Rows[0].Values;
        if (values != null && values.Length == 1)
        {
          return ((object[])data.ResultSet[0].Rows[0].Values)[0];
        }
      }
      return null;
    }

    return null;
  }

  private string? GetDatabaseNameFormatted(string? databaseName)
  {
    string? result = null;
    if (!string.IsNullOrWhiteSpace(databaseName))
    {
      result = $"\"{databaseName}\".";
    }

    return result;
  }

  public void TestCreateViewSql(string createViewSql)
  {
    // Works on a copy so the caller's script is left unchanged for saving.
    string copy = new string(createViewSql.ToCharArray());
    // In order to test, we need to replace view name with another name
    string testCreateViewSql = ViewName + TestModePostFix;
    // Only the first occurrence of the view name is renamed, which is the name in the CREATE VIEW
    // header. The test view gets a "xxxTestMode" suffix so an existing view with the real name is
    // not touched.
    int viewNameIndex = copy.IndexOf(ViewName);
    if (viewNameIndex >= 0)
    {
      copy = copy.Remove(viewNameIndex, ViewName.Length);
      copy = copy.Insert(viewNameIndex, testCreateViewSql);
    }

    // Since we replace database name with unsigned dbo, we need to bring back database casted name
    if (!string.IsNullOrWhiteSpace(LastFormattedDatabaseName))
    {
      copy = copy.Replace(LastFormattedDatabaseName, "\"dbo\"");
    }

    // Dropped before and after the test, so a leftover test view from an earlier failed run does
    // not block creation. Selecting from the view checks that the view can actually execute.
    DropViewIfExists(Session, testCreateViewSql);
    Session.ExecuteNonQuery(copy);
    Session.ExecuteQuery($"SELECT * FROM {testCreateViewSql}");
    DropViewIfExists(Session, testCreateViewSql);
  }

  public void TestSqlSelect(string sqlSelect)
  {
    if (!string.IsNullOrWhiteSpace(LastFormattedDatabaseName))
    {
      sqlSelect = sqlSelect.Replace(LastFormattedDatabaseName, "\"dbo\"");
    }

    Session.ExecuteQuery(sqlSelect);
  }

  private void DropViewIfExists(Session session, string viewName)
  {
    // SQL Server syntax. The existence check goes through INFORMATION_SCHEMA.COLUMNS, so it finds
    // any view or table that has columns with this name.
    string copy = $@"IF(Exists(SELECT * FROM [INFORMATION_SCHEMA].[COLUMNS] WHERE TABLE_NAME = '{viewName}'))
BEGIN 
	exec('DROP VIEW {viewName}')
END";
    if (ElrivioSession?.DatabaseProvider == DatabaseProviderType.PostgreSqlServer)
    {
      copy = $"DROP VIEW IF EXISTS {viewName}";
    }
    session.ExecuteNonQuery(copy);
  }

  /// <summary>
  /// Example: Property name, the logic behind the property, the caption name, and for each property link to relevant area
  /// </summary>
  /// <returns></returns>
  public string GetDocumentationForView(string languageCode)
  {
    StringBuilder contentBuilder = new StringBuilder();
    contentBuilder.AppendFormat("View name: {0}", ViewName);
    contentBuilder.AppendFormat("{0}Source business object name: {1}", Environment.NewLine, XpView.ObjectType.Name);
    contentBuilder.AppendFormat("{0}{0}View columns:{0}", Environment.NewLine);

    int columnIndex = 0;
    foreach (XPViewProperty property in XpView.Properties)
    {
      // Only a simple bracketed member path yields member metadata. Expressions fall back to the
      // property name as the caption.
      string prop = GetProperty(property.Property);
      string? caption = null;
      string? toolTip = null;

      if (!string.IsNullOrWhiteSpace(prop))
      {
        MemberInfoCollection propPath = MemberInfoCollection.ParsePath(ClassInfo, prop);
        // The caption and tooltip come from the last member of the path. For a path such as
        // Owner.Name they describe Name on the owner class.
        XPMemberInfo memberInfo = propPath.ElementAt(propPath.Count - 1);
        DevExpress.Xpo.DisplayNameAttribute? displayName = memberInfo.FindAttributeInfo(typeof(DevExpress.Xpo.DisplayNameAttribute)) as DevExpress.Xpo.DisplayNameAttribute;

        // Caption precedence: the display-name attribute first, then the cached translation for
        // the language. The member's DisplayName is used when the translation is empty, or when
        // the translation only repeats the member name.
        if (displayName != null)
        {
          caption = displayName.DisplayName;
        }
        else
        {
          caption = XpoCache.FindTranslation(memberInfo.Owner.ClassType, memberInfo.Name, languageCode);
          if (!string.IsNullOrWhiteSpace(memberInfo.DisplayName))
          {
            if (string.IsNullOrWhiteSpace(caption) || caption == memberInfo.Name && caption != memberInfo.DisplayName)
            {
              caption = memberInfo.DisplayName;
            }
          }
        }

        ToolTipAttribute? toolTipAttribute = memberInfo.FindAttributeInfo(typeof(ToolTipAttribute)) as ToolTipAttribute;
        if (toolTipAttribute != null)
        {
          toolTip = toolTipAttribute.ToolTip;
        }
      }
      else
      {
        if (property.Property == null)
        {
          prop = property.Name;
        }
        else
        {
          prop = property.Property.ToString();
        }
        caption = property.Name;
      }

      // A description set on the view property overrides any tooltip attribute on the member.
      if (!string.IsNullOrWhiteSpace(property.Description))
      {
        toolTip = property.Description;
      }

      string originalPorperty = string.IsNullOrWhiteSpace(prop) ? property.Property.ToString() : prop;
      // A static value is documented as its literal text instead of a source property.
      originalPorperty = property.HasStaticValue ? property.StaticValue : originalPorperty;
      contentBuilder.AppendLine("");
      contentBuilder.Append("  " + property.Name);
      contentBuilder.AppendFormat("{0}	- Source business object property: {1}", Environment.NewLine, originalPorperty);
      contentBuilder.AppendFormat("{0}	- Caption: {1}", Environment.NewLine, caption);
      contentBuilder.AppendFormat("{0}	- Description: {1}", Environment.NewLine, toolTip);
      contentBuilder.AppendLine("");
      columnIndex++;
    }

    return contentBuilder.ToString();
  }

  /// <summary>
  /// Gets the property name without brackets.
  /// </summary>
  /// <param name="op">The operation parameter.</param>
  /// <returns></returns>
  private string GetProperty(CriteriaOperator op)
  {
    string property = (op == null) ? null : op.ToString();
    // Any arithmetic, comparison or Iif marker means a computed expression, and no member path is
    // returned for it.
    if (string.IsNullOrWhiteSpace(property) || property.Contains('+') || property.Contains("Iif") || property.Contains('<') ||
      property.Contains('>') || property.Contains('*') || property.Contains('/') || property.Contains('-'))
    {
      return null;
    }

    int indexOfOpenBracket = property.IndexOf('[');
    if (indexOfOpenBracket >= 0)
    {
      int closeBracketIndex = property.IndexOf(']', indexOfOpenBracket);
      // Only a single bracketed operand is accepted. For example, "[Owner.Name]" gives
      // "Owner.Name", with length close minus open minus 1. A second '[' gives null.
      if (closeBracketIndex >= 0 && property.IndexOf('[', closeBracketIndex) < 0)
      {
        return property.Substring(indexOfOpenBracket + 1, property.Length - indexOfOpenBracket - (property.Length - closeBracketIndex) - 1);
      }
    }

    return null;
  }

  public void SaveDocumentation(string pathToDirectory, string? documentation)
  {
    if (!string.IsNullOrWhiteSpace(pathToDirectory))
    {
      if (!Directory.Exists(pathToDirectory))
      {
        Directory.CreateDirectory(pathToDirectory);
      }

      string fileName = $"{DocumentationFilePrefix}{ViewName}.txt";
      string path = Path.Combine(pathToDirectory, fileName);
      // An existing file with the same name is deleted first and the file is then written fresh,
      // so the latest output always replaces it.
      if (File.Exists(path))
      {
        File.Delete(path);
      }

      File.WriteAllText(path, documentation);
    }
    else
    {
      // An empty or whitespace path is reported as a null argument.
      throw new ArgumentNullException(nameof(pathToDirectory));
    }
  }

  public void SaveDatabaseViewSql(string pathToDirectory, string sql)
  {
    if (!string.IsNullOrWhiteSpace(pathToDirectory))
    {
      if (!Directory.Exists(pathToDirectory))
      {
        Directory.CreateDirectory(pathToDirectory);
      }

      string fileName = $"{DatabaseViewFilePrefix}{ViewName}.sql";
      string path = Path.Combine(pathToDirectory, fileName);
      if (File.Exists(path))
      {
        File.Delete(path);
      }

      File.WriteAllText(path, sql);
    }
    else
    {
      throw new ArgumentNullException(nameof(pathToDirectory));
    }
  }
}
