/*
 * Binding-list data source for a Kanban list that also carries the board layout: grouping field,
 * group display switches, tile and group definitions, sort properties and drag-and-drop hooks.
 * Callers give it an object space through SetupObjectSpace, build the layout with
 * CreateKanbanDefinition, and refresh it through ReloadDataSource, which is followed by the
 * Reloaded event.
 */
using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;
using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Events;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.DataSource
{
    /// <summary>
    /// An interface for the data source of a <see cref="KanbanList"/>. 
    /// It supports the <see cref="System.ComponentModel.IBindingList"/> interface.
    /// </summary>
    public interface IKanbanDataSource : System.ComponentModel.IBindingList
    {
        bool AllowDragAndDrop { get; }

        string GroupFieldName { get; }
        /// <summary>
        /// DefaultBoolean has a third state, Default, which leaves the choice to the Kanban
        /// control's own setting instead of forcing it on or off.
        /// </summary>
        DevExpress.Utils.DefaultBoolean ShowGroupBackground { get; }
        DevExpress.Utils.DefaultBoolean FadeOutGroupContent { get; }
        DevExpress.Utils.DefaultBoolean ShowCardCount { get; }

        TileDefinition TileDefinition { get; }
        List<KanbanGroupDefinition> KanbanGroups { get; }

        Action<KanbanBeforeDropArgs> CustomizeBeforeItemDropAction { get; }
        Action<KanbanDragArgs> CustomizeItemDragAction { get; }


        List<KanbanSortProperty> Sorting { get; }

        void SetupObjectSpace(IElrivioObjectSpace objectSpace);

        void CreateKanbanDefinition();

        void ReloadDataSource();
        event EventHandler Reloaded;
    }
}
