/*
 * A token editor in manual mode. It filters typed characters and accepts each non-blank
 * description that is not already a token, using the text itself as the token value. Up to 20
 * tokens are allowed. OnKeyPress first lowercases letters when UseLowerCaseLetters is set. A key
 * is passed on if it is an enabled letter or digit, or a special or custom character, while the
 * current text is below TokenMaxLenght, or if it is whitespace or a control key. A '|' and any
 * excluded character are never passed on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.TokenEditor
{
    public class ElrivioTokenEdit : TokenEdit
    {
        public bool UseLowerCaseLetters { get; set; } = true;

        public bool EnableLetters { get; set; } = true;

        public bool EnableDigits { get; set; } = true;

        [DefaultValue(98)]
        public int TokenMaxLenght { get; set; } = 98;

        /// <summary>
        /// Filled in the constructor; the set stays mutable, so callers may add or remove
        /// characters.
        /// </summary>
        public HashSet<char> SpecialCharacters { get; } = new HashSet<char>();

        public HashSet<char> CustomCharacters { get; } = new HashSet<char>();

        /// <summary>
        /// Checked before the letter, digit and special sets, so an excluded character is rejected
        /// even if another set allows it. When lowercasing is on, a letter must be listed in
        /// lowercase to match.
        /// </summary>
        public HashSet<char> ExcludedCharacters { get; } = new HashSet<char>();

        public ElrivioTokenEdit()
        {
            Properties.EditMode = TokenEditMode.Manual;
            Properties.EditValueType = TokenEditValueType.Default;
            Properties.MaxTokenCount = 20;
            // Replaces the default separators with the normal space and the punctuation, thin and
            // figure spaces.
            Properties.Separators.Clear();
            Properties.Separators.Add(" ");
            Properties.Separators.Add("\u2008");
            Properties.Separators.Add("\u2009");
            Properties.Separators.Add("\u2007");
            Properties.ShowDropDownOnClick = DefaultBoolean.True;
            Properties.ClearCheckStatesOnLostFocus = DefaultBoolean.True;
            SpecialCharacters.Add('_');
            SpecialCharacters.Add('-');
            SpecialCharacters.Add('\\');
            SpecialCharacters.Add('!');
            SpecialCharacters.Add('@');
            SpecialCharacters.Add('#');
            SpecialCharacters.Add('$');
            SpecialCharacters.Add('&');
            SpecialCharacters.Add('(');
            SpecialCharacters.Add(')');
            SpecialCharacters.Add('%');
            Properties.ValidateToken += TokenEdit_ValidateToken;
            Properties.EditValueChanged += Properties_EditValueChanged;
            Properties.Validating += Properties_Validating;
            Properties.CustomDisplayText += Properties_CustomDisplayText;
            UpdateForeColors();
        }

        private void Properties_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
        {
            // Only a null edit value, or a string edit value that is empty or whitespace, reaches
            // the read-only check. Any other value, including non-string values, keeps its display
            // text; for example, in a read-only editor a value of "  " is displayed as empty.
            if (EditValue != null)
            {
                string editValueStr = EditValue as string;
                if (editValueStr == null || !string.IsNullOrWhiteSpace(editValueStr))
                {
                    return;
                }
            }

            if (Properties.ReadOnly || !Properties.Editable)
            {
                e.DisplayText = string.Empty;
            }

            return;
        }

        private void Properties_Validating(object sender, CancelEventArgs e)
        {
            UpdateForeColors();
        }

        private void Properties_EditValueChanged(object sender, EventArgs e)
        {
            UpdateForeColors();
        }

        private void UpdateForeColors()
        {

        }

        private void TokenEdit_ValidateToken(object sender, TokenEditValidateTokenEventArgs e)
        {
            string tokenValue = StringUtils.TrimToNull(e.Description);
            // Duplicates are compared by description; for example, if a token described "red"
            // exists, entering "red" again is not validated. A rejected token leaves IsValid as it
            // was.
            if (!string.IsNullOrWhiteSpace(tokenValue) && !Properties.Tokens.Any((i) => i.Description == tokenValue))
            {
                e.Value = tokenValue;
                e.IsValid = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposing)
            {
                Properties.ValidateToken -= TokenEdit_ValidateToken;
            }

            base.Dispose(disposing);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            bool handled = false;
            // Lowercasing runs before every other check, so the excluded, special and custom sets
            // all see the lowered character.
            if (char.IsLetter(e.KeyChar) && UseLowerCaseLetters)
            {
                e.KeyChar = char.ToLower(e.KeyChar);
            }

            if (e.KeyChar == '|')
            {
                return;
            }

            if (ExcludedCharacters.Contains(e.KeyChar))
            {
                return;
            }

            if (char.IsLetter(e.KeyChar))
            {
                if (EnableLetters)
                {
                    // The length limit applies only to letters, digits and special or custom
                    // characters. Whitespace and control keys such as Backspace pass even at the
                    // limit, so the user can still separate or delete. Keys that leave handled
                    // false never reach base.OnKeyPress.
                    handled = !IsMaxSize();
                }
            }
            else if (char.IsDigit(e.KeyChar))
            {
                if (EnableDigits)
                {
                    handled = !IsMaxSize();
                }
            }
            else if (SpecialCharacters.Contains(e.KeyChar) || CustomCharacters.Contains(e.KeyChar))
            {
                handled = !IsMaxSize();
            }
            else if (char.IsWhiteSpace(e.KeyChar) || char.IsControl(e.KeyChar))
            {
                handled = true;
            }

            if (handled)
            {
                base.OnKeyPress(e);
            }
        }

        private bool IsMaxSize()
        {
            // Measures the text being typed in the edit controller, not the tokens already added.
            // A null or whitespace text never counts as full; with the default of 98, a
            // 98-character text blocks further letters.
            var controller = (TextEditController.ITextEditControllerOwner)this;
            if (controller is not null)
            {
                string text = controller.EditController?.Text;
                if (!string.IsNullOrWhiteSpace(text) && text.Length >= TokenMaxLenght)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
