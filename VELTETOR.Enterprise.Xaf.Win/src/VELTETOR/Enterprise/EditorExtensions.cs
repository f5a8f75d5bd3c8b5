using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace VELTETOR.Enterprise
{
    public static class EditorExtensions
    {
        /// <summary>
        /// The handlers live on a separate state object, so the editor is reached only through the
        /// event sender.
        /// </summary>
        public static void RegisterSelectTextOnEnter(this TextEdit textEdit)
        {
            // Se seleccionan todos los caracteres al recibir el foco y se mantiene la selección
            // tras el primer click. El estado se guarda en una clase que no hace referencia al editor.
            var selectionState = new TextEditSelectionState
            {
                // indica si se ha entrado en el editor y aún no se ha pulsado con el ratón
                flag = false
            };

            // Enter selects the text, and the first MouseUp afterwards selects it again, because
            // the click that gave focus would otherwise place the caret and clear the selection.
            textEdit.Enter += selectionState.OnEnter;
            // Disposed unhooks all four handlers.
            textEdit.Disposed += selectionState.OnDisposed;
            textEdit.MouseUp += selectionState.OnMouseUp;
            textEdit.Leave += selectionState.OnLeave;
        }

        public static void RegisterSelectTextOnEnter(this RepositoryItemTextEdit textEdit)
        {
            // Se seleccionan todos los caracteres al recibir el foco y se mantiene la selección
            // tras el primer click. El estado se guarda en una clase que no hace referencia al editor.
            var selectionState = new RepositoryItemSelectionState
            {
                // indica si se ha entrado en el editor y aún no se ha pulsado con el ratón
                flag = false
            };

            textEdit.Enter += selectionState.OnEnter;
            textEdit.Disposed += selectionState.OnDisposed;
            textEdit.MouseUp += selectionState.OnMouseUp;
            textEdit.Leave += selectionState.OnLeave;
        }

        internal static void SelectAllText(Object sender)
        {            
            if (sender is TextEdit textEdit && !textEdit.IsDisposed)
            {
                // Posted with BeginInvoke so the selection runs after the focus processing that
                // would reset it has finished.
                textEdit.BeginInvoke(new Action(textEdit.SelectAll));
            }
        }

        internal static void SelectAllRepositoryItemText(Object sender)
        {            
            // Repository items raise their events with the in-place TextEdit as sender, so the
            // same check and selection apply here.
            if (sender is TextEdit textEdit && !textEdit.IsDisposed)
            {
                textEdit.BeginInvoke(new Action(textEdit.SelectAll));
            }
        }

        private sealed class TextEditSelectionState
        {
            public bool flag;

            internal void OnDisposed(object sender, EventArgs e)
            {
                // Remove subscribers, to allow the GC to collect the editor
                TextEdit textEdit = (TextEdit)sender;
                textEdit.Enter -= OnEnter;
                textEdit.Disposed -= OnDisposed;
                textEdit.MouseUp -= OnMouseUp;
                textEdit.Leave -= OnLeave;
            }

            internal void OnEnter(object sender, EventArgs e)
            {
                // Marks that focus arrived and no mouse click has happened yet.
                flag = true;
                SelectAllText(sender);
            }

            internal void OnLeave(object sender, EventArgs e)
            {
                // Resetting on leave stops a later click from reselecting while the editor already
                // has focus.
                flag = false;
            }

            internal void OnMouseUp(object sender, MouseEventArgs e)
            {
                if (flag)
                {
                    SelectAllText(sender);
                    // Cleared so that only the first click after entry selects everything; later
                    // clicks place the caret normally.
                    flag = false;
                }
            }
        }

        private sealed class RepositoryItemSelectionState
        {
            public bool flag;

            internal void OnDisposed(object sender, EventArgs e)
            {
                // Remove subscribers, to allow the GC to collect the repository item
                RepositoryItemTextEdit textEdit = (RepositoryItemTextEdit)sender;
                textEdit.Enter -= OnEnter;
                textEdit.Disposed -= OnDisposed;
                textEdit.MouseUp -= OnMouseUp;
                textEdit.Leave -= OnLeave;
            }

            internal void OnEnter(object sender, EventArgs e)
            {
                // Same entry flag as TextEditSelectionState, applied to the in-place editors
                // created from the repository item.
                flag = true;
                SelectAllRepositoryItemText(sender);
            }

            internal void OnLeave(object sender, EventArgs e)
            {
                flag = false;
            }

            internal void OnMouseUp(object sender, MouseEventArgs e)
            {
                if (flag)
                {
                    SelectAllRepositoryItemText(sender);
                    flag = false;
                }
            }
        }
    }
}
