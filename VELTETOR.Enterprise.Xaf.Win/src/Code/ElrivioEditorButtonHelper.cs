/*
 * Shows or hides the buttons of a DevExpress button editor as its read-only state changes.
 * SetupRepositoryButtonEdit attaches to the repository item's PropertiesChanged event, replacing
 * any item attached earlier. An optional predicate limits which buttons are touched, and
 * ExecuteDispose detaches again. The handler acts only when ReadOnly differs from the last value
 * it handled. It then enables and shows the matching buttons when the editor is editable, and
 * disables and hides them when it is read-only.
 */
using System;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public class ElrivioEditorButtonHelper
    {
        /// <summary>
        /// Null until the first PropertiesChanged, so the first event is always processed; later
        /// events with an unchanged ReadOnly value return early.
        /// </summary>
        private bool? LastReadOnlyHandledState { get; set; }

        private RepositoryItemButtonEdit RepositoryItem { get; set; }

        private Func<EditorButton, bool> EditorButtonPredicate { get; set; }

        internal void SetupRepositoryButtonEdit(RepositoryItemButtonEdit repositoryItem, Func<EditorButton, bool> predicate = null)
        {
            // Detaching from the previous item first keeps one helper from reacting to two
            // repository items at once.
            if (RepositoryItem != null)
                RepositoryItem.PropertiesChanged -= RepositoryItemDateTimeEdit_PropertiesChanged;

            repositoryItem.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            repositoryItem.PropertiesChanged += RepositoryItemDateTimeEdit_PropertiesChanged;
            RepositoryItem = repositoryItem;

            EditorButtonPredicate = predicate;
        }

        internal void ExecuteDispose()
        {
            if (RepositoryItem != null)
            {
                RepositoryItem.PropertiesChanged -= RepositoryItemDateTimeEdit_PropertiesChanged;
                RepositoryItem = null;
            }

            EditorButtonPredicate = null;
        }

        private void RepositoryItemDateTimeEdit_PropertiesChanged(object sender, EventArgs e)
        {
            if (sender is RepositoryItemButtonEdit dateEditRep)
            {
                if (!LastReadOnlyHandledState.HasValue || LastReadOnlyHandledState.Value != dateEditRep.ReadOnly)
                {
                    LastReadOnlyHandledState = dateEditRep.ReadOnly;

                    foreach (var button in dateEditRep.Buttons.OfType<EditorButton>().Where(x => EditorButtonPredicate == null || EditorButtonPredicate(x)))
                    {
                        // Only buttons whose Enabled equals ReadOnly are out of step. For example,
                        // with ReadOnly true, an enabled button becomes disabled and hidden. A
                        // button that is already disabled is skipped, so its Visible value stays
                        // as it was.
                        if (button.Enabled == dateEditRep.ReadOnly)
                        {
                            button.Enabled = !dateEditRep.ReadOnly;
                            button.Visible = !dateEditRep.ReadOnly;
                        }
                    }
                }
            }
        }
    }
}
