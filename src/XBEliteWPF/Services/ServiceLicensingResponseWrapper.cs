/*
 * Pairs a service licensing response of any type with a flag recording whether it is valid.
 */
namespace XBEliteWPF.Services
{
    public class ServiceLicensingResponseWrapper<T>
    {
        public T ServiceResponse;
        public bool IsResponseValid;

        public ServiceLicensingResponseWrapper(T serviceResponse, bool isResponseValid)
        {
            ServiceResponse = serviceResponse;
            IsResponseValid = isResponseValid;
        }
    }
}
