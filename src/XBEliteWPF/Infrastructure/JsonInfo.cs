/*
 * Three flags, false by default, recording whether mapping, user command and mask data exist.
 */
using JetBrains.Annotations;
using System.Runtime.CompilerServices;

namespace XBEliteWPF.Infrastructure
{
    public class JsonInfo
    {

        public bool IsMappingExist = false;
        public bool IsUserCommandExist = false;
        public bool IsMaskExist = false;
    }
}
