/*
 * An observable list of relations, so bound views update on add or remove.
 */
using System.Collections.ObjectModel;

namespace XBEliteWPF.Infrastructure.ExternalDeviceRelations
{
    public class ExternalDeviceRelationsCollection : ObservableCollection<ExternalDeviceRelation>
    {
    }
}
