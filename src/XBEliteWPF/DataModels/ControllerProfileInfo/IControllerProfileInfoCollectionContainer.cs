/*
 * Lets an implementer expose a settable array of profile info collections.
 */
namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    public interface IControllerProfileInfoCollectionContainer
    {
        public ControllerProfileInfoCollection[] ControllerProfileInfoCollections { get; set; }
    }
}
