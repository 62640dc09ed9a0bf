// Stand-in for the EasyButtons editor plug-in: the [Button] attribute puts an inspector button on a method; here it does nothing.
using System;

namespace EasyButtons {
    public enum ButtonMode { AlwaysEnabled, EnabledInPlayMode, DisabledInPlayMode }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute {
        public ButtonAttribute() { }

        public ButtonAttribute(ButtonMode mode) { }
    }
}
