/*
 * Holds four unsigned gyro tuning values as bindable, JSON-serialized properties with opt-out
 * member serialization. Each setter that changes a value re-queries ResetToDefaultCommand, whose
 * can-execute predicate compares the current values with the defaults written by Clear. The
 * constructor calls Clear, so a new instance starts at those defaults. CopyTo pushes values into
 * another instance through its setters, so the target's notifications and reset command stay
 * current.
 */
using Newtonsoft.Json;
using XBEliteWPF.ViewModels.Base;
using JalraLia.NET.Common.Utils.Clases;

namespace XBEliteWPF.Infrastructure;

[JsonObject(MemberSerialization.OptOut)]
public class VirtualGyroSettings:ZBindable
{
    /// <summary>
    /// Reference to the owning device settings, passed to the constructor and possibly null;
    /// nothing else in this class reads it.
    /// </summary>
    public VirtualDeviceSettings VirtualDeviceSettings;

    #region Acceleration

    private uint _acceleration;

    [JsonProperty("Acceleration")]
    public uint Acceleration
    {
        get => _acceleration;
        set
        {
            // The reset button is refreshed only when SetProperty reports an actual change, so
            // assigning the same value does no extra work.
            if (SetProperty(ref _acceleration, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }
    #endregion

    #region Initial Deflection

    private uint _initialDeflection;

    [JsonProperty("InitialDeflection")]
    public uint InitialDeflection
    {
        get => _initialDeflection;
        set
        {
            if (SetProperty(ref _initialDeflection, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }
    #endregion

    #region Max Deflection

    private uint _maxDeflection;

    [JsonProperty("MaxDeflection")]
    public uint MaxDeflection
    {
        get => _maxDeflection;
        set
        {
            if (SetProperty(ref _maxDeflection, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }
    #endregion

    #region Multiplier X

    private uint _multiplierX;

    [JsonProperty("MultiplierX")]
    public uint MultiplierX
    {
        get => _multiplierX;
        set
        {
            if (SetProperty(ref _multiplierX, value))
                ResetToDefaultCommand.RaiseCanExecuteChanged();
        }
    }

    #endregion

    public VirtualGyroSettings(int shiftIndex, VirtualDeviceSettings main = null)
    {
        _shiftIndex = shiftIndex;
        VirtualDeviceSettings = main;
        // Goes through the setters, so the first assignment lazily creates ResetToDefaultCommand.
        Clear();
    }

    public void Clear()
    {
        Acceleration = 0;
        InitialDeflection = 1;
        MaxDeflection = 50;
        MultiplierX = 300;
    }

    /// <summary>
    /// The literals must stay in step with Clear. For example, MaxDeflection 60 returns true, which
    /// enables the reset command.
    /// </summary>
    public bool IsVirtualGyroSettingsNonDefault()
    {
        if (_acceleration != 0 || InitialDeflection != 1 || MaxDeflection != 50 || MultiplierX != 300)
        {
            return true;
        }

        return false;
    }


    #region ShiftIndex (for layout only)

    private int _shiftIndex ;

    #endregion

    public void CopyTo(VirtualGyroSettings item)
    {
        // The private field of the target can be written directly because both objects are the
        // same class.
        item._shiftIndex = _shiftIndex;
        item.Acceleration = _acceleration;
        item.InitialDeflection = _initialDeflection;
        item.MaxDeflection = _maxDeflection;
        item.MultiplierX = _multiplierX;
    }

    #region ResetToDefaultCommand

    private DSDelegateCommand _resetToDefaultCommand;
    public DSDelegateCommand ResetToDefaultCommand
    {
        get
        {
            // Created on first access, which happens during the constructor's Clear at the latest.
            return _resetToDefaultCommand ??
                   (_resetToDefaultCommand = new DSDelegateCommand(ResetToDefault, ResetToDefaultCanExecute));
        }
    }

    private bool ResetToDefaultCanExecute(object obj) => IsVirtualGyroSettingsNonDefault();

    public void ResetToDefault(object obj)
    {
        Clear();
    }

    #endregion
}
