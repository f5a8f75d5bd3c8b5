using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Localization;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Exceptions;
using Microsoft.Extensions.Configuration;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xpo;

public class ValidationResultItem : IValidationResultItem
{
	public ValidationResultItem(RuleSetValidationResultItem item)
	{
		XPBaseObject persistentTarget = item.Target as XPBaseObject;
		// Reads the key value of the target; Id stays null when the target is not an XPBaseObject
		// or has no key value, in line with the null-conditional operators below.
		this.Id = persistentTarget?.ClassInfo.KeyProperty.GetValue(persistentTarget)?.ToString();
		this.TargetType = item?.Target?.GetType()?.FullName;
		this.Message = item?.ErrorMessage;
		this.RuleName = item?.RuleName;
		this.DisplayObjectName = item?.DisplayObjectName;
	}
	public string Id { get; set; }
	public string TargetType { get; set; }
	public string Message { get; set; }
	public string RuleName { get; set; }
	public string DisplayObjectName { get; set; }
}
