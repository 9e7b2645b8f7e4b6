/*
 * Defines the int-backed license type, feature status, server message and subscription enums used
 * inside the marshaled licensing structures.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
    public enum LicenseType : int
    {
        ltNotSelected,
        ltFree,
        ltTrial,
        ltPaid,
        ltSubscription
    }

    public enum FeatureLicenseStatus : int
    {
        /// <summary>
        /// Numbering starts at 1, so a zeroed FeatureState has status 0, which matches no member.
        /// </summary>
        flsNotActivated = 1,
        flsTrial,
        flsPaid
    }

    public enum ServerMessageType : int
    {
        smtError,
        smtWarning,
        smtInfo
    }

    public enum SubscriptionType : int
    {
        ltsFree,
        ltsPaid
    }
}
