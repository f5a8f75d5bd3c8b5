/*
 * Refreshes a lookup property editor's data source when its criteria change before the popup
 * opens. The constructor resolves the member that holds the criteria, directly on the owner or
 * through the owner of a path member, and records the starting criteria text. RegisterRefresh and
 * UnRegisterRefresh attach and detach the QueryPopUp handler. On each popup of an editable lookup,
 * the current criteria text is compared with the last value seen.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Lookup {
public class LookupRefreshHelper {
    private bool IsRegistered { get; set; }

    public ElrivioLookupPropertyEditor LookupEditor { get; }
    public ElrivioMemberInfo DataSourceCriteriaMember { get; }
    public ElrivioMemberInfo DataSourceCriteriaOwnerMember { get; }
    private string LastCriteria { get; set; }
    private string ActualCriteria { get; set; }
    public ElrivioMemberInfo MemberInfo { get; }

    public LookupRefreshHelper(ElrivioLookupPropertyEditor lookupEditor, ElrivioMemberInfo memberInfo) {
        // Every exception here, including the InvalidOperationException below, is caught and
        // logged, so construction always completes. If that happens, LastCriteria stays null.
        try {
            ElrivioArgumentException.ThrowIfNull(lookupEditor, nameof(lookupEditor));

            LookupEditor = lookupEditor;
            MemberInfo = memberInfo;

            if(memberInfo.DataSourceCriteriaPropertyAttribute != null) {
                var property = memberInfo.DataSourceCriteriaPropertyAttribute.DataSourceCriteriaProperty;
                if(!memberInfo.IsPathMember) {
                    DataSourceCriteriaMember = memberInfo.Owner?.FindMember(property);
                } else {
                    // Removes the last path segment of the binding name; for example,
                    // "Address.City" becomes "Address", which is looked up as the member that owns
                    // the criteria property.
                    var path = memberInfo.Source.BindingName.Substring(0, memberInfo.Source.BindingName
                        .LastIndexOf('.'));

                    DataSourceCriteriaOwnerMember = memberInfo.Owner.FindMember(path);

                    if(DataSourceCriteriaOwnerMember != null)
                        DataSourceCriteriaMember = memberInfo.LastMember?.Owner.FindMember(property);
                }

                if(DataSourceCriteriaMember == null) {
                    string message = null;
                    if(DataSourceCriteriaOwnerMember != null) {
                        message = $"ElrivioLookupPropertyEditor Refresh. Cannot find" +
                                  $" DataSourceCriteriaMember.{Environment.NewLine} -lookupEditor.MemberInfo: " +
                                  $"{memberInfo.Source.Name}{Environment.NewLine} -lookupEditor.MemberInfo.Owner: " +
                                  $"{memberInfo.Owner.Source.Name}{Environment.NewLine} -CriteriaProperty: {property}" +
                                  $"{Environment.NewLine} - DataSourceCriteriaOwnerMember: " +
                                  $"{DataSourceCriteriaOwnerMember.Source.Name}";
                    } else {
                        message = $"ElrivioLookupPropertyEditor Refresh. Cannot find DataSourceOwnerMemeber." +
                                  $"{Environment.NewLine} -lookupEditor.MemberInfo: " +
                                  $"{memberInfo.Source.Name}{Environment.NewLine} -lookupEditor.MemberInfo.Owner:" +
                                  $" {memberInfo.Owner.Source.Name}{Environment.NewLine} -CriteriaProperty: " +
                                  $"{property}";
                    }

                    throw new InvalidOperationException(message);
                }
            }

            LastCriteria = GetActualAttributeValue();
        } catch(Exception e) {
            ElrivioLogger.Get(typeof(LookupRefreshHelper)).LogError(e, "Error in the LookupRefreshHelper!");
        }
    }
    public void RegisterRefresh() {
        // The flag prevents attaching the handler twice; UnRegisterRefresh detaches it only if it
        // was attached.
        if(!IsRegistered && LookupEditor != null) {
            LookupEditor.QueryPopUp += LookupEditor_QueryPopUp;
            IsRegistered = true;
        }
    }
    public void UnRegisterRefresh() {
        if(IsRegistered && LookupEditor != null) {
            LookupEditor.QueryPopUp -= LookupEditor_QueryPopUp;
            IsRegistered = false;
        }
    }
    private void RefreshLookupIfRequired() {
        ActualCriteria = GetActualAttributeValue();
        //Criteria Eval function cause all lookups to reload due to its global nature
        if((ActualCriteria?.Contains("@This") ?? false) || LastCriteria != ActualCriteria) {
            LookupEditor.Refresh();
        }

        LastCriteria = ActualCriteria;
    }
    private string GetActualAttributeValue() {
        try {
            // A fixed DataSourceCriteriaAttribute takes priority. Otherwise the criteria are read
            // from the current object, or from the object reached through the owner member. The
            // value is cast to CriteriaOperator and returned as its string form.
            if(MemberInfo.DataSourceCriteriaAttribute != null) {
                return MemberInfo.DataSourceCriteriaAttribute.DataSourceCriteria;
            } else if(DataSourceCriteriaMember != null && LookupEditor.CurrentObject != null) {
                if(DataSourceCriteriaOwnerMember != null) {
                    var owner = DataSourceCriteriaOwnerMember.GetValue(LookupEditor.CurrentObject);
                    if(owner != null) {
                        return ((CriteriaOperator)DataSourceCriteriaMember.GetValue(owner))?.ToString();
                    }
                } else {
                    return ((CriteriaOperator)DataSourceCriteriaMember.GetValue(LookupEditor.CurrentObject))?.ToString();
                }
            }
        } catch(Exception e) {
            // Errors are logged and the method returns null, which RefreshLookupIfRequired
            // compares like any other criteria value.
            ElrivioLogger.Get(typeof(LookupRefreshHelper)).LogError(e, "Error in the lookup refresh helper while getting "
                                                                   + "the actual criteria!");
        }

        return null;
    }

    private void LookupEditor_QueryPopUp(object sender, CancelEventArgs e) {
        // Read-only lookups never trigger a refresh check.
        if(LookupEditor.AllowEdit) {
            RefreshLookupIfRequired();
        }
    }
}
}
