using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DevExpress.Xpo;
using VELTETOR.Utils;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise
{
  /// <summary>
  /// Extension methods for DevExpress.Xpo.XPView class.
  /// </summary>
  public static class XPViewExtension
  {
      /// <summary>
      /// Converts an XPView instance to DataTable.
      /// </summary>
      /// <param name="view">A source XPView.</param>
      /// <returns>A DataTable representation of the XPView.</returns>
      /// <exception cref="ElrivioArgumentNullException">The view argument is nullable</exception>
      /// <exception cref="ElrivioArgumentNullException">The view value is not specified.</exception>
      public static DataTable ToDataTable(this XPView view)
      {
          ElrivioArgumentException.ThrowIfNull(view, nameof(view));

          DataTable dataTable = new DataTable();
          foreach (ViewProperty viewProperty in view.Properties)
          {
              // The column type is resolved from the legacy text, then the current text, then the
              // view property's name; the first match wins.
              XPMemberInfo propertyInfo = view.ObjectClassInfo.FindMember(viewProperty.Property.LegacyToString());
              if (null == propertyInfo)
              {
                  propertyInfo = view.ObjectClassInfo.FindMember(viewProperty.Property.ToString());
              }
              if (null == propertyInfo)
              {
                  propertyInfo = view.ObjectClassInfo.FindMember(viewProperty.Name);
              }
              Type columnType = null;
              if (null != propertyInfo)
              {
                  columnType = Nullable.GetUnderlyingType(propertyInfo.MemberType) ?? propertyInfo.MemberType;
              }
              else
              {
                  // Columns with no matching member get type Object, so any value fits.
                  columnType = typeof(Object);
              }
              dataTable.Columns.Add(viewProperty.Name, columnType);
          }

          foreach (ViewRecord record in view)
          {
              // Values are added in view property order, which matches the column order built
              // above.
              dataTable.Rows.Add(record.GetRecordValues());
          }
          return dataTable;
      }

      /// <summary>
      /// Converts an XPView column to an <see cref="IEnumerable"/>.
      /// </summary>
      /// <param name="view">A source XPView.</param>
      /// <param name="columnName">The column name.</param>
      /// <exception cref="ElrivioArgumentNullException">The view argument is nullable</exception>
      /// <exception cref="ElrivioArgumentNullException">The columnName argument is nullable</exception>
      public static IEnumerable<T> ToEnumerable<T>(this XPView view, string columnName)
      {
          ElrivioArgumentException.ThrowIfNull(view, nameof(view));
          ElrivioArgumentException.ThrowIfNullOrWhiteSpace(columnName, nameof(columnName));

          // A missing column is added to the view, which changes the caller's view.
          if (view.Properties[columnName] == null)
          {
              view.AddProperty(columnName);
          }

          foreach (ViewRecord record in view)
          {
              // The cast throws for a null value when T is a non-nullable value type.
              yield return (T)record[columnName];
            }
      }

      /// <summary>
      /// Converts an XPView instance to Dictionary of two first columns where the first column is a dictionary key and the second is a value.
      /// </summary>
      /// <typeparam name="T">A dictionary key type.</typeparam>
      /// <typeparam name="U">A dictionary value type</typeparam>
      /// <param name="view">A source XPView.</param>
      /// <exception cref="ElrivioArgumentNullException">The view argument is nullable</exception>
      /// <exception cref="ElrivioArgumentNullException">The view value is not specified.</exception>
      public static Dictionary<T, U> ToDictionary<T, U>(this XPView view)
      {
          // Uses the first column as the key and the second as the value.
          return view.ToDictionary<T, U>(0, 1);
      }

      /// <summary>
      /// Converts an XPView instance to Dictionary of two specified columns where the first column is a dictionary key and the second is a value.
      /// </summary>
      /// <param name="keyColumnIndex">An index of the key column in XPView.</param>
      /// <param name="valueColumnIndex">An index of the value column in XPView.</param>
      /// <typeparam name="T">A dictionary key type.</typeparam>
      /// <typeparam name="U">A dictionary value type.</typeparam>
      /// <param name="view">A source XPView.</param>
      /// <exception cref="ElrivioArgumentNullException">The view argument is nullable</exception>
      /// <exception cref="ElrivioArgumentNullException">The view value is not specified.</exception>
      /// <exception cref="InvalidOperationException">One of the specified column indexes is negative.</exception>
      public static Dictionary<T, U> ToDictionary<T, U>(this XPView view, int keyColumnIndex, int valueColumnIndex)
      {
          ElrivioArgumentException.ThrowIfNull(view, nameof(view));

          // Negative indexes are rejected early; indexes past the last column are not checked
          // here.
          if (keyColumnIndex < 0)
            throw new InvalidOperationException("The index for a column headed as 'keyColumnIndex' must not be negative!");

          if (valueColumnIndex < 0)
            throw new InvalidOperationException("The index for a column headed as 'valueColumnIndex' must not be negative!");

           Dictionary<T, U> dictionary = new Dictionary<T, U>();
           foreach (ViewRecord record in view)
             dictionary.Add((T)record[keyColumnIndex], (U)record[valueColumnIndex]);

           return dictionary;
      }

      /// <summary>
      /// Converts an XPView instance to a Dictionary of two specified columns where the first column is a dictionary key and the second is a value.
      /// </summary>
      /// <param name="keyColumnName">A name of the key column in XPView.</param>
      /// <param name="valueColumnName">A name of the value column in XPView.</param>
      /// <typeparam name="T">A dictionary key type.</typeparam>
      /// <typeparam name="U">A dictionary value type.</typeparam>
      /// <param name="view">A source XPView.</param>
      /// <exception cref="ElrivioArgumentNullException">The view argument is nullable</exception>
      /// <exception cref="ElrivioArgumentNullException">The view value is not specified.</exception>
      /// <exception cref="ArgumentNullException">One of the specified column names is not specified.</exception>
      public static Dictionary<T,U> ToDictionary<T,U>(this XPView view, string keyColumnName, string valueColumnName)
      {
          ElrivioArgumentException.ThrowIfNull(view, nameof(view));

          if (String.IsNullOrWhiteSpace(keyColumnName))
            throw new ArgumentNullException("keyColumnName", "The column name 'keyColumnName' was not specified!");

          if (String.IsNullOrWhiteSpace(valueColumnName))
            throw new ArgumentNullException("valueColumnName", "The column name 'valueColumnName' was not specified!");

          Dictionary<T,U> dictionary = new Dictionary<T,U>();

          // Missing columns are added to the caller's view before it is read.
          if (view.Properties[keyColumnName] == null)
            view.AddProperty(keyColumnName);

          if (view.Properties[valueColumnName] == null)
            view.AddProperty(valueColumnName);

           foreach (ViewRecord record in view)
           {
              // Duplicate keys are reported with a localized message naming the key.
              if (dictionary.ContainsKey((T)record[keyColumnName]))
                  throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_XPViewExtension_ToDictionary_KeyAlreadyExists, record[keyColumnName]));

              dictionary.Add((T)record[keyColumnName], (U)record[valueColumnName]);
           }

            return dictionary;
      }

      /// <summary>
      /// Retrieves a single value from a XPView object. The values is returned from the first XPView row (where index = 0). 
      /// The column to process is defined via the 'propertyName' parameter. Please note that this method modifies the specified 
      /// XPView by adding a column definition to it, it the view does not contain the specified column. 
      /// </summary>
      /// <param name="view">A XPView to process.</param>
      /// <param name="propertyName">A name of the returned view's column.</param>
      /// <param name="defaultValue">An object to be returned when a null value is returned from the view.</param>
      /// <exception cref="ArgumentNullException">The view parameter was not specified. The parameter referenced object is null.</exception>
      /// <exception cref="ArgumentNullException">The propertyName parameter was not specified.</exception>
      /// <returns>A value which was obtained from the specified XPView.</returns>
      public static T GetScalar<T>(this XPView view, string propertyName, T defaultValue = default(T))
      {
            if (view == null)
                throw new ArgumentNullException(nameof(view), "Argument 'view' can not be NULL.");

            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentNullException(nameof(propertyName), "Argument 'propertyName' can not be NULL or whitespace.");
            
            // Columns are matched here by exact name, not through the Properties indexer.
            ViewProperty viewProperty = view.Properties.OfType<ViewProperty>().FirstOrDefault(i => i.Name == propertyName);
            if (viewProperty == null)
                view.AddProperty(propertyName);
            
            // The scalar comes from the named column of the first row.
            T value = defaultValue;
            if (view.Count > 0 && view[0][propertyName] != null)
                value = (T)view[0][propertyName];
            return value;
      }

        /// <summary>
        /// Retrieves a single value from a XPView object. The values is returned from the first XPView row (where index = 0) and 
        /// its first column.
        /// </summary>
        /// <param name="view">A XPView to process.</param>
        /// <param name="defaultValue">An object to be returned when a null value is returned from the view.</param>
        /// <exception cref="ArgumentNullException">The view parameter was not specified. The parameter referenced object is null.</exception>
        /// <returns>A value which was obtained from the specified XPView.</returns>
        public static T GetScalar<T>(this XPView view, T defaultValue = default(T))
      {
            if (view == null)
                throw new ArgumentNullException(nameof(view), "Argument 'view' of the 'XPViewExtension.GetScalar' method can not be NULL.");
            
            T value = defaultValue;
            // An empty view or a view with no columns returns the default value.
            if (view.Count > 0 && view.Properties.Count > 0)
            {
                // A null cell also yields the default value instead of a failed cast.
                if (view[0][0] == null)
                    value = defaultValue;
                else
                    value = (T)view[0][0];
            }

            return value;
      }

      /// <summary>
      /// This method is intended to allow data retrieval from the specified XPView in batches.
      /// For example, you can retrieve 1000 records as an IEnumerable&lt;DevExpress.Xpo.ViewRecord&gt; 
      /// collection in batches of 100 records. This can be useful if, for example, a source XPView is 
      /// expected to return a huge dataset as a result.
      /// </summary>
      /// <param name="createViewDelegate">A delegate that should return a configured XPView object instance.</param>
      /// <param name="batchSize">The number of records retrieved from the XPView in the next batch.</param>
      /// <returns>A batch of DevExpress.Xpo.ViewRecord object.</returns>
      public static IEnumerable<ViewRecord> GetRecordsInBatches(int batchSize, Func<XPView> createViewDelegate)
      {
          // Each batch builds a fresh view and skips the rows already read; for a batch size of
          // 100, the third batch skips 200.
          int batchNumber = 0;
          int actualBatchResultCount = 0;
          do
          {
              using (XPView view = createViewDelegate.Invoke())
              {
                  view.TopReturnedRecords = batchSize;
                  view.SkipReturnedRecords = batchSize * batchNumber;
                  // Reading Count loads the batch; a short batch ends the loop.
                  actualBatchResultCount = view.Count;

                  foreach (ViewRecord record in view)
                      yield return record;
              }
              batchNumber++;
          } while (actualBatchResultCount == batchSize);
      }

      private static object[] GetRecordValues(this ViewRecord record)
      {
          if (record == null)
              throw new ArgumentException("The 'record' parameter of 'DevExpress.Xpo.ViewRecord' type was not specified!");

          if (record.View == null)
              throw new InvalidOperationException("The 'record' parameter of 'DevExpress.Xpo.ViewRecord' type has no 'View'!");

          // Values are read by each view property's criteria, in property order.
          ArrayList resultList = new ArrayList();
          foreach (ViewProperty item in record.View.Properties)
          {
              resultList.Add(record[item.Property]);
            }
          return resultList.ToArray();
      }
  }
}
