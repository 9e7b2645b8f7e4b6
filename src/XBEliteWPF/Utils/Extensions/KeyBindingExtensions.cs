/*
 * Copies an ObservableCollection of associated controller buttons into a new List, so callers get
 * a list that is separate from the observable one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel;

namespace XBEliteWPF.Utils.Extensions;

public static class KeyBindingExtensions
{
    public static List<AssociatedControllerButton> Convert(this ObservableCollection<AssociatedControllerButton> collection)
    {
        var list = new List<AssociatedControllerButton>();
        foreach (var item in collection)
        {
            list.Add(item);
        }

        return list;
    }
}
