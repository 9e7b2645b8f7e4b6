namespace reWASDCommon.Infrastructure.SupportedControllers
{
	using reWASDCommon.Infrastructure.Enums;

	/// <summary>Defines the <see cref="PelvinoNexusBT" /></summary>
	internal class PelvinoNexusBT : PelvinoNexusUSB
	{
		#region Overrides

		/// <summary>Gets the ControllerType</summary>
		public override ControllerTypeEnum ControllerType => ControllerTypeEnum.PelvinoNexusBT;

		/// <summary>Gets the ServiceControllerType</summary>
		public override uint ServiceControllerType => 2;

		/// <summary>Gets the Icon</summary>
		public override string Icon => "MiniGamepadPelvinoNexus";

		/// <summary>Gets the IconBT</summary>
		public override string IconBT => "MiniGamepadPelvinoNexusBluetooth";

		#endregion Overrides
	}
}
