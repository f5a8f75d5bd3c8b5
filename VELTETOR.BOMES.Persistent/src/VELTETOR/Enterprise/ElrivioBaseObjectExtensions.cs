/*
 * Runs an action on each non-null value of a property of a business object. When IsPropertyChanged
 * reports a change, the old and new values are each passed in turn; otherwise the current member
 * value is passed.
 */
using System;
using System.Runtime.CompilerServices;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise {
    public static class ElrivioBaseObjectExtensions {

        public static void ForEachReference(this ElrivioBaseObject obj, string propertyName, Action<object> action) {
            if (obj.IsPropertyChanged(propertyName, out var pc)) {
                if (pc.OldValue != null) {
                    action(pc.OldValue);
                }
                if (pc.NewValue != null) {
                    action(pc.NewValue);
                }
            }
            else {
                var val = obj.GetMemberValue(propertyName);
                if (val != null) {
                    action(val);
                }
            }
        }
    }
}
