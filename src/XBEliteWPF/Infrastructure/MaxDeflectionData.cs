/*
 * Holds per-layer stick and gyro settings as five lists that InitMaxDeflectionData fills to equal
 * length, one default entry per layer.
 */
using JetBrains.Annotations;
using System.Collections.Generic;

namespace XBEliteWPF.Infrastructure
{

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct MaxDeflectionData
    {
        public List<ushort> VirtualLeftStickMaxDeflection;
        public List<ushort> VirtualRightStickMaxDeflection;
        public List<ushort> VirtualGyroMaxDeflection;
        public List<ushort> VirtualGyroInitialDeflection;
        public List<ushort> VirtualGyroMultiplierX;

        /// <summary>
        /// The lists are null in a fresh struct until this runs, and it replaces all five with new
        /// lists of layerTotal entries. For example, 3 layers give five lists of 3 items (32768,
        /// 32768, 50, 1, 300), and 0 or less gives empty lists. Calling it on a copy of the struct
        /// leaves the original unchanged.
        /// </summary>
        public void InitMaxDeflectionData(int layerTotal, ushort maxDeflection = 32768, ushort virtualGyroMaxDeflection = 50, ushort virtualGyroInitialDeflection = 1, ushort virtualGyroMultiplierX = 300)
        {
            VirtualLeftStickMaxDeflection = new List<ushort>();
            VirtualRightStickMaxDeflection = new List<ushort>();
            VirtualGyroMaxDeflection = new List<ushort>();
            VirtualGyroInitialDeflection = new List<ushort>();
            VirtualGyroMultiplierX = new List<ushort>();

            for (int i = 0; i < layerTotal; i++)
            {
                VirtualLeftStickMaxDeflection.Add(maxDeflection);
                VirtualRightStickMaxDeflection.Add(maxDeflection);
                VirtualGyroMaxDeflection.Add(virtualGyroMaxDeflection);
                VirtualGyroInitialDeflection.Add(virtualGyroInitialDeflection);
                VirtualGyroMultiplierX.Add(virtualGyroMultiplierX);
            }
        }
    }
}
