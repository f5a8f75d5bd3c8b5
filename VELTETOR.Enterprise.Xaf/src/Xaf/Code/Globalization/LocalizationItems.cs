/*
 * Wraps application-model nodes as localization entries: classes, their members, enum localization
 * groups and their items. Each entry carries a name, a default caption and a current caption,
 * builds a string key from a "Class_" or "Enum_" prefix, and writes a new caption back into its
 * node through SetCaption. Class and enum entries hold lists of their members. Member entries also
 * carry the owner's name, which goes into their key.
 */
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization {
    public class LocalizationClassItem : LocalizationItem, INodeWithCaption {
        public string FullName { get; set; }
        public bool LockTranslation { get; set; }
        /// <summary>
        /// May be null. Clone then leaves the clone's list null, with or without exclusion.
        /// </summary>
        public List<LocalizationClassMember> Members { get; set; }
        /// <summary>
        /// The clone is built on this same node, so SetCaption on a clone changes the same model
        /// class as on the original.
        /// </summary>
        public IModelClass Node { get; }
        public LocalizationClassItem(IModelClass node) {
            this.Node = node;
        }
        public override string GetKey() {
            // Only the short Name is used, not FullName. A class named Order gets the key
            // "Class_Order".
            return "Class_" + Name;
        }
        public void SetCaption(string caption) {
            Node.Caption = caption;
        }
        public LocalizationClassItem Clone(bool excludeTranslationKnownProperties = false) {
            var newOne = new LocalizationClassItem(Node) {
                FullName = FullName,
                LockTranslation = LockTranslation,
                Caption = Caption,
                DefaultCaption = DefaultCaption,
                Name = Name,
            };
            if (excludeTranslationKnownProperties) {
                if (Members != null) {
                    newOne.Members = new List<LocalizationClassMember>(2);
                    // With exclusion on, members that have implicit localization and the
                    // IdOriginal, Id and Guid members are left out. The clone gets a new list,
                    // whereas without exclusion it shares the original list.
                    foreach (var memberItem in Members.Where(x => !VELTETOR.Enterprise.Xpo.XpoCache.ImplicitLocalization.ContainsKey(x.Name))) {
                        if (memberItem.Name != "IdOriginal" &&
                            memberItem.Name != "Id" &&
                            memberItem.Name != "Guid") {
                            newOne.Members.Add(memberItem);
                        }
                    }
                }
            }
            else {
                // Both items now hold one list object, so adding or removing members through
                // either one shows up in the other.
                newOne.Members = Members;
            }
            return newOne;
        }
    }
    public class LocalizationClassMember : LocalizationItem, INodeWithCaption {
        public IModelMember Node { get; }
        public string Owner { get; }
        public LocalizationClassMember(IModelMember node, string owner) {
            Node = node;
            Owner = owner;
        }
        public void SetCaption(string caption) {
            Node.Caption = caption;
        }
        public override string GetKey() {
            // Member keys include the owner name so that members with the same name in different
            // classes stay distinct, e.g. "Class_Order_Name".
            return "Class_" + Owner + "_" + Name;
        }
    }
    public class LocalizationEnumItem : LocalizationItem, INodeWithCaption {
        public string FullName { get; set; }
        public bool LockTranslation { get; set; }
        public List<LocalizationEnumMember> Members { get; set; }
        /// <summary>
        /// Held as a localization group rather than a model class, so captions are written to its
        /// Value.
        /// </summary>
        public IModelLocalizationGroup Node { get; }
        public LocalizationEnumItem(IModelLocalizationGroup group) {
            Node = group;
        }
        public void SetCaption(string caption) {
            // Enum captions are stored in the localization group's Value rather than in a Caption
            // property.
            Node.Value = caption;
        }
        public override string GetKey() {
            return "Enum_" + Name;
        }
    }
    public class LocalizationEnumMember : LocalizationItem, INodeWithCaption {
        public IModelLocalizationItem Node { get; }
        public string Owner { get; }
        public LocalizationEnumMember(IModelLocalizationItem node, string owner) {
            Node = node;
            Owner = owner;
        }
        public void SetCaption(string caption) {
            Node.Value = caption;
        }
        public override string GetKey() {
            // Follows the class-member pattern with the enum prefix. For example, member High of
            // enum Priority gets the key "Enum_Priority_High".
            return "Enum_" + Owner + "_" + Name;
        }
    }
    public abstract class LocalizationItem {
        public string Name { get; set; }
        public string DefaultCaption { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Subclasses combine a kind prefix with Name, and member entries also add Owner.
        /// </summary>
        public abstract string GetKey();
        public override string ToString() {
            // Returns null when Name has not been set.
            return Name;
        }
    }
}
