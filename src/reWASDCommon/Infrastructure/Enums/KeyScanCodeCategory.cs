using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
///     Класс категорий скан-кодов
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum KeyScanCodeCategory
{
    /// <summary>
    /// Empty is 0, so an unset category reads as Empty. Saved by name, so renaming a member breaks
    /// stored data.
    /// </summary>
    Empty, //пустая категория
    GuiReserved, //категория системных клавиш, таких как Win
    KeyboardStandart, //категория основной клавиатуры
    KeyboardConsumer, //категория подключенных к клавиатуре клавиш консьюмера
    KeyboardSystem, //категория подключенных к клавиатуре клавиш системных функций
    MouseDigital, //категория цифровых клавиш мыши
    MouseAnalog, //категория осей перемещения мыши
    Gamepad, //категория кнопок и осей геймпада
    VirtualGamepad //категория кнопок и осей виртуального геймпада
}
