namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    /// <summary>
    /// Base of the left, right and additional thumbstick groups.
    /// </summary>
    public abstract class BaseStickDirectionalGroup : BaseDirectionalAnalogGroup
    {
        protected BaseStickDirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public override bool IsDiagonalDirectionsAllowed => true;

        /// <summary>
        /// Changes the hardware applies itself: a remapped or unmapped direction, the hardware
        /// dead zone or a changed response curve.
        /// </summary>
        public bool IsHardwareChangesPresent => IsAnyDirectionRemapedOrUnmapped || IsHardwareDeadzone || !IsSensitivityDefault();
    }
}
