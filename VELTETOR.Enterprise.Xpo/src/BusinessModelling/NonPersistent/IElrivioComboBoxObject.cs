/*
 * Combo box contract: GetItems supplies the choices, SelectedItem is both readable and settable,
 * and a PropertyChanged event is declared directly on the interface for change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling.NonPersistent
{
    public interface IElrivioComboBoxObject
    {
        event PropertyChangedEventHandler PropertyChanged;
        IElrivioComboBoxItemObject SelectedItem { get; set; }
        IEnumerable<IElrivioComboBoxItemObject> GetItems();
    }
}
