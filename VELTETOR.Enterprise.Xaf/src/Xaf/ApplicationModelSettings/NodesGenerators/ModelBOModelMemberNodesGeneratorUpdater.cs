/*
 * Adjusts the generated application-model member nodes of a business class after XAF builds them.
 * For each member it sets icons, captions and column-header options on the HasDocuments and
 * HasComments flags, marks Document-typed members for immediate posting, and relabels
 * IsSystemObject on classes implementing ISystemObject. It also gives numeric non-enum members
 * editor bounds. The bounds come from the static NumericEditorLimits table through SetMinValue and
 * SetMaxValue, unless a ModelDefault attribute on the member already supplies that bound.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Utils;
using System;
using System.Linq;
using System.Reflection;
using System.Globalization;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NodesGenerators;

public class ModelBOModelMemberNodesGeneratorUpdater : ModelNodesGeneratorUpdater<ModelBOModelMemberNodesGenerator>
{
    public override void UpdateNode(ModelNode node)
    {
        // The node is the member collection of one class, and each member node is changed in
        // place; the checks below are independent, so one member can pick up several of these
        // settings.
        foreach (IModelMember member in ((IModelBOModelClassMembers)node))
        {
            if (member.Name == "HasDocuments")
            {
                member.ImageForFalse = "Icon_HasAttachment_False";
                member.ImageForTrue = "Icon_HasAttachment_True";
                member.CaptionForTrue = "With Documents";
                member.CaptionForFalse = "Without Documents";

                // The header settings apply only when the member node carries the
                // IModelMemberColumnHeader extension; otherwise only the images and captions above
                // are set.
                if (member is IModelMemberColumnHeader columnHeaderSettings)
                {
                    columnHeaderSettings.ColumnHeaderContentVisibility = ColumnHeaderContentVisibility.ShowOnlyImage;
                    columnHeaderSettings.ColumnHeaderImageVariant = ColumnHeaderImageVariant.Custom;
                    columnHeaderSettings.CustomColumnHeaderImageName = "BO_Document";
                }

                if (member is IElrivioModelCommonMemberViewItem elrivioModelListViewColumn)
                {
                    elrivioModelListViewColumn.ContentVisibility = ContentVisibility.ShowAsMuchContentAsPossible;
                }
            }

            if (member.Name == "HasComments")
            {
                member.ImageForFalse = "Icon_HasComment_False";
                member.ImageForTrue = "Icon_HasComment_True";
                member.CaptionForTrue = "With Comments";
                member.CaptionForFalse = "Without Comments";

                if (member is IModelMemberColumnHeader columnHeaderSettings)
                {
                    columnHeaderSettings.ColumnHeaderContentVisibility = ColumnHeaderContentVisibility.ShowOnlyImage;
                    columnHeaderSettings.ColumnHeaderImageVariant = ColumnHeaderImageVariant.Custom;
                    columnHeaderSettings.CustomColumnHeaderImageName = "BO_Comment";
                }

                if (member is IElrivioModelCommonMemberViewItem elrivioModelListViewColumn)
                {
                    elrivioModelListViewColumn.ContentVisibility = ContentVisibility.ShowAsMuchContentAsPossible;
                }
            }

            // IsAssignableFrom also matches subclasses, so any member typed as Document or a type
            // derived from it posts its value as soon as it changes.
            if (typeof(Document).IsAssignableFrom(member.Type))
            {
                member.ImmediatePostData = true;
            }

            // Both checks are needed: an IsSystemObject property on a class that does not
            // implement ISystemObject keeps its default images and captions.
            if (member.MemberInfo.Name == "IsSystemObject" && member.ModelClass.TypeInfo.Implements<ISystemObject>())
            {
                member.ImageForFalse = "Boolean_IsSystemObject_False";
                member.ImageForTrue = "Boolean_IsSystemObject_True";
                member.CaptionForFalse = "U";
                member.CaptionForTrue = "S";
            }

            // Enum members are excluded even when the numeric test accepts their type, so they get
            // no numeric bounds.
            if (member.MemberInfo.MemberType.IsNumericType() && !member.MemberInfo.MemberType.GetSimpleType().IsEnum)
            {
                if (member is IModelMemberRangeSettings modelMemberRangeSettings)
                {
                    // Collects the ModelDefault attributes declared on the member, so that an
                    // explicit MaxValue or MinValue there wins over the type-wide limit.
                    var argsWithNullParent =
                        member.MemberInfo.FindAttributes<ModelDefaultAttribute>().Select(i => i).ToArray();
                    // Each bound is checked on its own: an attribute that sets only MinValue still
                    // lets the type's MaxValue be filled in.
                    if (!argsWithNullParent.Any(i => i.PropertyName == "MaxValue"))
                    {
                        SetMaxValue(member, modelMemberRangeSettings);
                    }

                    if (!argsWithNullParent.Any(i => i.PropertyName == "MinValue"))
                    {
                        SetMinValue(member, modelMemberRangeSettings);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The lower and upper bound (as invariant text) that a numeric editor of each simple
    /// numeric type accepts.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Type, (string, string)> NumericEditorLimits = new()
    {
        [typeof(byte)] = (byte.MinValue.ToString(CultureInfo.InvariantCulture), byte.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(sbyte)] = (sbyte.MinValue.ToString(CultureInfo.InvariantCulture), sbyte.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(short)] = (short.MinValue.ToString(CultureInfo.InvariantCulture), short.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(ushort)] = (ushort.MinValue.ToString(CultureInfo.InvariantCulture), ushort.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(int)] = (int.MinValue.ToString(CultureInfo.InvariantCulture), int.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(uint)] = (uint.MinValue.ToString(CultureInfo.InvariantCulture), uint.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(long)] = (long.MinValue.ToString(CultureInfo.InvariantCulture), long.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(ulong)] = (ulong.MinValue.ToString(CultureInfo.InvariantCulture), ulong.MaxValue.ToString(CultureInfo.InvariantCulture)),
        [typeof(float)] = (float.MinValue.ToString("R", CultureInfo.InvariantCulture), float.MaxValue.ToString("R", CultureInfo.InvariantCulture)),
        [typeof(double)] = (double.MinValue.ToString("R", CultureInfo.InvariantCulture), double.MaxValue.ToString("R", CultureInfo.InvariantCulture)),
        [typeof(decimal)] = (decimal.MinValue.ToString(CultureInfo.InvariantCulture), decimal.MaxValue.ToString(CultureInfo.InvariantCulture)),
    };

    /// <summary>
    /// Writes the upper bound for the member's simple type; for example, an int member gets
    /// "2147483647". A type that is missing from the table leaves MaxValue unchanged.
    /// </summary>
    private void SetMaxValue(IModelMember modelMember, IModelMemberRangeSettings rangeSettings)
    {
        var simpleType = modelMember.MemberInfo.MemberType.GetSimpleType();
        // The lookup is by exact type. Float and double limits are stored in round-trip ("R")
        // form, so the text parses back to the exact extreme value.
        if (NumericEditorLimits.TryGetValue(simpleType, out var limits))
        {
            rangeSettings.MaxValue = limits.Item2;
        }
    }

    /// <summary>
    /// Mirrors SetMaxValue for the lower bound: a byte member gets "0" and a short member gets
    /// "-32768".
    /// </summary>
    private void SetMinValue(IModelMember modelMember, IModelMemberRangeSettings rangeSettings)
    {
        var simpleType = modelMember.MemberInfo.MemberType.GetSimpleType();
        if (NumericEditorLimits.TryGetValue(simpleType, out var limits))
        {
            rangeSettings.MinValue = limits.Item1;
        }
    }
}
