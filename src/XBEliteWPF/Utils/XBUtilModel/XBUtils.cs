using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace XBEliteWPF.Utils.XBUtilModel
{
    public static partial class XBUtils
    {
        /// <summary>
        /// The SHA-1 thumbprint (upper-case hex) of the certificate that signed the file; empty
        /// when the file carries no Authenticode signature.
        /// </summary>
        public static string GetCertThumbprint(string filePath)
        {
            try
            {
                return X509Certificate.CreateFromSignedFile(filePath).GetCertHashString();
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
        }
    }
}
