// Stand-in for Telerik UI for WinForms (not served by any registry here): only what BelvaTra calls.
namespace Telerik.WinControls.Enumerations
{
    public enum ToggleState { Off, On, Indeterminate }
}

namespace Telerik.WinControls.Primitives
{
    using System;
    using Telerik.WinControls.Enumerations;

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(ToggleState toggleState) { ToggleState = toggleState; }
        public ToggleState ToggleState { get; private set; }
    }
}
