using System.Linq;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Utils.Extensions
{
    /// <summary>
    /// Request bytes as the service reads them: the fixed part, then the state union written for
    /// the controller's physical type, like REWASD_CONTROLLER_STATE_Extensions.GetBytes.
    /// </summary>
    public static class REWASD_REQUEST_RESPONSE_Extensions
    {
        public static byte[] GetBytes(this BelsaZo.REWASD_SET_CONTROLLER_STATE_REQUEST request, uint type)
        {
            return request.ObjectToByteArray()
                .Take(ServiceStructSizes.REWASD_SET_CONTROLLER_STATE_REQUEST_without_union_SIZE)
                .Concat(request.State.GetBytes(type))
                .ToArray();
        }
    }
}
