/*
 * Copies analog-stick and gyro settings from a binding collection into the hardware-device part of
 * a version 3.0 JSON config model, writing only values that differ from their defaults. Each
 * SaveDirectionalGroup helper picks the device's default section or a numbered shift section,
 * looks up the stick element for one StickEnum, and then sets fields on it.
 * WriteStickDeflectionsAndSensitivity drives these helpers, first for the main bindings and then
 * once per shift collection. All helpers share and change the same HardwareDevice, passed by ref.
 * WriteGyroSettings works on its own: it loads the model, finds the device by index and sets the
 * gyro tilt flag.
 */
using System.Collections.Generic;
using JsonSubTypes;
using Newtonsoft.Json;
using reWASDConfigJSON_3_0;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;

namespace reWASDCommon.Infrastructure.JSONModel;

public partial class ConfigJSON_3_0
{

    /// <summary>
    /// Sensitivity counts as changed only when an axis lies in 1..32768 and is not 13573. Both axes
    /// must fail that test for the result to be true. For example, X=13573 and Y=0 gives true, and
    /// nothing is written. X=20000 gives false. X=40000 is out of range, so it counts as default
    /// and is never written.
    /// </summary>
    private bool IsStickSensitivityDefault(BaseDirectionalAnalogGroup directionalGroup)
    {
        if (
            (directionalGroup.XSensitivity > 0 && directionalGroup.XSensitivity <= 32768 &&
             directionalGroup.XSensitivity != 13573)
            ||
            (directionalGroup.YSensitivity > 0 && directionalGroup.YSensitivity <= 32768 &&
             directionalGroup.YSensitivity != 13573))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs its own default check, so a caller may call it without checking first. It returns false
    /// only when the stick lookup gives null. When nothing needs writing it returns true without
    /// touching the device.
    /// </summary>
    private bool SaveDirectionalGroupStickSensitivity(ref HardwareDevice device, BaseDirectionalAnalogGroup directionalGroup,
        StickEnum stickEnum, bool isShift = false, int shiftModificatorNum = 1)
    {
        // isSensitivityDefault
        if (!IsStickSensitivityDefault(directionalGroup))
        {
            StickElement stick;
            // isShift picks the target. False means the device's default section. True means the
            // shift section numbered shiftModificatorNum, which defaults to 1.
            if (!isShift)
            {
                var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);
                stick = JsonGetDeviceHardwareStick(ref defaultSection, stickEnum, true);
            }
            else
            {
                var shiftSection = JsonGetDeviceHardwareShift(ref device, shiftModificatorNum, true);
                stick = JsonGetDeviceHardwareStick(ref shiftSection, stickEnum, true);
            }

            // A missing stick element stops the write, and the caller sees false. No sensitivity
            // field has been changed at this point.
            if (stick == null)
            {
                return false;
            }
            
            // The stick is passed by ref together with the whole group, so FillStickSensivity
            // reads the axis values from the group itself.
            FillStickSensivity(ref stick, directionalGroup);
        }
        
        return true;
    }

    /// <summary>
    /// Rotation counts as changed only when it is nonzero and within -90..90 degrees inclusive. For
    /// example, 45 gives false and is saved. 0, 120 and -91 all give true, so angles outside the
    /// range are dropped, not clamped.
    /// </summary>
    private bool IsStickRotationDefault(BaseDirectionalAnalogGroup directionalGroup)
    {
        if (directionalGroup.Rotation != 0 &&
                 directionalGroup.Rotation >= -90 &&
                 directionalGroup.Rotation <= 90)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Unlike the other helpers, this one takes no shift parameters, so rotation is only ever
    /// written into the default section.
    /// </summary>
    private bool SaveDirectionalGroupStickRotation(ref HardwareDevice device, BaseDirectionalAnalogGroup directionalGroup,
        StickEnum stickEnum)
    {
        // isRotationDefault
        if (!IsStickRotationDefault(directionalGroup))
        {
            var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);

            var stick = JsonGetDeviceHardwareStick(ref defaultSection, stickEnum, true);

            if (stick == null)
            {
                return false;
            }

            // This repeats the range check from IsStickRotationDefault. Stick.Rotation is assigned
            // only for a nonzero angle in -90..90.
            if (directionalGroup.Rotation != 0 &&
                 directionalGroup.Rotation >= -90 &&
                 directionalGroup.Rotation <= 90)
            {
                stick.Rotation = directionalGroup.Rotation;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Deflection uses the group's own Sensitivity object and its IsSensitivityDefault check, not
    /// the X/Y range test. A null Sensitivity skips the write and returns true.
    /// </summary>
    private bool SaveDirectionalGroupStickDeflection(ref HardwareDevice device, BaseDirectionalAnalogGroup directionalGroup,
        StickEnum stickEnum, bool isShift = false, int shiftModificatorNum = 1)
    {
        // isDeflectionDefault
        if (directionalGroup.Sensitivity != null && !directionalGroup.IsSensitivityDefault())
        {
            StickElement stick;
            if (!isShift)
            {
                var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);
                stick = JsonGetDeviceHardwareStick(ref defaultSection, stickEnum, true);
            }
            else
            {
                var shiftSection = JsonGetDeviceHardwareShift(ref device, shiftModificatorNum, true);
                stick = JsonGetDeviceHardwareStick(ref shiftSection, stickEnum, true);
            }

            if (stick == null)
            {
                return false;
            }
            
            // The Curves container is created when it is absent, so FillStickDeflection always has
            // a non-null target to fill.
            if (stick.Curves == null)
            {
                stick.Curves = new Curves();
            }
            
            FillStickDeflection(stick.Curves, directionalGroup.Sensitivity, directionalGroup);
        }

        return true;
    }
    
    /// <summary>
    /// Only Left, Right and Additional sticks get DiagonalZones. Any other enum value, such as
    /// Gyro, falls through the switch and returns true without looking up or changing anything.
    /// </summary>
    private bool SaveDirectionalGroupStickDiagonalDirections(ref HardwareDevice device, BaseDirectionalAnalogGroup directionalGroup,
        StickEnum stickEnum, bool isShift = false, int shiftModificatorNum = 1)
    {
        switch (stickEnum)
        {
            case StickEnum.Left:
            case StickEnum.Right:
            case StickEnum.Additional:
            {
                StickElement stick;
                if (!isShift)
                {
                    var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);
                    stick = JsonGetDeviceHardwareStick(ref defaultSection, stickEnum, true);
                }
                else
                {
                    var shiftSection = JsonGetDeviceHardwareShift(ref device, shiftModificatorNum, true);
                    stick = JsonGetDeviceHardwareStick(ref shiftSection, stickEnum, true);
                }

                if (stick == null)
                {
                    return false;
                }
                
                // The flag is copied as it is, false included. This lets the shift loop record a
                // shift layer that turns diagonals off while the main layer has them on.
                stick.DiagonalZones = directionalGroup.IsDiagonalDirections;
                break;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Per-stick mouse sensitivity is written only when the group does not use the global value.
    /// Each axis is written only where it differs from GlobalMouseSensitivity. For example, global
    /// 100, X 150 and Y 100 write only Sensitivity = 150.
    /// </summary>
    private bool SaveDirectionalGroupMouseSettings(ref HardwareDevice device, BaseDirectionalAnalogGroup directionalGroup,
        StickEnum stickEnum, bool isShift = false, int shiftModificatorNum = 1)
    {
        if(directionalGroup.IsUseGlobalMouseSensitivity == false)
        {
            // Both axes are compared with the single GlobalMouseSensitivity value. There is no
            // separate global Y value here.
            if(directionalGroup.MouseSensitivity != directionalGroup.GlobalMouseSensitivity ||
               directionalGroup.MouseSensitivityY != directionalGroup.GlobalMouseSensitivity)
            {
                StickElement stick;
                if (!isShift)
                {
                    var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);
                    stick = JsonGetDeviceHardwareStick(ref defaultSection, stickEnum, true);
                }
                else
                {
                    var shiftSection = JsonGetDeviceHardwareShift(ref device, shiftModificatorNum, true);
                    stick = JsonGetDeviceHardwareStick(ref shiftSection, stickEnum, true);
                }

                if (stick == null)
                {
                    return false;
                }

                // The Mouse object is created on demand, so a stick with no mouse overrides keeps
                // no empty Mouse entry.
                if (stick.Mouse == null)
                {
                    stick.Mouse = new MouseClass();
                }

                if(directionalGroup.MouseSensitivity != directionalGroup.GlobalMouseSensitivity)
                {
                    stick.Mouse.Sensitivity = directionalGroup.MouseSensitivity;
                }
                if(directionalGroup.MouseSensitivityY != directionalGroup.GlobalMouseSensitivity)
                {
                    stick.Mouse.SensitivityY = directionalGroup.MouseSensitivityY;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Each flick-stick field is compared with its own fixed value (sensitivity 500, duration 100,
    /// threshold 20000), and only fields that differ are written. For example, sensitivity 750 with
    /// duration 100 sets FlickSensitivity and leaves FlickDuration unset.
    /// </summary>
    private bool SaveDirectionalGroupFlickStickMouseSettings(ref HardwareDevice device, BaseDirectionalAnalogGroup directionalGroup,
        StickEnum stickEnum, bool isShift = false, int shiftModificatorNum = 1)
    {   
        // check flick stick default is false with some conditions
        if(!directionalGroup.IsFlickStickDefault())
        {
            StickElement stick;
            if (!isShift)
            {
                var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);
                stick = JsonGetDeviceHardwareStick(ref defaultSection, stickEnum, true);
            }
            else
            {
                var shiftSection = JsonGetDeviceHardwareShift(ref device, shiftModificatorNum, true);
                stick = JsonGetDeviceHardwareStick(ref shiftSection, stickEnum, true);
            }

            if (stick == null)
            {
                return false;
            }

            if (stick.Mouse == null)
            {
                stick.Mouse = new MouseClass();
            }

            if(directionalGroup.FlickStickSensitivity != 500)
            {
                stick.Mouse.FlickSensitivity = directionalGroup.FlickStickSensitivity;
            }
            // FlickStickDuration is compared with an unsigned literal, so the property is unsigned
            // and has no negative case.
            if (directionalGroup.FlickStickDuration != 100u)
            {
                stick.Mouse.FlickDuration = directionalGroup.FlickStickDuration;
            }
            if(directionalGroup.FlickStickThreshold != 20000)
            {
                stick.Mouse.FlickThreshold = directionalGroup.FlickStickThreshold;
            }
            // Write Flick-Stick Smoothing if it is not default
            if (!directionalGroup.IsMouseFlickSmoothingDefault())
            {
                stick.Mouse.FlickSmoothing = directionalGroup.MouseFlickSmoothing;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Smoothing is written only for the gyro, and only when the value is in 1..32 and not 10. For
    /// example, 16 is written. 10, 0 and 40 are not, so out-of-range values are dropped and not
    /// clamped.
    /// </summary>
    private bool SaveDirectionalGroupMouseSmoothing(ref HardwareDevice device, BaseDirectionalAnalogGroup directionalGroup,
        StickEnum stickEnum, bool isShift = false, int shiftModificatorNum = 1)
    {
        // Any other stick returns true at once. This is why callers can invoke this method without
        // a guard.
        if (stickEnum == StickEnum.Gyro)
        {
            if (directionalGroup.MouseSmoothing != 10 && directionalGroup.MouseSmoothing > 0 && directionalGroup.MouseSmoothing <= 32)
            {
                StickElement stick;
                if (!isShift)
                {
                    var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);
                    stick = JsonGetDeviceHardwareStick(ref defaultSection, stickEnum, true);
                }
                else
                {
                    var shiftSection = JsonGetDeviceHardwareShift(ref device, shiftModificatorNum, true);
                    stick = JsonGetDeviceHardwareStick(ref shiftSection, stickEnum, true);
                }

                if (stick == null)
                {
                    return false;
                }

                if (stick.Mouse == null)
                {
                    stick.Mouse = new MouseClass();
                }

                stick.Mouse.Smoothing = directionalGroup.MouseSmoothing;
            }
        }

        return true;
    }
    
    // ConfigJSON Write Functions
    private bool WriteStickDeflectionsAndSensitivity(MainXBBindingCollection bindings, ref HardwareDevice device)
    {
        // Categories are written in a fixed order for the main layer: diagonals, sensitivity,
        // deflection, mouse sensitivity, gyro smoothing, flick stick, rotation. Then each shift
        // layer follows, without rotation. The additional stick is skipped whenever its group is
        // in native mode. The gyro group takes part only in deflection, mouse sensitivity and
        // smoothing. Helper return values are ignored, so the method always reports true.
        if(bindings.LeftStickDirectionalGroup.IsDiagonalDirections)
        {
            // Main-layer diagonals are written only when enabled. A disabled main stick leaves
            // DiagonalZones unset rather than writing false.
            SaveDirectionalGroupStickDiagonalDirections(ref device, bindings.LeftStickDirectionalGroup, StickEnum.Left, false);
        }
        if(bindings.RightStickDirectionalGroup.IsDiagonalDirections)
        {
            SaveDirectionalGroupStickDiagonalDirections(ref device, bindings.RightStickDirectionalGroup, StickEnum.Right, false);
        }
        // if additional stick exists
        if (!bindings.AdditionalStickDirectionalGroup.IsNativeMode && bindings.AdditionalStickDirectionalGroup.IsDiagonalDirections)
        {
            SaveDirectionalGroupStickDiagonalDirections(ref device, bindings.AdditionalStickDirectionalGroup, StickEnum.Additional, false);
        }
        // isSensitivityDefault
        if(!IsStickSensitivityDefault(bindings.LeftStickDirectionalGroup))
        {
            SaveDirectionalGroupStickSensitivity(ref device, bindings.LeftStickDirectionalGroup, StickEnum.Left, false);
        }        
        if(!IsStickSensitivityDefault(bindings.RightStickDirectionalGroup))
        {
            SaveDirectionalGroupStickSensitivity(ref device, bindings.RightStickDirectionalGroup, StickEnum.Right, false);
        }
        if(!bindings.AdditionalStickDirectionalGroup.IsNativeMode && !IsStickSensitivityDefault(bindings.AdditionalStickDirectionalGroup))
        {
            SaveDirectionalGroupStickSensitivity(ref device, bindings.AdditionalStickDirectionalGroup, StickEnum.Additional, false);
        }        
        // isDeflectionDefault
        if (bindings.LeftStickDirectionalGroup.Sensitivity != null && !bindings.LeftStickDirectionalGroup.IsSensitivityDefault())
        {
            SaveDirectionalGroupStickDeflection(ref device, bindings.LeftStickDirectionalGroup, StickEnum.Left, false);
        }
        if (bindings.RightStickDirectionalGroup.Sensitivity != null && !bindings.RightStickDirectionalGroup.IsSensitivityDefault())
        {
            SaveDirectionalGroupStickDeflection(ref device, bindings.RightStickDirectionalGroup, StickEnum.Right, false);
        }
        if (!bindings.AdditionalStickDirectionalGroup.IsNativeMode && bindings.AdditionalStickDirectionalGroup.Sensitivity != null && !bindings.AdditionalStickDirectionalGroup.IsSensitivityDefault())
        {
            SaveDirectionalGroupStickDeflection(ref device, bindings.AdditionalStickDirectionalGroup, StickEnum.Additional, false);
        }
        if (bindings.GyroTiltDirectionalGroup.Sensitivity != null && !bindings.GyroTiltDirectionalGroup.IsSensitivityDefault())
        {
            SaveDirectionalGroupStickDeflection(ref device, bindings.GyroTiltDirectionalGroup, StickEnum.Gyro, false);
        }
        // flickstick mouse smoothing and mouse sensitvity always have to be written if they are not default
        if(!bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            SaveDirectionalGroupMouseSettings(ref device, bindings.LeftStickDirectionalGroup, StickEnum.Left, false);
        }
        if(!bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            SaveDirectionalGroupMouseSettings(ref device, bindings.RightStickDirectionalGroup, StickEnum.Right, false);
        }
        if(!bindings.AdditionalStickDirectionalGroup.IsNativeMode && !bindings.AdditionalStickDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            SaveDirectionalGroupMouseSettings(ref device, bindings.AdditionalStickDirectionalGroup, StickEnum.Additional, false);
        }
        if(!bindings.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            SaveDirectionalGroupMouseSettings(ref device, bindings.GyroTiltDirectionalGroup, StickEnum.Gyro, false);
        }
        // The call needs no guard, because the helper itself ignores non-gyro sticks and
        // out-of-range or default smoothing values.
        SaveDirectionalGroupMouseSmoothing(ref device, bindings.GyroTiltDirectionalGroup, StickEnum.Gyro, false);
        // Flick-Stick Settings
        if(!bindings.LeftStickDirectionalGroup.IsFlickStickDefault())
        {
            SaveDirectionalGroupFlickStickMouseSettings(ref device, bindings.LeftStickDirectionalGroup, StickEnum.Left, false);
        }
        if(!bindings.RightStickDirectionalGroup.IsFlickStickDefault())
        {
            SaveDirectionalGroupFlickStickMouseSettings(ref device, bindings.RightStickDirectionalGroup, StickEnum.Right, false);
        }
        if(!bindings.AdditionalStickDirectionalGroup.IsNativeMode && !bindings.AdditionalStickDirectionalGroup.IsFlickStickDefault())
        {
            SaveDirectionalGroupFlickStickMouseSettings(ref device, bindings.AdditionalStickDirectionalGroup, StickEnum.Additional, false);
        }
        
        // Rotation of Sticks
        if(!IsStickRotationDefault(bindings.LeftStickDirectionalGroup))
        {
            SaveDirectionalGroupStickRotation(ref device, bindings.LeftStickDirectionalGroup, StickEnum.Left);
        }
        if(!IsStickRotationDefault(bindings.RightStickDirectionalGroup))
        {
            SaveDirectionalGroupStickRotation(ref device, bindings.RightStickDirectionalGroup, StickEnum.Right);
        }
        if(!bindings.AdditionalStickDirectionalGroup.IsNativeMode && !IsStickRotationDefault(bindings.AdditionalStickDirectionalGroup))
        {
            SaveDirectionalGroupStickRotation(ref device, bindings.AdditionalStickDirectionalGroup, StickEnum.Additional);
        }
        
        var shiftCollections = bindings.ShiftXBBindingCollections;

        // Each shift collection writes into its own section, selected by ShiftModificatorNum. Some
        // categories are compared against the main layer so that a shift layer records only
        // differences. The other categories are written whenever they are non-default.
        if (shiftCollections.Count > 0)
        {
            foreach (var shiftCollection in shiftCollections)
            {
                // A shift layer's diagonal flag is written when it is on, or when it differs from
                // the main layer. For example, main on and shift off writes DiagonalZones = false
                // into the shift section. Main off and shift off writes nothing.
                if (shiftCollection.LeftStickDirectionalGroup.IsDiagonalDirections ||
                    shiftCollection.LeftStickDirectionalGroup.IsDiagonalDirections !=
                    bindings.LeftStickDirectionalGroup.IsDiagonalDirections)
                {
                    SaveDirectionalGroupStickDiagonalDirections(ref device, shiftCollection.LeftStickDirectionalGroup, StickEnum.Left, true, shiftCollection.ShiftModificatorNum);
                }

                if (shiftCollection.RightStickDirectionalGroup.IsDiagonalDirections ||
                    shiftCollection.RightStickDirectionalGroup.IsDiagonalDirections !=
                    bindings.RightStickDirectionalGroup.IsDiagonalDirections)
                {
                    SaveDirectionalGroupStickDiagonalDirections(ref device, shiftCollection.RightStickDirectionalGroup, StickEnum.Right, true, shiftCollection.ShiftModificatorNum);
                }
                
                // if additional stick exists
                if (!shiftCollection.AdditionalStickDirectionalGroup.IsNativeMode)
                {
                    if (shiftCollection.AdditionalStickDirectionalGroup.IsDiagonalDirections ||
                        shiftCollection.AdditionalStickDirectionalGroup.IsDiagonalDirections !=
                        bindings.AdditionalStickDirectionalGroup.IsDiagonalDirections)
                    {
                        SaveDirectionalGroupStickDiagonalDirections(ref device, shiftCollection.AdditionalStickDirectionalGroup, StickEnum.Additional, true, shiftCollection.ShiftModificatorNum);
                    }
                }
                
                // isSensitivityDefault
                if(!IsStickSensitivityDefault(shiftCollection.LeftStickDirectionalGroup))
                {
                    // Shift sensitivity is written only if it is non-default and differs from the
                    // main layer on at least one axis. For example, if main and shift both have
                    // X=20000 and equal Y values, nothing is written for the shift.
                    if(shiftCollection.LeftStickDirectionalGroup.XSensitivity != bindings.LeftStickDirectionalGroup.XSensitivity ||
                        shiftCollection.LeftStickDirectionalGroup.YSensitivity != bindings.LeftStickDirectionalGroup.YSensitivity)
                    {
                        SaveDirectionalGroupStickSensitivity(ref device, shiftCollection.LeftStickDirectionalGroup, StickEnum.Left, true, shiftCollection.ShiftModificatorNum);
                    }
                }        
                if(!IsStickSensitivityDefault(shiftCollection.RightStickDirectionalGroup))
                {
                    if(shiftCollection.RightStickDirectionalGroup.XSensitivity != bindings.RightStickDirectionalGroup.XSensitivity ||
                        shiftCollection.RightStickDirectionalGroup.YSensitivity != bindings.RightStickDirectionalGroup.YSensitivity)
                    {
                        SaveDirectionalGroupStickSensitivity(ref device, shiftCollection.RightStickDirectionalGroup, StickEnum.Right, true, shiftCollection.ShiftModificatorNum);
                    }
                }
                if(!shiftCollection.AdditionalStickDirectionalGroup.IsNativeMode && !IsStickSensitivityDefault(shiftCollection.AdditionalStickDirectionalGroup))
                {
                    if(shiftCollection.AdditionalStickDirectionalGroup.XSensitivity != bindings.AdditionalStickDirectionalGroup.XSensitivity ||
                        shiftCollection.AdditionalStickDirectionalGroup.YSensitivity != bindings.AdditionalStickDirectionalGroup.YSensitivity)
                    {
                        SaveDirectionalGroupStickSensitivity(ref device, shiftCollection.AdditionalStickDirectionalGroup, StickEnum.Additional, true, shiftCollection.ShiftModificatorNum);
                    }
                }
                
                // isDeflectionDefault
                if (shiftCollection.LeftStickDirectionalGroup.Sensitivity != null && !shiftCollection.LeftStickDirectionalGroup.IsSensitivityDefault())
                {
                    SaveDirectionalGroupStickDeflection(ref device, shiftCollection.LeftStickDirectionalGroup, StickEnum.Left, true, shiftCollection.ShiftModificatorNum);
                }
                if (shiftCollection.RightStickDirectionalGroup.Sensitivity != null && !shiftCollection.RightStickDirectionalGroup.IsSensitivityDefault())
                {
                    SaveDirectionalGroupStickDeflection(ref device, shiftCollection.RightStickDirectionalGroup, StickEnum.Right, true, shiftCollection.ShiftModificatorNum);
                }
                if (!shiftCollection.AdditionalStickDirectionalGroup.IsNativeMode && shiftCollection.AdditionalStickDirectionalGroup.Sensitivity != null && !shiftCollection.AdditionalStickDirectionalGroup.IsSensitivityDefault())
                {
                    SaveDirectionalGroupStickDeflection(ref device, shiftCollection.AdditionalStickDirectionalGroup, StickEnum.Additional, true, shiftCollection.ShiftModificatorNum);
                }
                if (shiftCollection.GyroTiltDirectionalGroup.Sensitivity != null && !shiftCollection.GyroTiltDirectionalGroup.IsSensitivityDefault())
                {
                    SaveDirectionalGroupStickDeflection(ref device, shiftCollection.GyroTiltDirectionalGroup, StickEnum.Gyro, true, shiftCollection.ShiftModificatorNum);
                }
                // flick sticks are shift-able
                if(!shiftCollection.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                {
                    SaveDirectionalGroupMouseSettings(ref device, shiftCollection.LeftStickDirectionalGroup, StickEnum.Left, true, shiftCollection.ShiftModificatorNum);
                }
                if(!shiftCollection.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                {
                    SaveDirectionalGroupMouseSettings(ref device, shiftCollection.RightStickDirectionalGroup, StickEnum.Right, true, shiftCollection.ShiftModificatorNum);
                }
                if(!shiftCollection.AdditionalStickDirectionalGroup.IsNativeMode && !shiftCollection.AdditionalStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                {
                    SaveDirectionalGroupMouseSettings(ref device, shiftCollection.AdditionalStickDirectionalGroup, StickEnum.Additional, true, shiftCollection.ShiftModificatorNum);
                }
                if(!shiftCollection.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
                {
                    SaveDirectionalGroupMouseSettings(ref device, shiftCollection.GyroTiltDirectionalGroup, StickEnum.Gyro, true, shiftCollection.ShiftModificatorNum);
                }
                // Gyro smoothing is written into the shift section under the same 1..32, not-10
                // rule as in the main layer.
                SaveDirectionalGroupMouseSmoothing(ref device, shiftCollection.GyroTiltDirectionalGroup, StickEnum.Gyro, true, shiftCollection.ShiftModificatorNum);
                // Flick-Stick Settings
                if(!shiftCollection.LeftStickDirectionalGroup.IsFlickStickDefault())
                {
                    SaveDirectionalGroupFlickStickMouseSettings(ref device, shiftCollection.LeftStickDirectionalGroup, StickEnum.Left, true, shiftCollection.ShiftModificatorNum);
                }
                if(!shiftCollection.RightStickDirectionalGroup.IsFlickStickDefault())
                {
                    SaveDirectionalGroupFlickStickMouseSettings(ref device, shiftCollection.RightStickDirectionalGroup, StickEnum.Right, true, shiftCollection.ShiftModificatorNum);
                }
                if(!shiftCollection.AdditionalStickDirectionalGroup.IsNativeMode && !shiftCollection.AdditionalStickDirectionalGroup.IsFlickStickDefault())
                {
                    SaveDirectionalGroupFlickStickMouseSettings(ref device, shiftCollection.AdditionalStickDirectionalGroup, StickEnum.Additional, true, shiftCollection.ShiftModificatorNum);
                }
            }
        }

        // The result is true even if a stick or section lookup failed along the way.
        return true;
    }
    
    /// <summary>
    /// Gyro settings count as non-default only when tilt mode is on. No other gyro field is checked
    /// here.
    /// </summary>
    private bool IsGyroSettingsDefault(MainXBBindingCollection bindings)
    {
        if (bindings.GyroTiltDirectionalGroup.IsTiltMode)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// The method loads the model itself through JsonGet and resolves the device by deviceIndex,
    /// returning false at the first missing piece. Only a device whose name reads "gamepad" gets
    /// gyro settings.
    /// </summary>
    private bool WriteGyroSettings(byte deviceIndex, MainXBBindingCollection bindings)
    {
        RewasdJson jsonModel = JsonGet(false);
        if (jsonModel == null) return false;

        List<HardwareDevice>? deviceList = JsonGetDevicesHardwareList(ref jsonModel, true);
        if (deviceList == null) return false;

        // An empty device list is rejected before lookup, so JsonGetDeviceHardware is never asked
        // to index into an empty list.
        if (deviceList.Count == 0) return false;

        HardwareDevice? device = JsonGetDeviceHardware(deviceIndex, ref deviceList);
        if (device == null) return false;
        // The name is converted to its string form and compared exactly, so any other device name
        // returns false before anything is looked up or written.
        if (device.Name.ToString() != "gamepad") return false;
        
        // The default section is looked up whether or not tilt mode is on, before the tilt check.
        var defaultSection = JsonGetDeviceHardwareDefault(ref device, true);
        
        if (bindings.GyroTiltDirectionalGroup.IsTiltMode)
        {
            var stick = JsonGetDeviceHardwareStick(ref defaultSection, StickEnum.Gyro, true);
            if (stick == null)
            {
                return false;
            }

            // Only true is ever written. With tilt mode off, the Tilt field is left as it was and
            // the method still returns true.
            stick.Tilt = true;
        }
    
        return true;
    }
    
    // True if all vibration settings are default
    private bool IsVibrationSettingsDefaults(MainXBBindingCollection bindings)
    {
        // Evaluation stops at the first channel whose IsDefault returns false, checked in the
        // order main left, main right, trigger left, trigger right.
        return bindings.GamepadVibrationMainLeft.IsDefault() &&
               bindings.GamepadVibrationMainRight.IsDefault() &&
               bindings.GamepadVibrationTriggerLeft.IsDefault() &&
               bindings.GamepadVibrationTriggerRight.IsDefault();
    }
}
