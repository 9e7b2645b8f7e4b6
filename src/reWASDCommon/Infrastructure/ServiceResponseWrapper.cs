/*
 * Pairs a service response of any type with a flag telling callers whether that response is valid.
 */
namespace reWASDCommon.Infrastructure
{
    public class ServiceResponseWrapper<T>
    {
        public T ServiceResponse;
        public bool IsResponseValid;

        public ServiceResponseWrapper(T serviceResponse, bool isResponseValid)
        {
            ServiceResponse = serviceResponse;
            IsResponseValid = isResponseValid;
        }
    }
}
