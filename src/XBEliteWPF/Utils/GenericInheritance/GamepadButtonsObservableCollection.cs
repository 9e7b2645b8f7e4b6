/*
 * Observable collection of gamepad buttons under its own concrete type; it adds no behavior, and
 * the second constructor fills it from an initial sequence.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.GenericInheritance
{
    public class GamepadButtonsObservableCollection : System.Collections.ObjectModel.ObservableCollection<GamepadButton>
    {
        public GamepadButtonsObservableCollection()
        {
        }

        public GamepadButtonsObservableCollection(IEnumerable<GamepadButton> addRange) : base(addRange)
        {
        }
    }
}
