/*
 * Declares a class-level attribute, usable several times on one class, that describes one
 * conditional appearance rule: which items it targets, in which context, under which criteria or
 * method, and which colors, font style, visibility and enabled state it applies. The id and item
 * type are fixed by the constructor, and every other setting is an optional named argument. Font
 * style and visibility are kept in nullable fields, so a reader can tell an explicit setting from
 * the value returned when nothing was set.
 */
using System;
using System.ComponentModel;
using DevExpress.Drawing;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes {
    /// <summary>
    /// Adds a rule to fired if AppearanceController is active.
    /// When the Method is specified, the criteria is ignored. 
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AppearanceRuleAttribute : Attribute {
        DXFontStyle? fontStyle;
        ViewItemVisibility? visibility;
        /// <summary>
        /// Uses view items as the item type, and the other constructor then targets every item
        /// ("*") in the "Any" context.
        /// </summary>
        public AppearanceRuleAttribute(string id) : this(id, AppearanceItemType.ViewItem) { }
        public AppearanceRuleAttribute(string id, AppearanceItemType appearanceItemType) {
            Id = id;
            ItemType = appearanceItemType;
            TargetItems = "*";
            Context = "Any";
            Enabled = DefaultBoolean.Default;
        }
        public string Id { get; }
        [DefaultValue(AppearanceItemType.ViewItem)]
        public AppearanceItemType ItemType { get; }
        [DefaultValue("*")]
        public string TargetItems { get; set; }
        [DefaultValue(AppearanceContext.Any)]
        public string Context { get; set; }
        [DefaultValue(null)]
        public string Criteria { get; set; }
        [DefaultValue(null)]
        public string Method { get; set; }
        [DefaultValue(0)]
        public int Priority { get; set; }
        [DefaultValue(null)]
        public string BackColor { get; set; }
        [DefaultValue(null)]
        public string FontColor { get; set; }
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean Enabled { get; set; }
        /// <summary>
        /// Stays true until FontStyle is assigned, even when it is assigned Regular, which is also
        /// what the getter returns while it is unset.
        /// </summary>
        public bool UseDefaultFontStyle => !fontStyle.HasValue;
        [DefaultValue(DXFontStyle.Regular)]
        public DXFontStyle FontStyle {
            get => fontStyle ?? DXFontStyle.Regular;
            set => fontStyle = value;
        }
        /// <summary>
        /// Works like UseDefaultFontStyle: it stays true until Visibility is assigned, even when
        /// ShowEmptySpace is assigned explicitly.
        /// </summary>
        public bool UseDefaultVisibility => !visibility.HasValue;
        [DefaultValue(ViewItemVisibility.ShowEmptySpace)]
        public ViewItemVisibility Visibility {
            get => visibility ?? ViewItemVisibility.ShowEmptySpace;
            set => visibility = value;
        }
    }
}
