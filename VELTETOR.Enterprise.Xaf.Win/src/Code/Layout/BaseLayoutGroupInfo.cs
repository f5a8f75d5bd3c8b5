/*
 * Base for layout groups that hold child items: properties, plain groups and tabbed groups. Each
 * find-or-create method returns an existing child of the same kind when one matches, and otherwise
 * creates one, assigns its index and appends it. Items is read-only from outside, so children are
 * added only through these methods. The caption's default text is built from the id by splitting
 * at uppercase letters.
 */
using DevExpress.ExpressApp.Layout;
using DevExpress.Persistent.Base;
using VELTETOR.Utils;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Layout
{
    public abstract class BaseLayoutGroupInfo : LayoutContentInfo
    {
        public FlowDirection Direction { get; set; }
        public LayoutLocalizer Caption { get; }
        public Locations CaptionLocation { get; set; }
        public bool ShowCaption { get; set; }
        public double RelativeSize { get; set; }
        public string ImageName { get; set; }
        /// <summary>
        /// Gap between indexes of children added without an explicit index.
        /// </summary>
        public int IndexStep { get; set; } = 100;
        public IReadOnlyList<LayoutContentInfo> Items => ItemsInternal;
        private List<LayoutContentInfo> ItemsInternal { get; }
        public BaseLayoutGroupInfo(string id)
                : base(id)
        {
            ItemsInternal = new List<LayoutContentInfo>();
            Direction = FlowDirection.Horizontal;
            CaptionLocation = Locations.Default;
            ShowCaption = true;
            string captionDefaultValue = StringUtils.SplitByUpperCaseLetters(id);
            Caption = new LayoutLocalizer(captionDefaultValue);
        }
        /// <summary>
        /// Matches by PropertyName rather than Id and returns null when absent, without creating
        /// anything.
        /// </summary>
        public LayoutPropertyInfo? FindPropertyMember(string propertyName) => ItemsInternal.OfType<LayoutPropertyInfo>().FirstOrDefault(x => x.PropertyName == propertyName);
        public LayoutPropertyInfo FindOrCreatePropertyMember(string propertyName, int? explicitIndex = null)
        {
            LayoutPropertyInfo? propertyInfo = ItemsInternal.OfType<LayoutPropertyInfo>().FirstOrDefault(x => x.PropertyName == propertyName);
            if (propertyInfo == null)
            {
                propertyInfo = new LayoutPropertyInfo(propertyName);
                if (explicitIndex.HasValue)
                {
                    propertyInfo.Index = explicitIndex.Value;
                }
                else
                {
                    // With no children the index is IndexStep; with children at 100 and 250 and a
                    // step of 100 it is 350. The maximum covers children of every kind, and an
                    // explicit index is used as given, with no check against existing ones.
                    propertyInfo.Index = Items.Count == 0 ? IndexStep : Items.Max(x => x.Index) + IndexStep;
                }
                ItemsInternal.Add(propertyInfo);
            }
            return propertyInfo;
        }
        public LayoutGroupInfo FindOrCreateGroup(string id, int? explicitIndex = null)
        {
            // Only a plain group with this id is matched, so a tabbed group sharing the id leads
            // to a new plain group.
            LayoutGroupInfo? groupInfo = ItemsInternal.OfType<LayoutGroupInfo>().FirstOrDefault(x => x.Id == id);
            if (groupInfo == null)
            {
                groupInfo = LayoutGroupInfo.Create(id);

                if (explicitIndex.HasValue)
                {
                    groupInfo.Index = explicitIndex.Value;
                }
                else
                {
                    groupInfo.Index = Items.Count == 0 ? IndexStep : Items.Max(x => x.Index) + IndexStep;
                }
                ItemsInternal.Add(groupInfo);
            }
            return groupInfo;
        }
        public LayoutTabGroupInfo FindOrCreateTabbedGroup(string id, int? explicitIndex = null)
        {
            // Only a tabbed group with this id is matched, so a plain group sharing the id leads
            // to a new tabbed group.
            LayoutTabGroupInfo? groupInfo = ItemsInternal.OfType<LayoutTabGroupInfo>().FirstOrDefault(x => x.Id == id);
            if (groupInfo == null)
            {
                groupInfo = LayoutTabGroupInfo.Create(id);

                if (explicitIndex.HasValue)
                {
                    groupInfo.Index = explicitIndex.Value;
                }
                else
                {
                    groupInfo.Index = Items.Count == 0 ? IndexStep : Items.Max(x => x.Index) + IndexStep;
                }
                ItemsInternal.Add(groupInfo);
            }
            return groupInfo;
        }
    }
}
