using System.Windows.Media;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// One mark of the short form of a macro that the overlay draws: an icon, a text, or both.
    /// Only the kind and the text are written to JSON, not the drawing.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class BaseMacroAnnotation
    {
        [JsonProperty("MacroAnnotationType")]
        public abstract MacroAnnotationType MacroAnnotationType { get; }

        public virtual Drawing Icon => null;

        [JsonProperty("Description")]
        public virtual string Description => null;

        public bool IsKeyAnnotation => MacroAnnotationType == MacroAnnotationType.Key;

        public bool IsGamepadAnnotation => MacroAnnotationType == MacroAnnotationType.Gamepad;

        public bool IsPauseAnnotation => MacroAnnotationType == MacroAnnotationType.Pause;

        public bool IsBreakAnnotation => MacroAnnotationType == MacroAnnotationType.Break;

        public bool IsSeparatorAnnotation => MacroAnnotationType == MacroAnnotationType.Separator;

        public bool IsPlusAnnotation => MacroAnnotationType == MacroAnnotationType.Plus;

        public bool IsParenthesesOpenAnnotation => MacroAnnotationType == MacroAnnotationType.ParenthesesOpen;

        public bool IsRepeatAnnotation => MacroAnnotationType == MacroAnnotationType.Repeat;
    }
}
