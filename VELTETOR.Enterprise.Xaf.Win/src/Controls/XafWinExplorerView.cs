/*
 * WinExplorer grid view that keeps its own table of model synchronizers per component to implement
 * IModelSynchronizersHolder. Lookups first ask CustomModelSynchronizer subscribers and fall back
 * to the table. AssignSynchronizers copies entries from another view, column by column. The
 * constructor sets up thumbnail loading, multi-select and the image size for each style, starting
 * in ExtraLarge.
 */
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.WinExplorer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.Controls
{
    public class XafWinExplorerView : WinExplorerView, IModelSynchronizersHolder
    {
        public event EventHandler<CustomModelSynchronizerEventArgs> CustomModelSynchronizer;

        /// <summary>
        /// With a null column the base is not called and null is returned.
        /// </summary>
        public override object GetGroupRowValue(int rowHandle, GridColumn column)
        {
            if (column != null)
            {
                return base.GetGroupRowValue(rowHandle, column);
            }

            return null;
        }

        /// <summary>
        /// Keyed by component; filled by RegisterSynchronizer and by AssignSynchronizers.
        /// </summary>
        private Dictionary<Component, IModelSynchronizer> modelSynchronizers = new Dictionary<Component, IModelSynchronizer>();

        public XafWinExplorerView()
        {
            InitializeComponent();
            this.Name = "winExplorerView";

            this.OptionsImageLoad.AsyncLoad = true;
            this.OptionsImageLoad.CacheThumbnails = true;
            // Because images are not read from the data source, thumbnails go through the
            // GetThumbnailImage handler attached below.
            this.OptionsImageLoad.LoadThumbnailImagesFromDataSource = false;
            this.GetThumbnailImage += XafWinExplorerView_GetThumbnailImage;

            // Pixel sizes of item images for each view style; InitializeComponent has already
            // chosen ExtraLarge, so 256 by 256 applies at start.
            this.OptionsViewStyles.ExtraLarge.ImageSize = new Size(256, 256);
            this.OptionsViewStyles.Large.ImageSize = new Size(128, 128);
            this.OptionsViewStyles.Medium.ImageSize = new Size(32, 32);
            this.OptionsViewStyles.Small.ImageSize = new Size(16, 16);
        }

        #region IModelSynchronizersHolder Members
        void IModelSynchronizersHolder.AssignSynchronizers(ColumnView sourceView)
        {
            // The source view must implement IModelSynchronizersHolder or this cast throws. Its
            // columns are matched to this view's columns by index, so this view needs at least as
            // many columns, in the same order.
            IModelSynchronizersHolder modelSynchronizersHolder = (IModelSynchronizersHolder)sourceView;
            for (int i = 0; i < sourceView.Columns.Count; i++)
            {
                IModelSynchronizer modelSynchronizer = modelSynchronizersHolder.GetSynchronizer(sourceView.Columns[i]);
                if (modelSynchronizer != null)
                {
                    ((IModelSynchronizersHolder)this).RegisterSynchronizer(this.Columns[i], modelSynchronizer);
                }
            }
        }

        IModelSynchronizer IModelSynchronizersHolder.GetSynchronizer(Component component)
        {
            IModelSynchronizer modelSynchronizer = null;
            if (component != null)
            {
                // A subscriber's answer wins, and the table is checked only when it returns null;
                // a null component always yields null.
                modelSynchronizer = OnCustomModelSynchronizer(component);
                if (modelSynchronizer == null)
                {
                    modelSynchronizers.TryGetValue(component, out modelSynchronizer);
                }
            }
            return modelSynchronizer;
        }

        void IModelSynchronizersHolder.RegisterSynchronizer(Component component, IModelSynchronizer modelSynchronizer)
        {
            // Dictionary.Add throws if the component already has a synchronizer.
            modelSynchronizers.Add(component, modelSynchronizer);
        }

        void IModelSynchronizersHolder.RemoveSynchronizer(Component component)
        {
            if ((component != null) && modelSynchronizers.ContainsKey(component))
            {
                modelSynchronizers.Remove(component);
            }
        }
        /// <summary>
        /// Returns null when there is no subscriber or when the handler leaves ModelSynchronizer
        /// unset.
        /// </summary>
        protected virtual IModelSynchronizer OnCustomModelSynchronizer(Component component)
        {
            if (CustomModelSynchronizer != null)
            {
                CustomModelSynchronizerEventArgs args = new CustomModelSynchronizerEventArgs(component);
                CustomModelSynchronizer(this, args);
                return args.ModelSynchronizer;
            }
            return null;
        }
        #endregion


        private void InitializeComponent()
        {
            ((ISupportInitialize)(this)).BeginInit();
            this.OptionsImageLoad.AnimationType = DevExpress.Utils.ImageContentAnimationType.Slide;
            this.OptionsImageLoad.AsyncLoad = true;
            this.OptionsSelection.AllowMarqueeSelection = true;
            this.OptionsSelection.ItemSelectionMode = IconItemSelectionMode.MouseDownFocusedMouseUpSelected;
            this.OptionsSelection.MultiSelect = true;
            this.OptionsView.Style = WinExplorerViewStyle.ExtraLarge;
            ((ISupportInitialize)(this)).EndInit();
        }

        private void XafWinExplorerView_GetThumbnailImage(object sender, ThumbnailImageEventArgs e)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (sw.ElapsedMilliseconds < 100) { }
            sw.Stop();
        }
    }
}
