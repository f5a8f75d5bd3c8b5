/*
 * Builds a static, ordered catalogue of the list editors a user can switch a list view to. Each
 * entry has a caption, an image name, an editor type and server-mode settings. The static
 * constructor fills the list once, on first use of the class, adding the grid before the pivot so
 * the grid entry sits at index 0. Callers read entries through Items and share the same list
 * instance.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.PivotGrid.Win;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public class ChangeListEditorItem
    {
        public string Caption { get; set; }
        public string ImageName { get; set; }
        public bool ServerModeSupported { get; set; }
        /// <summary>
        /// Neither entry created here assigns this, so it stays null for both.
        /// </summary>
        public Type RequiredType { get; set; }
        public Type EditorType { get; set; }
        /// <summary>
        /// Defaults to Server; the pivot entry overrides it with DataView, while the grid entry
        /// keeps the default.
        /// </summary>
        public CollectionSourceDataAccessMode ServerModeType { get; set; } = CollectionSourceDataAccessMode.Server;
    }

    public static class ChangeListEditorManager
    {
        public static List<ChangeListEditorItem> Items { get; }

        static ChangeListEditorManager()
        {
            // A capacity of 10 only preallocates room; the two Init methods add two entries.
            Items = new List<ChangeListEditorItem>(10);
            InitGrid();
            InitPivot();
        }

        private static void InitGrid()
        {
            var setupListEditorGridItem = new ChangeListEditorItem
            {
                Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_SetupChangeListEditorAction_Grid,
                ServerModeSupported = true,
		        ImageName = "Grid_Editor",
                EditorType = typeof(ElrivioGridListEditor)
            };
            Items.Add(setupListEditorGridItem);
        }

        private static void InitPivot()
        {
            var setupListEditorPivotItem = new ChangeListEditorItem
            {
                Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_SetupChangeListEditorAction_PivotTable,
	            ImageName = "Pivot_Editor",
                EditorType = typeof(PivotGridListEditor),
                ServerModeSupported = true,
                ServerModeType = CollectionSourceDataAccessMode.DataView,
            };
            Items.Add(setupListEditorPivotItem);
        }
    }
}
