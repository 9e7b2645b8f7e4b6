/*
 * Holds one adaptive trigger configuration as a preset plus one of two forms of effect data: five
 * named effect bytes or a raw ten-byte array. The IsCustom flag picks which form is live. Flipping
 * IsCustom zeroes the form being abandoned, so only one form carries data at a time.
 * AdaptiveTriggerSettingsNonDefault reads Mode and only the live form, and EqualTo builds on it so
 * that any two all-zero settings compare equal.
 */
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.Infrastructure.KeyBindingsModel;

public class AdaptiveTriggerSettings
{
    public AdaptiveTriggerPreset Preset { get; set; }

    public string Name { get; set; }

    public const int BytesCount = 10;

    private bool _isCustom = false;

    public bool IsInherited => Preset == AdaptiveTriggerPreset.Inherited;

    public bool IsNone => Preset == AdaptiveTriggerPreset.None;

    public bool IsDoNotInherit => Preset == AdaptiveTriggerPreset.DoNotInherit;

    /// <summary>
    /// Only a real change clears anything; setting the current value again keeps all data. Turning
    /// custom on zeroes the five named bytes, and turning it off replaces Bytes with a fresh zeroed
    /// array.
    /// </summary>
    public bool IsCustom
    {
        get => _isCustom;
        set
        {
            if (_isCustom != value)
            {
                _isCustom = value;

                if (_isCustom)
                {
                    ClearNonExpert();
                }
                else
                {
                    ClearExpert();
                }
            }
        }
    }

    byte _mode = 0x00;
    public byte Mode { get => _mode; set => _mode = value; }

    byte _startResistance = 0x00;
    public byte StartResistance { get => _startResistance; set => _startResistance = value; }

    byte _endResistance = 0x00;
    public byte EndResistance { get => _endResistance; set => _endResistance = value; }

    byte _force = 0x00; 
    public byte Force { get => _force; set => _force = value; }

    byte _strength = 0x00;
    public byte Strength { get => _strength; set => _strength = value; }

    byte _frequency = 0x00;
    public byte Frequency { get => _frequency; set => _frequency = value; }

    public byte[] Bytes = new byte[BytesCount];

    public AdaptiveTriggerSettings(AdaptiveTriggerPreset preset = AdaptiveTriggerPreset.None)
    {          
        // Clear sets Preset to None, so the requested preset has to be assigned after it, not
        // before.
        Clear();
        Preset = preset;
        Name = preset.GetDescription();  
    }

    public void Clear()
    {
        Preset = reWASDCommon.Infrastructure.Enums.AdaptiveTriggerPreset.None;     
        Mode = 0x00;             
        ClearExpert();
        ClearNonExpert();
    }

    public void ClearExpert()
    {
        _isCustom = false;
        Bytes = new byte[BytesCount];
    }

    public void ClearNonExpert()
    {
        StartResistance = 0x00;          
        EndResistance = 0x00;          
        Force = 0x00;          
        Strength = 0x00;          
        Frequency = 0x00;          
    }

    /// <summary>
    /// Preset and Name are ignored here. For example, a custom setting with Mode 0 and all Bytes
    /// zero counts as default even if Force is nonzero, because only the live form is checked.
    /// </summary>
    public bool AdaptiveTriggerSettingsNonDefault()
    {
        if (Mode != 0x00)
            return true;

        if (_isCustom)
        {
            return Bytes.Any(item => item != 0x00);
        }
        else
        {
            if (StartResistance != 0x00 || EndResistance != 0x00 || Force != 0x00 || Strength != 0x00 || Frequency != 0x00)
                return true;
        }
        return false;
    }

    public bool EqualTo(AdaptiveTriggerSettings item)
    {           
        if (item == null)
            return !AdaptiveTriggerSettingsNonDefault();         

        // Two default settings are equal even when their Preset or Name differ, and the field
        // comparison below never compares Preset or Name either.
        if (!AdaptiveTriggerSettingsNonDefault() && !item.AdaptiveTriggerSettingsNonDefault())
            return true;
        
        return Mode == item.Mode            
            && StartResistance == item.StartResistance 
            && EndResistance == item.EndResistance 
            && Force == item.Force
            && Strength == item.Strength  
            && Frequency == item.Frequency
            && IsCustom == item.IsCustom
            && Bytes.SequenceEqual(item.Bytes);  
             
    }
}
