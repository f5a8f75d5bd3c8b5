using System;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xaf.Win.Editors {
	/// <summary>
	/// Lets a handler of <see cref="ElrivioPopupCriteriaPropertyEditor.CreateCustomOpNamesSource"/> replace the
	/// operator names the criteria display text is written with.
	/// </summary>
	public class CustomCreateOpNamesSourceEventArgs : EventArgs {
		public CustomCreateOpNamesSourceEventArgs(ILocalaizableCriteriaToStringProcessorOpNamesSource opNamesSource) {
			OpNamesSource = opNamesSource;
		}

		public ILocalaizableCriteriaToStringProcessorOpNamesSource OpNamesSource { get; set; }
	}
}
