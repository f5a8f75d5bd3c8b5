/*
 * Tile view item whose elements carry a TileElement definition. XafTileViewItem creates
 * XafTileViewItemElement instances. Each copy or assignment passes the same Definition reference
 * on. Assigning from any other element type throws.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Tile;
using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Kanban
{
    public class XafTileViewItem : TileViewItem
    {
        protected override TileItemElement CreateTileItemElement()
        {
            return new XafTileViewItemElement();
        }

        /// <summary>
        /// Builds the element collection for this item.
        /// </summary>
        protected override TileItemElementCollection CreateElementCollection()
        {
            return new TileItemElementCollection(this);
        }
    }

    public class XafTileViewItemElement : TileViewItemElement
    {
        public TileElement Definition { get; set; }

        public XafTileViewItemElement(TileElement definition)
        {
            this.Definition = definition;
        }

        public XafTileViewItemElement() { }

        /// <summary>
        /// The new element shares this element's Definition reference.
        /// </summary>
        protected override TileItemElement CreateTileItemElement()
        {
            return new XafTileViewItemElement(Definition);
        }

        /// <summary>
        /// base.Assign runs first, so a source of another type has already copied its base settings
        /// when the exception is thrown.
        /// </summary>
        public override void Assign(TileItemElement src)
        {
            base.Assign(src);
            var element = src as XafTileViewItemElement;
            if (element != null)
            {
                Definition = element.Definition;
            }
            else
            {
                throw new NotSupportedException("Argument must be of type 'XafTileViewItemElement'");
            }
        }
        /// <summary>
        /// Follows the same rule as Assign for the Definition and for sources of other types.
        /// </summary>
        public override void AssignWithoutDefault(TileItemElement src, bool assignText, bool assignImage)
        {
            base.AssignWithoutDefault(src, assignText, assignImage);
            var element = src as XafTileViewItemElement;
            if (element != null)
            {
                Definition = element.Definition;
            }
            else
            {
                throw new NotSupportedException("Argument must be of type 'XafTileViewItemElement'");
            }
        }
    }
}
