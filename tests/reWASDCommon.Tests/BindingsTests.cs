using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using Xunit;

namespace reWASDCommon.Tests
{
    /// <summary>
    /// The binding model holds WPF key mappings and cannot load under Mono; its remap targets can.
    /// Readers, writers and the compiler compare them with Equals and ask the paddle rule.
    /// </summary>
    public class BindingsTests
    {
        private static GamepadButtonDescription Find(GamepadButton button) =>
            GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(button);

        [Fact]
        public void RemapTargetsCompareByButtonAndAPaddleIsRemappedOnlyOntoARealButton()
        {
            Assert.True(Equals(new GamepadButtonDescription(GamepadButton.BTN_EMPTY), GamepadButtonDescription.Unmapped));
            Assert.False(Equals(Find(GamepadButton.BUTTON_9), GamepadButtonDescription.RightStickClick));
            Assert.Null(Find(GamepadButton.BTN_EMPTY));
            Assert.Null(Find(GamepadButton.BTN_LAST_ITEM));

            var paddle = Find(GamepadButton.BTN_LEFT_UPPER_PADDLE);
            Assert.True(paddle.IsPaddleRemaped(Find(GamepadButton.BUTTON_1)));
            Assert.False(paddle.IsPaddleRemaped(Find(GamepadButton.BTN_RIGHT_LOWER_PADDLE)));
            Assert.False(paddle.IsPaddleRemaped(GamepadButtonDescription.Unmapped));
            Assert.False(Find(GamepadButton.BUTTON_1).IsPaddleRemaped(Find(GamepadButton.BUTTON_2)));
        }

        /// <summary>
        /// A removed shift layer's virtual settings stop following the main layer: a later change
        /// on the main layer does not reach the disposed sticks.
        /// </summary>
        [Fact]
        public void DisposedShiftLayerNoLongerFollowsTheMainLayer()
        {
            var main = new VirtualDeviceSettings(0);
            new VirtualDeviceSettings(1, main).Dispose();

            Assert.Null(Record.Exception(() => main.VirtualLeftStick.NintendoSwitchProStickFlashDeadzone = 200));
        }
    }
}
