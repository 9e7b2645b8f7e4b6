// Stand-in for the requests to the remap service (a host, not part of this library) that the
// library makes. The service's request to open a file to all users is not in the code, so the
// file is opened here with DSUtils.GrantAccess, the program's own way of doing it; file ACLs
// exist on Windows only, elsewhere the file is left as it is.
using System;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;

namespace reWASDCommon.Services
{
    public class XBServiceCommunicatorLite
    {
        private static readonly XBServiceCommunicatorLite _instance = new XBServiceCommunicatorLite();

        public static Task<XBServiceCommunicatorLite> GetInstance()
        {
            return Task.FromResult(_instance);
        }

        /// <summary>
        /// Gives every user full control of the file, so the service and all users can rewrite it.
        /// </summary>
        public Task SetFileUsersFullAccess(string filePath)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                DSUtils.GrantAccess(filePath);
            }

            return Task.CompletedTask;
        }
    }
}
