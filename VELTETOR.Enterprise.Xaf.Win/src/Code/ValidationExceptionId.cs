/*
 * Keys for validation message texts: headers and per-object formats for actions, deletes and
 * saves, plus all-contexts and success headers.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Code
{
	public enum ValidationExceptionId
	{
		ActionErrorMessageHeaderFormat,
		DeleteErrorMessageHeader,
		DeleteErrorMessageObjectFormat,
		SaveErrorMessageHeader,
		SaveErrorMessageObjectFormat,
		AllContextsErrorMessageHeader,
		ValidationSucceededMessageHeader,
		ActionErrorMessageObjectFormat
	}
}
