// Stand-in for CoreWCF (not served here): marks a method as an operation of a service contract for
// the CoreWCF host.
using System;

namespace CoreWCF
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute
    {
    }
}
