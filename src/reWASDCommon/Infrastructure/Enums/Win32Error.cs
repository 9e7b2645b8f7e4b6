/*
 * Mirrors a subset of the Windows system error codes, so each value must equal its Windows code.
 * The gaps in the numbering follow Windows.
 */
namespace reWASDCommon.Infrastructure.Enums
{
    public enum Win32Error
    {
        ERROR_SUCCESS = 0,
        ERROR_INVALID_FUNCTION = 1,
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_PATH_NOT_FOUND = 3,
        ERROR_ACCESS_DENIED = 5,
        ERROR_INVALID_HANDLE = 6,
        ERROR_NOT_READY = 21,
        ERROR_NOT_SUPPORTED = 50,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_BUSY = 170
    }
}
