/*
 * Lets any implementer expose a settable AdminOperationsDecider instance.
 */
using XBEliteWPF.Utils;

namespace XBEliteWPF.Infrastructure;

public interface IAdminOperationsDeciderContainer
{
    public AdminOperationsDecider AdminOperationsDecider { get; set; }
}
