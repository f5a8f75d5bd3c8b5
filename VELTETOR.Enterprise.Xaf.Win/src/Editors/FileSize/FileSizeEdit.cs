/*
 * Shows a byte count as readable text with a one-letter binary postfix, while keeping the numeric
 * size in ActualValue. Every displayed value goes through FormatEditValue, which converts it to a
 * size and then to text. ChangeActualValue sets the number and the shown text together. When the
 * editor is in a detail view, parsing typed text updates ActualValue and hands the raw byte count
 * back as the parsed value.
 */
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using VELTETOR.Utils.Binary;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.FileSize
{
    //REF:https://www.devexpress.com/Support/Center/Question/Details/A2619
    //REF:https://www.devexpress.com/Support/Center/Question/Details/A2666
    public class FileSizeEdit : StringEdit
    {
        public static BinaryByteSize ConvertToSize(object obj)
        {
            // A null value becomes a zero-byte size, so null is never passed to FromObject.
            return obj is not null ? BinaryByteSize.FromObject(obj, BinarySizeOverflowMode.Undefined, true) : BinaryByteSize.FromBytes(0);
        }

        public BinaryByteSize ActualValue { get; internal set; }
        internal bool IsInDetailView { get; set; }
        public override string EditorTypeName => "FileSizeEditRepositoryItem";

        public object GridEditingObject { get; set; }

        public long LongControlValue
        {
            get => ActualValue.Bytes;
            set => ChangeActualValue(value);
        }

        public FileSizeEdit() : base()
        {
            FormatEditValue += new ConvertEditValueEventHandler(FileSizeEdit_FormatEditValue);
        }

        private void FileSizeEdit_FormatEditValue(object sender, ConvertEditValueEventArgs e)
        {
            var size = ConvertToSize(e.Value);
            e.Value = size.ToString(BinaryPostfix.OneLetter);
        }

        internal void ChangeActualValue(long value)
        {
            ActualValue = BinaryByteSize.FromBytes(value);
            // The lock and unlock calls wrap the EditValue assignment so that setting the value in
            // code doesn't raise the usual edit-value-changed handling. The two calls must stay
            // paired.
            LockEditValueChanged();
            EditValue = ActualValue.ToString(BinaryPostfix.OneLetter);
            UnLockEditValueChanged();
        }

        protected override object ExtractParsedValue(ConvertEditValueEventArgs e)
        {
            // Only a detail view replaces the parsed text with the byte count and refreshes
            // ActualValue. Everywhere else the base parsing is used and ActualValue is left as it
            // was.
            if (IsInDetailView)
            {
                ActualValue = ConvertToSize(e.Value);
                e.Value = ActualValue.Bytes;
                return e.Value;
            }

            return base.ExtractParsedValue(e);
        }
    }
}
