/*
 * Builds a row of overlay icons and short texts for one controller binding and shows it as the
 * control's content. On every Loaded event, CreateBindingView makes a new WrapPanel and fills it
 * in three passes, which set the left-to-right order. The first pass adds a virtual-gamepad button
 * icon, the second adds the annotations of each activator, and the third adds a remap icon and an
 * adaptive-trigger icon. The four dependency properties are read only at that moment and have no
 * change callbacks, so they must be set before the control loads. The IsInheritedBinding overloads
 * give each element its colour: inherited bindings are greyed with the disabled brush and tagged
 * through AutomationProperties.HelpText. The static constructor merges the resource dictionary
 * that the FindResource lookups depend on.
 */
using JalraLia.NET.Common.View.RecolorableImages;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDEngine.Services.OverlayAPI
{

    public partial class XBBindingView : UserControl
    {


        #region [Props]




        /// <summary>
        /// Defaults to null. When it stays null and TriggerPreset stays None, CreateBindingView
        /// returns before building anything. When it is null but a trigger preset is set, only the
        /// trigger icon is drawn.
        /// </summary>
        public static readonly DependencyProperty XBBindingProperty =
        DependencyProperty.Register(nameof(XBBinding), typeof(XBBinding), typeof(XBBindingView), new PropertyMetadata(null));


        public XBBinding XBBinding
        {
            get { return (XBBinding)GetValue(XBBindingProperty); }
            set { SetValue(XBBindingProperty, value); }
        }

        /// <summary>
        /// None and DoNotInherit produce no trigger icon. Inherited draws the icon in the disabled
        /// brush, and every other value draws it in the control's Foreground.
        /// </summary>
        public static readonly DependencyProperty TriggerPresetProperty =
        DependencyProperty.Register(nameof(TriggerPreset), typeof(AdaptiveTriggerPreset), typeof(XBBindingView), new PropertyMetadata(AdaptiveTriggerPreset.None));


        public AdaptiveTriggerPreset TriggerPreset
        {
            get { return (AdaptiveTriggerPreset)GetValue(TriggerPresetProperty); }
            set { SetValue(TriggerPresetProperty, value); }
        }

        /// <summary>
        /// Passed to the drawing helpers and to the binding's visibility checks, so the icons that
        /// are picked, and whether a remap is shown, depend on it. The default is Unknown.
        /// </summary>
        public static readonly DependencyProperty ControllerTypeProperty =
         DependencyProperty.Register(nameof(ControllerType), typeof(ControllerTypeEnum), typeof(XBBindingView), new PropertyMetadata(ControllerTypeEnum.Unknown));


        public ControllerTypeEnum ControllerType
        {
            get { return (ControllerTypeEnum)GetValue(ControllerTypeProperty); }
            set { SetValue(ControllerTypeProperty, value); }
        }

        /// <summary>
        /// Switches the whole view between two modes. Mapping mode shows what a button does. Label
        /// mode shows only activator descriptions and skips the virtual-gamepad icon, the remap
        /// icon and the trigger icon.
        /// </summary>
        public static readonly DependencyProperty IsLabelModeProperty =
 DependencyProperty.Register(nameof(IsLabelMode), typeof(bool), typeof(XBBindingView), new PropertyMetadata(false));


        public bool IsLabelMode
        {
            get { return (bool)GetValue(IsLabelModeProperty); }
            set { SetValue(IsLabelModeProperty, value); }
        }

        #endregion [Props]


        #region [Methods]

        /// <summary>
        /// For an inherited binding, sets the disabled resource brush and writes the marker into
        /// HelpText. Otherwise it uses the control's Foreground and leaves HelpText as it was.
        /// TryFindResource returns null for a missing key, so the brush can end up null rather than
        /// throw.
        /// </summary>
        private void IsInheritedBinding(XBBinding xbBinding, ref RecolorableSVG svg)
        {
            if (xbBinding.IsInheritedBinding)
            {
                svg.ColorShiftBrush = TryFindResource("DisabledControlForegroundColor") as Brush;
                svg.SetValue(AutomationProperties.HelpTextProperty, "IsInheritedBinding");
            }
            else { svg.ColorShiftBrush = Foreground; }
        }

        /// <summary>
        /// Same as the overload above, except that a non-inherited binding takes the caller's
        /// brush. If a caller passes null, ColorShiftBrush is set to null.
        /// </summary>
        private void IsInheritedBinding(XBBinding xbBinding, ref RecolorableSVG svg, Brush brush)
        {
            if (xbBinding.IsInheritedBinding)
            {
                svg.ColorShiftBrush = TryFindResource("DisabledControlForegroundColor") as Brush;
                svg.SetValue(AutomationProperties.HelpTextProperty, "IsInheritedBinding");
            }
            else
            {
                svg.ColorShiftBrush = brush;
            }
        }


        /// <summary>
        /// Colours the Background of the activator badge instead of a foreground. The SVG inside
        /// keeps its own SingleActivatorBrush, so only the badge fill shows that the binding is
        /// inherited.
        /// </summary>
        private void IsInheritedBinding(XBBinding xbBinding, ref Border border)
        {
            if (xbBinding.IsInheritedBinding)
            {
                border.Background = TryFindResource("DisabledControlForegroundColor") as Brush;
                border.SetValue(AutomationProperties.HelpTextProperty, "IsInheritedBinding");
            }
            else
            {
                border.Background = Foreground;
            }
        }

        /// <summary>
        /// When no brush is passed, as in the label-mode description text, a non-inherited
        /// binding's text falls back to the control's Foreground.
        /// </summary>
        private void IsInheritedBinding(XBBinding xbBinding, ref TextBlock tb, Brush brush = null)
        {
            if (xbBinding.IsInheritedBinding)
            {
                tb.Foreground = TryFindResource("DisabledControlForegroundColor") as Brush;
                tb.SetValue(AutomationProperties.HelpTextProperty, "IsInheritedBinding");
            }
            else
            {
                tb.Foreground = brush is not null ? brush : Foreground;
            }
        }



        /// <summary>
        /// Returns true only when the host collection has at least one entry and every non-null
        /// entry is unmapped; null entries are skipped. For example, [null, unmapped] gives true,
        /// an empty collection gives false, and a collection holding a single mapped entry gives
        /// false.
        /// </summary>
        private bool IsUnmapAll(XBBinding xbBinding)
        {
            var hostCollection = xbBinding.HostCollection;
            if (hostCollection.Count is 0) { return false; }
            foreach (var bind in hostCollection)
            {
                if (bind is not null && !bind.IsUnmapped)
                {
                    return false;
                }

            }
            return true;
        }

        #region [Generate]




        /// <summary>
        /// Adds the icon of the virtual-gamepad button that a physical button feeds through as-is.
        /// This happens only for a gamepad sub-config of a virtual-gamepad config, in mapping mode,
        /// when not every binding is unmapped, when no remap or virtual mapping is already shown,
        /// and when the button is not BTN_EMPTY.
        /// </summary>
        private void CreateGamepadFakeGlobalVirtualAnnotation(XBBinding xbBinding, ref WrapPanel WrapPanel)
        {
            // Comparing with true turns the null from a missing HostCollection into false, so a
            // binding without a host is skipped instead of throwing.
            bool isVirutalGamepad = xbBinding.HostCollection?.SubConfigData.ConfigData.IsVirtualGamepad == true;
            bool isGamepad = xbBinding.HostCollection?.SubConfigData.IsGamepad == true;
            var IsAnyNonSingleActivatorHasMapping = xbBinding.ActivatorXBBindingDictionary.IsAnyNonSingleActivatorHasMapping;
            var IsRemappedOrUnmappedShouldBeShown = IsLabelMode ? xbBinding.IsAnnotationShouldBeShownForDescription : xbBinding.IsRemapedOrUnmapped || xbBinding.SingleActivator.IsVirtualMappingPresentSkipRumble;
            if (isVirutalGamepad && isGamepad &&
                !IsLabelMode && !IsUnmapAll(xbBinding) && !IsRemappedOrUnmappedShouldBeShown && xbBinding.GamepadButton != GamepadButton.BTN_EMPTY)
            {
                // Both stay null unless the button belongs to a touchpad directional group. The
                // drawing helper receives these nulls as they are.
                bool? touchpadDigitalMode = null;
                bool? tapIsUnmapped = null;
                if (xbBinding.HostCollection is not null)
                {
                    // The `as` cast yields null for directional groups that are not touchpad
                    // groups, which leaves both touchpad values null.
                    var directionalGroup = xbBinding.HostCollection?.GetDirectionalGroupByXBBinding(xbBinding.GamepadButton) as BaseTouchpadDirectionalGroup;
                    touchpadDigitalMode = directionalGroup?.TouchpadDigitalMode;
                    tapIsUnmapped = directionalGroup?.TapValue.IsUnmapped;
                }

                var tmpAnnotation = new RecolorableSVG()
                {
                    Content = typeof(XBBinding),
                    Drawing = XBUtils.GetAnnotationDrawingForVirtualGamepadButton(xbBinding.GamepadButton, touchpadDigitalMode, tapIsUnmapped, xbBinding.HostCollection.SubConfigData.ConfigData.VirtualGamepadType.GetControllerType(), ControllerType),
                    IsColorShift = true,
                    Margin = new Thickness(0, 0, 4, 0),
                };
                tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, xbBinding.GamepadButton.ToString());
                // Inherited bindings are greyed; otherwise the annotation uses
                // AnnotationRecolorBrush rather than the control's Foreground.
                IsInheritedBinding(xbBinding, ref tmpAnnotation, TryFindResource("AnnotationRecolorBrush") as Brush);
                WrapPanel.Children.Add(tmpAnnotation);
            }
        }


        /// <summary>
        /// Appends the annotations of one activator in a fixed order: toggle, turbo, the mapped
        /// key's icon and name, the macro sequence steps, then rumble. Everything is tinted with
        /// colorShiftBrush, except rumble. The activator may be null when a shift activator is
        /// passed, and the null-conditional tests then skip every section.
        /// </summary>
        private void CreateActivatorXBBinding(XBBinding xbBinding, ActivatorXBBinding activatorXbBinding, ref WrapPanel WrapPanel, bool showShift, SolidColorBrush colorShiftBrush)
        {
            if (activatorXbBinding?.IsToggle == true)
            {
                var tmpAnnotation = new RecolorableSVG()
                {
                    Drawing = FindResource("Toggle") as Drawing,
                    Margin = new Thickness(0, 0, 2, 0),
                    IsColorShift = true,
                };
                tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, "Toggle");
                IsInheritedBinding(xbBinding, ref tmpAnnotation, colorShiftBrush);
                WrapPanel.Children.Add(tmpAnnotation);


            }
            if (activatorXbBinding?.IsTurbo == true)
            {
                var tmpAnnotation = new RecolorableSVG()
                {
                    Drawing = FindResource("Turbo") as Drawing,
                    Margin = new Thickness(0, 0, 2, 0),
                    IsColorShift = true
                };
                tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, "Turbo");
                IsInheritedBinding(xbBinding, ref tmpAnnotation, colorShiftBrush);
                WrapPanel.Children.Add(tmpAnnotation);
            }
            // Comparing with false holds only for a non-null activator that is not a macro, so the
            // MappedKey dereferences below always act on an existing activator.
            if (activatorXbBinding?.IsMacroMapping == false)
            {
                if (activatorXbBinding.MappedKey.IsGamepad)
                {
                    // The icon is resolved against the controller type taken from
                    // ConfigData.ConfigGamepadType, not against the ControllerType property. A
                    // null drawing adds nothing.
                    Drawing drawing = XBUtils.GetAnnotationDrawingForGamepadButton(((KeyScanCodeV2)activatorXbBinding.MappedKey).VirtualGamepadButton.Value, XBEliteWPF.Infrastructure.KeyBindingsModel.ConfigData.ConfigGamepadType.GetControllerType(), false);
                    if (drawing is not null)
                    {
                        var tmpAnnotation = new RecolorableSVG()
                        {
                            Drawing = drawing,
                            Margin = new Thickness(0, 0, 2, 0),
                            IsColorShift = true
                        };
                        // Physical trackpad buttons are identified by their enum name; every other
                        // button is identified by the key's AltDescription.
                        if (((KeyScanCodeV2)activatorXbBinding.MappedKey).VirtualGamepadButton.HasValue && ((KeyScanCodeV2)activatorXbBinding.MappedKey).VirtualGamepadButton.Value.IsAnyPhysicalTrackPad())
                        {
                            tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, ((KeyScanCodeV2)activatorXbBinding.MappedKey).VirtualGamepadButton.Value.ToString());
                        }
                        else
                        {
                            tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, activatorXbBinding.MappedKey.AltDescription);
                        }
                        IsInheritedBinding(xbBinding, ref tmpAnnotation, colorShiftBrush);
                        WrapPanel.Children.Add(tmpAnnotation);
                    }
                }
                else
                {
                    // Keyboard and mouse keys get their drawing from the base-mapping helper and
                    // are identified by Description.
                    var drawing = XBUtils.GetAnnotationDrawingForBaseRewasdMapping(activatorXbBinding.MappedKey, true);
                    if (drawing is not null)
                    {
                        var tmpAnnotation = new RecolorableSVG()
                        {
                            Drawing = drawing,
                            Margin = new Thickness(0, 0, 2, 0),
                            IsColorShift = true
                        };
                        tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, activatorXbBinding.MappedKey.Description);
                        IsInheritedBinding(xbBinding, ref tmpAnnotation, colorShiftBrush);
                        WrapPanel.Children.Add(tmpAnnotation);
                    }
                }


                // A text label with the key's short name can follow the icon. It is added only
                // when the key is mapped and flagged as visible.
                if (!activatorXbBinding.MappedKey.IsNotMapped && activatorXbBinding.MappedKey.IsVirtualKeyBindVisible)
                {
                    var tmpAnnotation = new TextBlock() { Margin = new Thickness(0, 0, 2, 0), MinHeight = 15, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
                    tmpAnnotation.SetValue(TextBlock.TextProperty, activatorXbBinding.MappedKey.ShortFriendlyName);
                    tmpAnnotation.SetValue(TextBlock.StyleProperty, FindResource("DTTextBlockStyle") as Style);
                    tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, activatorXbBinding.MappedKey.Description);
                    IsInheritedBinding(xbBinding, ref tmpAnnotation, colorShiftBrush);
                    WrapPanel.Children.Add(tmpAnnotation);
                }
            }

            // Each macro step becomes an icon, followed by an optional text. The automation id is
            // decided by checks that run in order, and a later match overrides an earlier one. For
            // example, a key step of type Long ends up with "LongMacro". Steps that match nothing
            // fall back to the annotation type's name.
            if (activatorXbBinding is not null && activatorXbBinding.MacroSequenceAnnotation.Any())
            {
                foreach (var macro in activatorXbBinding.MacroSequenceAnnotation)
                {
                    // The step's own icon is the default. Gamepad steps that have a virtual button
                    // replace it with a drawing for the host config's virtual-gamepad type.
                    Drawing icon = macro.Icon;
                    string automationIdProperty = "";
                    if (macro is MacroGamepadAnnotation tmpGamepadMacro)
                    {
                        if (tmpGamepadMacro.Key.VirtualGamepadButton.HasValue)
                        {
                            icon = XBUtils.GetAnnotationDrawingForGamepadButton(tmpGamepadMacro.Key.VirtualGamepadButton.Value, xbBinding?.HostCollection?.SubConfigData?.ConfigData?.VirtualGamepadType.GetControllerType(), false);
                            if (tmpGamepadMacro.Key.VirtualGamepadButton.HasValue && tmpGamepadMacro.Key.VirtualGamepadButton.Value.IsAnyPhysicalTrackPad())
                            {
                                automationIdProperty = tmpGamepadMacro.Key.VirtualGamepadButton.Value.ToString();
                            }
                            else
                            {
                                // AltDescription is preferred, and Description is used when
                                // AltDescription is null or empty.
                                automationIdProperty = string.IsNullOrEmpty(tmpGamepadMacro.Key.AltDescription) ? tmpGamepadMacro.Key.Description : tmpGamepadMacro.Key.AltDescription;
                            }
                        }
                    }

                    if (macro is MacroKeyAnnotation tmpKeyMacro && tmpKeyMacro._key.Description is not null)
                    {
                        automationIdProperty = tmpKeyMacro._key.Description;
                    }

                    if (macro is MacroGamepadSwipeOrZoomAnnotation tmpSwipeMacro)
                    {
                        automationIdProperty = tmpSwipeMacro.Key.Description;
                    }

                    if (macro is MacroGamepadStickAnnotation tmpStickMacro)
                    {
                        automationIdProperty = tmpStickMacro.Key.Description;
                    }

                    if (macro.MacroAnnotationType == MacroAnnotationType.Long)
                    {
                        automationIdProperty = "LongMacro";
                    }

                    if (string.IsNullOrEmpty(automationIdProperty))
                    {
                        automationIdProperty = macro.MacroAnnotationType.ToString();
                    }
                    var tmpAnnotation = new RecolorableSVG() { Drawing = icon, Margin = new Thickness(0.0, 0.0, 2.0, 0.0), IsColorShift = true };
                    tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, automationIdProperty);
                    IsInheritedBinding(xbBinding, ref tmpAnnotation, colorShiftBrush);
                    // The annotation is built and coloured even without an icon, but it is added
                    // only when the icon is present. The description text below is still added on
                    // its own.
                    if (icon is not null) WrapPanel.Children.Add(tmpAnnotation);

                    if (!string.IsNullOrEmpty(macro.Description))
                    {
                        var description = new TextBlock()
                        {
                            Text = macro.Description,
                            MinHeight = 18,
                            Margin = new Thickness(0, 0, 4, 0),
                            VerticalAlignment = VerticalAlignment.Center,
                            Style = FindResource("DTTextBlockStyle") as Style
                        };
                        description.SetValue(AutomationProperties.AutomationIdProperty, automationIdProperty);
                        IsInheritedBinding(xbBinding, ref description, colorShiftBrush);
                        WrapPanel.Children.Add(description);
                    }
                }
            }

            if (activatorXbBinding?.IsRumble == true)
            {
                var tmpAnnotation = new RecolorableSVG()
                {
                    Drawing = FindResource("UriRumble") as Drawing,
                    Margin = new Thickness(0, 0, 2, 0),
                    IsColorShift = true
                };
                tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, "Rumble");
                // Rumble uses OverlayForeground instead of colorShiftBrush, so a shift layer's
                // colour never tints it.
                IsInheritedBinding(xbBinding, ref tmpAnnotation, FindResource("OverlayForeground") as Brush);
                WrapPanel.Children.Add(tmpAnnotation);
            }
        }


        /// <summary>
        /// Walks every ActivatorType value in the enum's declaration order, so the badges appear in
        /// that order. Activators missing from the dictionary are skipped. The whole method runs
        /// only when the binding reports that its annotation should be shown for the current mode.
        /// </summary>
        private void CreateGamepadBindingAnnotation(XBBinding xbBinding, ref WrapPanel WrapPanel)
        {
            if ((!IsLabelMode && xbBinding.IsAnnotationShouldBeShownForMapping(ControllerType)) ||
                (IsLabelMode && xbBinding.IsAnnotationShouldBeShownForDescription))
            {
                foreach (ActivatorType activator in Enum.GetValues(typeof(ActivatorType)))
                {
                    var tmpActivator = xbBinding.ActivatorXBBindingDictionary.TryGetValue(activator);
                    if (tmpActivator is not null)
                    {
                        if (!IsLabelMode)
                        {
                            // The activator badge is drawn only when some non-single activator has
                            // a mapping. A binding that uses only the single activator therefore
                            // shows its mapping without a badge.
                            if (tmpActivator.IsNotEmpty && tmpActivator.HostDictionary.IsAnyNonSingleActivatorHasMapping)
                            {
                                RecolorableSVG tmpAnnotation = new() { Stretch = Stretch.None, };
                                tmpAnnotation.Drawing = XBUtils.GetDrawingForActivatorType(activator);
                                tmpAnnotation.ColorShiftBrush = FindResource("SingleActivatorBrush") as Brush;
                                tmpAnnotation.IsColorShift = true;
                                Border border = new Border()
                                {
                                    Child = tmpAnnotation,
                                    Margin = new Thickness(0, 0, 2, 0),
                                    Style = FindResource("ActivatorAnnotionBorderStyle") as Style,
                                };
                                IsInheritedBinding(xbBinding, ref border);
                                tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, activator.ToString());

                                WrapPanel.Children.Add(border);
                            }
                            // The activator's own annotations are drawn in the control's
                            // Foreground, which is cast to SolidColorBrush. A brush of another
                            // kind becomes null here.
                            CreateActivatorXBBinding(xbBinding, tmpActivator, ref WrapPanel, false, Foreground as SolidColorBrush);
                            // A value of -1 means the activator does not jump to a shift layer.
                            // Any other value picks the colour: 0 uses CreamBrush, and n uses
                            // "Shift{n}Brush". For example, 2 gives Shift2Brush, the Shift2White
                            // drawing and the id ShiftLayer_2.
                            if (tmpActivator.JumpToShift is not -1)
                            {
                                string text = $"Shift{tmpActivator.JumpToShift}Brush";
                                var color = tmpActivator.JumpToShift is 0 ? FindResource("CreamBrush") as SolidColorBrush : FindResource(text) as SolidColorBrush;
                                // Inherited bindings get no shift icons. Their shift activator's
                                // annotations below are still drawn in the shift colour.
                                if (tmpActivator.JumpToShift is not -1 && !xbBinding.IsInheritedBinding)
                                {
                                    var shiftAnnotation = tmpActivator.GetCurrentShiftType();
                                    Drawing drawingShift;
                                    // A Custom shift type shows only the layer number. Toggle
                                    // shows the Toggle drawing, and any other type shows Hold.
                                    // These are looked up through
                                    // Application.Current.TryFindResource, so a missing key gives
                                    // a null drawing instead of an exception.
                                    if (shiftAnnotation is not ActivatorShiftType.Custom)
                                    {
                                        RecolorableSVG rs = new RecolorableSVG()
                                        {
                                            Drawing = Application.Current.TryFindResource(shiftAnnotation == ActivatorShiftType.Toggle ? "Toggle" : "Hold") as Drawing,
                                            ColorShiftBrush = color,
                                            Margin = new Thickness(0, 0, 2, 0),
                                            IsColorShift = true
                                        };
                                        rs.SetValue(AutomationProperties.AutomationIdProperty, shiftAnnotation.ToString());
                                        WrapPanel.Children.Add(rs);

                                    }
                                    RecolorableSVG rs2 = new RecolorableSVG()
                                    {
                                        Drawing = Application.Current.TryFindResource($"Shift{tmpActivator.JumpToShift}White") as Drawing,
                                        ColorShiftBrush = color,
                                        Margin = new Thickness(0, 0, 2, 0),
                                        IsColorShift = true
                                    };
                                    rs2.SetValue(AutomationProperties.AutomationIdProperty, $"ShiftLayer_{tmpActivator.JumpToShift}");
                                    WrapPanel.Children.Add(rs2);
                                }
                                var tmpShiftActivator = tmpActivator.ShiftActivatorXBBinding;
                                // The annotations of the shift-layer activator follow the layer
                                // icons and are tinted with that layer's colour.
                                CreateActivatorXBBinding(xbBinding, tmpShiftActivator, ref WrapPanel, true, color);

                            }
                        }
                        else
                        {
                            // Label mode shows nothing for bindings without a description. A badge
                            // is added only when some non-single activator is mapped and this
                            // activator's description is not empty.
                            if (xbBinding.HasDescription)
                            {
                                if (tmpActivator.HostDictionary.IsAnyNonSingleActivatorHasMapping)
                                {
                                    if (!string.IsNullOrEmpty(tmpActivator.Description))
                                    {
                                        RecolorableSVG tmpAnnotation = new() { Stretch = Stretch.None, };
                                        tmpAnnotation.Drawing = XBUtils.GetDrawingForActivatorType(activator);
                                        tmpAnnotation.ColorShiftBrush = FindResource("SingleActivatorBrush") as Brush;
                                        tmpAnnotation.IsColorShift = true;
                                        Border border = new Border()
                                        {
                                            Child = tmpAnnotation,
                                            Margin = new Thickness(0, 0, 2, 0),
                                            Style = FindResource("ActivatorAnnotionBorderStyle") as Style,
                                        };
                                        IsInheritedBinding(xbBinding, ref border);
                                        tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, activator.ToString());
                                        WrapPanel.Children.Add(border);
                                    }
                                }
                                // The description text is drawn in Foreground, or in the disabled
                                // brush for an inherited binding, because no brush is passed.
                                if (tmpActivator.Description is not null)
                                {
                                    var tmpAnnotation = new TextBlock()
                                    {
                                        Text = tmpActivator.Description,
                                        MinHeight = 18,
                                        Margin = new Thickness(0, 0, 4, 0),
                                        VerticalAlignment = VerticalAlignment.Center,
                                        Style = FindResource("DTTextBlockStyle") as Style
                                    };
                                    tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, tmpActivator.Description);
                                    IsInheritedBinding(xbBinding, ref tmpAnnotation);
                                    WrapPanel.Children.Add(tmpAnnotation);
                                }


                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The binding may be null here, because CreateBindingView also calls this method when only
        /// a trigger preset is set. The remap part checks for null, and the trigger part does not
        /// use the binding at all.
        /// </summary>
        private void CreateRemapAnnotation(XBBinding xbBinding, ref WrapPanel WrapPanel)
        {
            if (!IsLabelMode)
            {

                #region [BasicRemap]
                if (xbBinding is not null && xbBinding.GetIsRemapedOrUnmappedShouldBeShown(ControllerType))
                {
                    GamepadButton? gamepadButton = null;
                    KeyScanCodeV2 key = null;

                    // The four helpers return their results through the ref arguments, once from
                    // the remap target and once from the controller type. A later call can
                    // therefore replace what an earlier one set, and both values stay null when
                    // nothing applies.
                    XBUtils.ExtractGamepadButton(xbBinding.RemapedTo, ref gamepadButton);
                    XBUtils.ExtractGamepadButtonAndKeyScanCode(xbBinding.RemapedTo, ref gamepadButton, ref key);
                    XBUtils.ExtractGamepadButton(ControllerType, ref gamepadButton);
                    XBUtils.ExtractGamepadButtonAndKeyScanCode(ControllerType, ref gamepadButton, ref key);
                    RecolorableSVG tmpAnnotation = new RecolorableSVG()
                    {
                        Margin = new Thickness(0, 0, 4, 0),
                        IsColorShift = true
                    };
                    // When both a button and a key come back, the key's drawing and id replace the
                    // button's. Exactly one annotation is added either way, even when it has no
                    // drawing.
                    if (gamepadButton.HasValue)
                    {
                        tmpAnnotation.Drawing = XBUtils.GetAnnotationDrawingForGamepadButton(gamepadButton.Value, ControllerType, false);
                        IsInheritedBinding(xbBinding, ref tmpAnnotation, FindResource("OverlayForeground") as Brush);
                        tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, gamepadButton.ToString());
                        // The remap HelpText is prefixed onto whatever the inherited-binding step
                        // wrote. An inherited binding gets "IsNative_IsInheritedBinding", and any
                        // other binding gets "IsNative".
                        string helpText = tmpAnnotation.GetValue(AutomationProperties.HelpTextProperty) as string;
                        tmpAnnotation.SetValue(AutomationProperties.HelpTextProperty, string.IsNullOrEmpty(helpText) ? "IsNative" : $"IsNative_{helpText}");
                    }

                    if (key is not null)
                    {
                        tmpAnnotation.Drawing = XBUtils.GetAnnotationDrawingForBaseRewasdMapping(key, true);
                        IsInheritedBinding(xbBinding, ref tmpAnnotation, FindResource("OverlayForeground") as Brush);
                        tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, key.Description);
                        string helpText = tmpAnnotation.GetValue(AutomationProperties.HelpTextProperty) as string;
                        tmpAnnotation.SetValue(AutomationProperties.HelpTextProperty, string.IsNullOrEmpty(helpText) ? "IsNative" : $"IsNative_{helpText}");
                    }

                    WrapPanel.Children.Add(tmpAnnotation);

                }
                #endregion

                #region [Triggers]
                // The trigger icon does not depend on the binding, so it also appears when
                // XBBinding is null.
                if (TriggerPreset != AdaptiveTriggerPreset.None && TriggerPreset != AdaptiveTriggerPreset.DoNotInherit)
                {
                    RecolorableSVG tmpAnnotation = new RecolorableSVG()
                    {
                        Drawing = FindResource("AdaptiveTriggersMapping") as Drawing,
                        ColorShiftBrush = TriggerPreset == AdaptiveTriggerPreset.Inherited ? TryFindResource("DisabledControlForegroundColor") as Brush : Foreground,
                        Margin = new Thickness(0, 0, 2, 0),
                        IsColorShift = true
                    };
                    tmpAnnotation.SetValue(AutomationProperties.AutomationIdProperty, TriggerPreset.ToString());
                    WrapPanel.Children.Add(tmpAnnotation);
                }
                #endregion

            }
        }

        /// <summary>
        /// Each call builds a new panel and replaces Content, so a repeated Loaded event rebuilds
        /// the row instead of appending to it. When there is nothing to show, the method returns
        /// early and leaves the existing content as it was. The call order below fixes the
        /// left-to-right order of the three annotation groups.
        /// </summary>
        private void CreateBindingView()
        {
            if (XBBinding is null && TriggerPreset is AdaptiveTriggerPreset.None) { return; }
            WrapPanel WrapPanel = new WrapPanel();

            if (XBBinding is not null)
            {
                var xbBinding = XBBinding;
                CreateGamepadFakeGlobalVirtualAnnotation(xbBinding, ref WrapPanel);
                CreateGamepadBindingAnnotation(xbBinding, ref WrapPanel);
            }
            CreateRemapAnnotation(XBBinding, ref WrapPanel);
            Content = WrapPanel;
        }
        #endregion [Generate]

        #endregion [Methods]

        #region [Constructor]
        /// <summary>
        /// Runs once, before the first instance is created. If Application.Current is null at that
        /// time, nothing is merged. The FindResource calls in this class throw when a key cannot be
        /// found, while TryFindResource returns null.
        /// </summary>
        static XBBindingView()
        {
            // The view, the macro annotations and XBUtils' drawing helpers look their brushes,
            // drawings and styles up in the application's resources. The library's dictionary goes
            // first among the merged ones, so the host's own resources of the same keys win.
            Application.Current?.Resources.MergedDictionaries.Insert(0, new ResourceDictionary
            {
                Source = new Uri("/reWASDCommon;component/reWASDEngine/Services/OverlayAPI/OverlayResources.xaml", UriKind.Relative)
            });
        }

        public XBBindingView()
        {
            InitializeComponent();
            // Loaded can fire again each time the control re-enters a visual tree, and
            // CreateBindingView then rebuilds the row from the property values current at that
            // moment.
            Loaded += (object o, RoutedEventArgs e) =>
            {
                CreateBindingView();
            };
        }

        #endregion [Constructor]
    }
}
