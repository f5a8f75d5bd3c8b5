/*
 * Edits a long property that holds a byte count as text with size suffixes, using a FileSizeEdit
 * control and its repository item. The constructor installs a regex edit mask and binds the
 * control through LongControlValue. Reading a value pushes the stored byte count into the control.
 * Parsing converts between text and bytes depending on what the editor currently holds. Display
 * text is always formatted with IEC postfixes. The repository item reports every editor it
 * creates, so FileSizeEdit tracks the editor in use and is cleared when that editor is disposed.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Xpo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Xaf.Win.Editors.FileSize;
using VELTETOR.Utils.Binary;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    /// <summary>
    /// PropertyEditor für einen als Long gemappten Datentyp, der den String in eine FileSize oder umgekehrt konvertiert.
    /// </summary>
    [PropertyEditor(typeof(long), "ELRIVIO FileSizePropertyEditor", false)]
    public class FileSizeEditPropertyEditor : DXPropertyEditor
    {
        private FileSizeEdit FileSizeEdit { get; set; }

        public FileSizeEditPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
        {
            FileSizeEditRepositoryItem.Register();

            // Suffix letters accepted in either case, joined as regex alternatives.
            string postfixAll = "b|B|k|K|m|M|g|G|t|T|p|P";
            string validationPolicy = "[-]?";

            EditMaskType = EditMaskType.RegEx;
            // Example: "1,5 G" matches. "1,5" fills the first group, and " G" fills one repetition
            // of the second group: a space, no digits, then a suffix. "-10M" matches through the
            // optional minus sign.
            EditMask = $@"([ ]*{validationPolicy}\d*[,]?\d*({postfixAll})*){{0,1}}([ ]\d*[,]?\d*({postfixAll})*)*"; //1 Postfix Positiv, 2..n Postfix optional
            ImmediatePostData = false;

            // The control exchanges its value as a long through this property rather than as edit
            // text.
            ControlBindingProperty = nameof(FileSizeEdit.LongControlValue);
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);

            ((item as RepositoryItemStringEdit)!)?.Init(EditMask, EditMaskType);
        }

        protected override object CreateControlCore()
        {
            FileSizeEdit = new FileSizeEdit { IsInDetailView = true };

            return FileSizeEdit;
        }

        protected override void ReadValueCore()
        {
            if (CurrentObject != null && MemberInfo != null && FileSizeEdit != null)
            {
                // A null or non-long value becomes 0 bytes.
                long byteSize = MemberInfo.GetValue(CurrentObject) as long? ?? 0;

                FileSizeEdit.ChangeActualValue(byteSize);
            }

            base.ReadValueCore();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            FileSizeEditRepositoryItem item = new FileSizeEditRepositoryItem();
            item.EditorCreated += Item_EditorCreated;

            // The local handler detaches itself and the other three handlers when the item is
            // disposed.
            item.Disposed += disposedHandler;

            item.CustomDisplayText += Item_CustomDisplayText;
            item.ParseEditValue += Item_ParseEditValue;

            void disposedHandler(object innerSender, EventArgs innerArgs)
            {
                (innerSender as FileSizeEditRepositoryItem)!.Disposed -= disposedHandler; //Endlosschleife (irgendwie) - Ich verstehe nicht warum, muss aber gemacht werden

                (innerSender as FileSizeEditRepositoryItem)!.ParseEditValue -= Item_ParseEditValue;
                (innerSender as FileSizeEditRepositoryItem)!.CustomDisplayText -= Item_CustomDisplayText;
                (innerSender as FileSizeEditRepositoryItem)!.EditorCreated -= Item_EditorCreated;
            }

            return item;

        }

        /// <summary>
        /// The branch depends on the tracked editor's current EditValue. If it holds a string,
        /// string input is converted to a byte count. If it holds neither a string nor a long, long
        /// input is converted to IEC text. If it holds a long, nothing is handled and default
        /// parsing applies.
        /// </summary>
        private void Item_ParseEditValue(object? sender, ConvertEditValueEventArgs e)
        {
            if (FileSizeEdit?.EditValue is string)
            {
                if (e.Value is string stringValue)
                {
                    BinaryByteSize byteSize = FileSizeEdit.ConvertToSize(stringValue);
                    e.Value = byteSize.Bytes;
                    e.Handled = true;
                }
            }
            else if (FileSizeEdit != null && FileSizeEdit.EditValue is not long)
            {
                if (e.Value is long longValue)
                {
                    BinaryByteSize byteSize = FileSizeEdit.ConvertToSize(longValue);
                    e.Value = byteSize.ToString(BinaryPostfix.IEC);
                    e.Handled = true;
                }
            }
        }

        private void Item_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            // Whatever value arrives is run through ConvertToSize, so the text always shows IEC
            // postfixes.
            BinaryByteSize byteSize = FileSizeEdit.ConvertToSize(e.Value);

            e.DisplayText = byteSize.ToString(BinaryPostfix.IEC);
        }

        private void Item_EditorCreated(object? sender, FileSizeEdit editor)
        {
            // Each newly created editor replaces the tracked one.
            FileSizeEdit = editor;

            editor.Disposed += Editor_Disposed;

            void Editor_Disposed(object? disposedSender, EventArgs e)
            {
                (disposedSender as FileSizeEdit)!.Disposed -= Editor_Disposed;
                // Clears only when the disposed editor is still the tracked one, so a newer editor
                // is not dropped.
                if (ReferenceEquals(FileSizeEdit, disposedSender))
                    FileSizeEdit = null;
            }

        }
    }
}
