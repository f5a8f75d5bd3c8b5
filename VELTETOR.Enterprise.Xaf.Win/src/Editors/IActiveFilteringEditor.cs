using System;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
	/// <summary>
	/// A list editor wrapper whose active filter (and stored data set) the list view controller reads,
	/// clears and follows.
	/// </summary>
	public interface IActiveFilteringEditor
	{
		event EventHandler? ActiveFilterChanged;
		event EventHandler? ActiveFilterEnabledChanged;
		event EventHandler? DataSetChanged;

		/// <summary>
		/// Whether the active filter is applied.
		/// </summary>
		bool ActiveFilterEnabled { get; }

		/// <summary>
		/// The active filter as criteria text, or null when there is none.
		/// </summary>
		string GetFilter();

		/// <summary>
		/// Replaces the active filter; null clears it.
		/// </summary>
		void SetFilter(CriteriaOperator criteria);

		/// <summary>
		/// Whether a stored data set is applied to the list.
		/// </summary>
		bool HasDataSet();
	}
}
