using System;
using System.Linq;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using reWASDCommon.Infrastructure.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Utils.Wrappers;
using XBEliteWPF.ViewModels.Base;

namespace XBEliteWPF.Infrastructure;

/// <summary>
/// With OptOut every public member is serialized unless marked otherwise, including
/// MainVirtualStickSettings and the read-only Label.
/// </summary>
[JsonObject(MemberSerialization.OptOut)]
public class VirtualStickSettings : ZBindable
{
    public VirtualDeviceSettings MainVirtualStickSettings;
    public event EventHandler OnResetSettings;
    
    #region Stick

    /// <summary>
    /// Stick Type
    /// </summary>
    [JsonProperty("Stick")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Stick Stick { get; set; }

    #endregion

    #region Squared

    private bool _isSquared;

    /// <summary>
    /// Squared
    /// </summary>
    [JsonProperty("IsSquared")]
    public bool IsSquared
    {
        get => _isSquared;
        set
        {
            // The early return matters. Setting the same value again would otherwise overwrite the
            // stashed square settings with the empty ones.
            if (_isSquared == value) return;
            _isSquared = value;
            // Turning squaring on restores the curve saved when it was last turned off. Turning it
            // off stashes the current curve first and then installs the empty one, so this order
            // must be kept.
            if (value)
                SetSquareSettings(_oldSquareSettings);
            else
            {
                _oldSquareSettings = SquareSettings;
                SetSquareSettings(CreateEmptySquareSettings());
            }

            ResetToDefaultCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(nameof(IsSquared));
        }
    }

    #endregion
    
    #region Square Settings

    private JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE _squareSettings;
    private JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE _oldSquareSettings;

    /// <summary>
    /// Square Settings
    /// </summary>
    [JsonProperty("SquareSettings")]
    public JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE SquareSettings
    {
        // Never returns null. Created on first read when nothing was assigned or deserialized.
        get => _squareSettings ?? (_squareSettings = CreateEmptySquareSettings());
        set => _squareSettings = value;
    }

    public void SetSquareSettings(JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE squareSettings)
    {
        _squareSettings = squareSettings;
        ResetToDefaultCommand.RaiseCanExecuteChanged();
        OnPropertyChanged(nameof(SquareSettings));
    }

    #endregion

    #region IsRadial

    private bool _isRadial;

    /// <summary>
    ///     Toggles linear/radial stick scaling mode. When in linear mode (is_radial = false),
    ///     X and Y axes are scaled separately using X/Y acceleration and X/Y initial_deflection.
    ///     Keep in mind that if is_radial=false, typical mouse input will result in less noticeable X
    ///     deflections than Y deflections, due to the typical high mouse sensitivity on the Y axis,
    ///     but lower mouse sensitivity on the X axis. When is_radial = true the X and Y axes are scaled
    ///     by the same power using acceleration and initial_deflection (X and Y versions of which are
    ///     still sent to the driver, but are expected to be the same as their non-axis-specific twin)
    /// </summary>
    [JsonProperty("IsRadial")]
    public bool IsRadial
    {
        get => _isRadial;
        set
        {
            // Switching to radial copies every X value onto its Y twin so both axes start equal.
            // Switching back to linear leaves the Y values as they are.
            if (SetProperty(ref _isRadial, value))
            {
                if (value)
                {
                    InitialDeflectionY = InitialDeflection;
                    MaxDeflectionY = MaxDeflection;
                    InitialSpeedY = InitialSpeed;
                    AccelerationY = Acceleration;
                    MultiplierY = MultiplierX;
                }

                ResetToDefaultCommand.RaiseCanExecuteChanged();
            }
        }
    }

    #endregion

    #region Initial Deflection

    private uint _initialDeflection;

    /// <summary>
    ///     initial_deflection - software mouse sensitivity setting. On the driver side stick has
    ///     instant velocity calculated from software mouse velocity and current stick accelerations.
    ///     If movement profile results in bigger velocity than initial_deflection, this value will be
    ///     used instead of movement profile velocity. If movement profile results in smaller velocity
    ///     than initial_deflection, initial_deflection will be ignored.
    ///     Value range: [0 – XINPUT_MAXU32COORD]
    /// </summary>
    [JsonProperty("InitialDeflection")]
    public uint InitialDeflection
    {
        get => _initialDeflection;
        set
        {
            if (SetProperty(ref _initialDeflection, value))
            {
                // In radial mode each X setter mirrors into its Y twin. The same pattern follows
                // for MaxDeflection, InitialSpeed, Acceleration and MultiplierX.
                if (IsRadial) InitialDeflectionY = value;
                ResetToDefaultCommand.RaiseCanExecuteChanged();
            }
        }
    }

    #endregion

    #region InitialDeflectionY

    private uint _initialDeflectionY;

    /// <summary>
    ///     Same as InitialDeflection, but for vertical axis (Seen in Stick > Details only)
    /// </summary>
    [JsonProperty("InitialDeflectionY")]
    public uint InitialDeflectionY
    {
        get => _initialDeflectionY;
        set
        {
            if (SetProperty(ref _initialDeflectionY, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }

    #endregion

    #region Max Deflection

    private uint _maxDeflection;

    /// <summary>
    ///     maximum horizontal(or vertical if smoothing is true) stick deflection. Setting
    ///     this higher than 32768 may result in negative or otherwise impredictable values reported
    ///     to XInput due to uint16 overflow
    /// </summary>
    [JsonProperty("MaxDeflection")]
    public uint MaxDeflection
    {
        get => _maxDeflection;
        set
        {
            if (SetProperty(ref _maxDeflection, value))
            {
                if (IsRadial) MaxDeflectionY = value;
                ResetToDefaultCommand.RaiseCanExecuteChanged();
            }
        }
    }

    #endregion

    #region MaxDeflectionY

    /// <summary>
    ///     Same as MaxDeflection, but for vertical axis (Seen in Stick > Details only)
    /// </summary>
    [JsonProperty("MaxDeflectionY")]
    public uint MaxDeflectionY
    {
        get => _maxDeflection;
        set
        {
            if (SetProperty(ref _maxDeflection, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }

    #endregion

    #region InitialSpeed

    private uint _initialSpeed;

    /// <summary>
    ///     initial_speed - deflection recalculation speed for horizontal axis (value can be [0 -
    ///     XINPUT_MAXU32COORD])
    /// </summary>
    [JsonProperty("InitialSpeed")]
    public uint InitialSpeed
    {
        get => _initialSpeed;
        set
        {
            if (SetProperty(ref _initialSpeed, value))
            {
                if (IsRadial) InitialSpeedY = value;
                ResetToDefaultCommand.RaiseCanExecuteChanged();
            }
        }
    }

    #endregion

    #region InitialSpeedY

    private uint _initialSpeedY;

    /// <summary>
    ///     Same as InitialSpeed, but for vertical axis (Seen in Details only)
    /// </summary>
    [JsonProperty("InitialSpeedY")]
    public uint InitialSpeedY
    {
        get => _initialSpeedY;
        set
        {
            if (SetProperty(ref _initialSpeedY, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }

    #endregion
    
    #region Acceleration

    private uint _acceleration;

    /// <summary>
    ///     acceleration - horizontal axis stick deflection acceleration (value can be [0 -
    ///     XINPUT_MAXU32COORD])
    /// </summary>
    [JsonProperty("Acceleration")]
    public uint Acceleration
    {
        get => _acceleration;
        set
        {
            if (SetProperty(ref _acceleration, value))
            {
                if (IsRadial) AccelerationY = value;
                ResetToDefaultCommand.RaiseCanExecuteChanged();
            }
        }
    }

    #endregion

    #region AccelerationY

    private uint _accelerationY;

    /// <summary>
    ///     Same as Acceleration, but for vertical axis (Seen in Stick > Details only)
    /// </summary>
    [JsonProperty("AccelerationY")]
    public uint AccelerationY
    {
        get => _accelerationY;
        set
        {
            if (SetProperty(ref _accelerationY, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }

    #endregion
    
    #region Multiplier X

    private uint _multiplierX;

    /// <summary>
    ///     multi_x - horizontal stick deflection multiplier (value can be [1 – 500]). Can be used
    ///     to slow down or speed up stick turn while maintaining positional mapping to absolute
    ///     deflection. 100 stands for no loss of resolution (you can deflect a stick 32768 by mouse
    ///     movements), 500 stands for 500% speedup (reaching 32768 is quite easy, but 100 movements
    ///     only moved stick 6,500. Lowering below 100 will decrease stick deflection without changing
    ///     resolution because deflection will need more movements to complete
    /// </summary>
    [JsonProperty("MultiplierX")]
    public uint MultiplierX
    {
        get => _multiplierX;
        set
        {
            if (SetProperty(ref _multiplierX, value))
            {
                if (IsRadial) MultiplierY = value;
                ResetToDefaultCommand.RaiseCanExecuteChanged();
            }
        }
    }

    #endregion

    #region Multiplier Y

    private uint _multiplierY;

    /// <summary>
    ///     Same as MultiplierX, but for vertical axis (Seen in Stick > Details only)
    /// </summary>
    [JsonProperty("MultiplierY")]
    public uint MultiplierY
    {
        get => _multiplierY;
        set
        {
            if (SetProperty(ref _multiplierY, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }

    #endregion

    #region NintendoSwitchProStickFlashDeadzone

    private ushort _nintendoSwitchProStickFlashDeadzone;

    [JsonProperty("NintendoSwitchProStickFlashDeadzone")]
    public ushort NintendoSwitchProStickFlashDeadzone
    {
        get => _nintendoSwitchProStickFlashDeadzone;
        set => SetProperty(ref _nintendoSwitchProStickFlashDeadzone, value);
    }

    #endregion

    #region Label

    /// <summary>
    /// Label
    /// </summary>
    [JsonProperty("Label")]
    public string Label => DTLocalization.GetString(Stick == Stick.Left ? 11268 : 11269);

    #endregion

    public VirtualStickSettings(Stick stick, int shiftIndex, VirtualDeviceSettings main = null)
    {
        Stick = stick;
        _shiftIndex = shiftIndex;
        MainVirtualStickSettings = main;
        _oldSquareSettings = CreateDefaultSquareSettings();
        Clear();
        // Settings for a non-zero shift index inherit the flash deadzone from the main settings'
        // left stick rather than keeping the default of 150.
        if (MainVirtualStickSettings != null && shiftIndex != 0)
            NintendoSwitchProStickFlashDeadzone =
                MainVirtualStickSettings.VirtualLeftStick.NintendoSwitchProStickFlashDeadzone;
        // The label text depends on the current language, so bindings are told to re-read it
        // whenever the language changes.
        TranslationManager.Instance.LanguageChanged += (s, e) =>
        {
            OnPropertyChanged(nameof(Label));
        };
    }

    private JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE CreateDefaultSquareSettings()
    {
        // Default curve that squaring restores the first time it is enabled.
        return new ThumbstickSensitivity("", null, 8300, 15700, 17700, 15700, 25920, 22282, 32768, 22282, false).Deflection;
    }

    private JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE CreateEmptySquareSettings()
    {
        // Flat curve with zero NewValues. IsVirtualStickSettingsNonDefault treats curves like this
        // as default.
        return new ThumbstickSensitivity("Empty", new Localizable(11620), 0, 0, 12800, 0, 19200, 0, 32768, 0, false).Deflection;
    }

    public void Clear()
    {
        // IsRadial is set first so the X setters below also mirror into Y.
        IsRadial = true;
        InitialDeflection = 7000;
        InitialDeflectionY = 7000;
        MaxDeflection = 32768;
        InitialSpeed = 8;
        InitialSpeedY = 8;
        Acceleration = 1;
        AccelerationY = 1;
        MultiplierX = 1;
        MultiplierY = 1;
        NintendoSwitchProStickFlashDeadzone = 150;
        // Turning squaring off here stashes the current curve into _oldSquareSettings. The last
        // line then overwrites that stash with the default curve, so re-enabling squaring after a
        // reset gives the defaults.
        IsSquared = false;
        SquareSettings = CreateEmptySquareSettings();
        _oldSquareSettings = CreateDefaultSquareSettings();
    }

    /// <summary>
    /// The deadzone is compared only when externalNintendoSwitchPro is true. A squared stick counts
    /// as default only when it has no horizontal point with a non-zero NewValue, and a missing
    /// curve or missing point list also counts as default.
    /// </summary>
    public bool IsVirtualStickSettingsNonDefault(bool externalNintendoSwitchPro = false)
    {
        if (_isRadial == true && _initialDeflection == 7000 && _initialDeflectionY == 7000 &&
            _maxDeflection == 32768 && _initialSpeed == 8 && _initialSpeedY == 8 && _acceleration == 1 &&
            _accelerationY == 1 && _multiplierX == 1 && _multiplierY == 1 &&
            (!externalNintendoSwitchPro || _nintendoSwitchProStickFlashDeadzone == 150) && (!_isSquared ||
                                                                              _squareSettings?.HorizontalPoint?.Any(x =>
                                                                                  x?.NewValue != 0) != true))
        {
            return false;
        }

        return true;
    }

    #region ResetToDefaultCommand

    private DSDelegateCommand _resetToDefaultCommand;
    public DSDelegateCommand ResetToDefaultCommand
    {
        get
        {
            return _resetToDefaultCommand ??
                   (_resetToDefaultCommand = new DSDelegateCommand(ResetToDefault, ResetToDefaultCanExecute));
        }
    }

    /// <summary>
    /// Called without the flag, so the reset button ignores the deadzone.
    /// </summary>
    private bool ResetToDefaultCanExecute(object obj) => IsVirtualStickSettingsNonDefault();

    public void ResetToDefault(object obj)
    {
        Clear();
        // Raised after Clear so listeners see the reset values.
        OnResetSettings?.Invoke(this, EventArgs.Empty);
    }

    #endregion
    
    #region ShiftIndex (for layout only)

    private int _shiftIndex ;

    #endregion

    public void CopyTo(VirtualStickSettings item)
    {
        item.Stick = Stick;
        item._shiftIndex = _shiftIndex;
        // IsRadial is copied before the axis values. In radial mode the X setters mirror into Y,
        // and Y is then overwritten explicitly with the source value.
        item.IsRadial = _isRadial;
        item.InitialDeflection = _initialDeflection;
        item.InitialDeflectionY = _initialDeflectionY;
        item.MaxDeflection = _maxDeflection;
        item.InitialSpeed = _initialSpeed;
        item.InitialSpeedY = _initialSpeedY;
        item.Acceleration = _acceleration;
        item.AccelerationY = _accelerationY;
        item.MultiplierX = _multiplierX;
        item.MultiplierY = _multiplierY;
        item.NintendoSwitchProStickFlashDeadzone = _nintendoSwitchProStickFlashDeadzone;
        // This may swap the target's square settings through the IsSquared setter. The point lists
        // below are then written into whatever settings object the target holds at that moment.
        item.IsSquared = _isSquared;
        // When the source has no curve, the target keeps its own points.
        if (_squareSettings == null) return;
        item.SquareSettings.HorizontalPoint = _squareSettings.HorizontalPoint;
        item.SquareSettings.VerticalPoint = _squareSettings.VerticalPoint;
    }
}
