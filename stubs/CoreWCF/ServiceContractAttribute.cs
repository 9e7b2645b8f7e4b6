// Stand-in for CoreWCF (not served here): marks an interface as a service contract for the
// CoreWCF host.
using System;

namespace CoreWCF
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceContractAttribute : Attribute
    {
    }
}
