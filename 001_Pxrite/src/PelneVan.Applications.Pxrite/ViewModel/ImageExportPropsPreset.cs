/*
 * Holds a read-only observable list of export settings view models, assignable only inside the
 * class.
 */
namespace PelneVan.Applications.Pxrite.ViewModel
{
    using System.Collections.ObjectModel;

    public class ImageExportPropsPreset
    {
        public ReadOnlyObservableCollection<ImageExportProps> Items { get; private set; }
    }
}
