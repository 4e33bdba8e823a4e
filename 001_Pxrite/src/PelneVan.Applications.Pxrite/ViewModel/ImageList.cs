/*
 * Keeps a filtered, read-only list of Image view models for the current project's images and
 * exposes which one is focused. A ViewCache supplies the view models. The cache is attached to the
 * current project's image collection and detached from the previous one whenever the workspace
 * switches projects. A per-project observer rebuilds the list on collection changes and forwards
 * focus changes. That observer is discarded and recreated on each switch. The whole list is
 * rebuilt whenever the filter, the project or its images change.
 */
namespace PelneVan.Applications.Pxrite.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using PelneVan.Core;
    using Model = PelneVan.Applications.Pxrite.Model;

    public class ImageList : ViewModelBase
    {
        /// <summary>
        /// The factory wraps a model image in a new Image view model when the cache needs one.
        /// </summary>
        private readonly ViewCache<Model.Image, Image> vms = new ViewCache<Model.Image, Image>
        {
            CreateView = x => new Image(x),
        };

        private readonly ObservableCollection<Image> images = new ObservableCollection<Image>();
        private readonly ReadOnlyObservableCollection<Image> imagesReadOnly;
        private readonly Observer observer;
        /// <summary>
        /// This is null while no project is open and is replaced on every project switch, unlike
        /// the workspace-level observer.
        /// </summary>
        private Observer projectObserver;

        private string filter;

        public ImageList()
        {
            this.imagesReadOnly = new ReadOnlyObservableCollection<Image>(this.images);
            this.observer = new Observer();
            // A project switch re-runs the whole hook sequence, which also rebuilds the list.
            this.observer.Attach(Workspace.Instance.CurrentProjectChanged, (sender, args) =>
                {
                    this.HookProjectEvents();
                });

            // Called directly as well, so a project already open at construction is hooked without
            // waiting for a change event.
            this.HookProjectEvents();
        }

        public string ContentId
        {
            get { return "cd5489d2-d3b2-4cf7-a698-76975e90b2ee"; }
        }

        public string DocumentTitle
        {
            get { return UITexts.ImageList; }
        }

        public string Filter
        {
            get { return this.filter; }
            set
            {
                // The comparison ignores case, so changing "Tree" to "tree" neither rebuilds nor
                // stores the new casing.
                if (string.Equals(value, this.filter, StringComparison.OrdinalIgnoreCase))
                    return;

                this.filter = value;
                this.UpdateImages();
            }
        }

        public ReadOnlyObservableCollection<Image> Images
        {
            get { return this.imagesReadOnly; }
        }

        /// <summary>
        /// The match is searched only among filtered images, so a focused image hidden by the
        /// filter reads as null.
        /// </summary>
        public Image FocusedImage
        {
            get
            {
                if (Workspace.Instance.CurrentProject == null)
                    return null;

                return this.images
                    .FirstOrDefault(x => x.Source == Workspace.Instance.CurrentProject.FocusedImage);
            }
            set
            {
                if (Workspace.Instance.CurrentProject == null)
                    return;

                // The value is stored on the project, and this list re-announces FocusedImage when
                // the project's FocusedImageChanged fires.
                Workspace.Instance.CurrentProject.FocusedImage = value != null ? value.Source : null;
            }
        }

        /// <summary>
        /// Only images passing the current filter are refreshed.
        /// </summary>
        public void UpdateView()
        {
            foreach (var image in this.images)
                image.UpdateView();
        }

        private void HookProjectEvents()
        {
            // The previous project's collection is detached before the current one is attached, so
            // the cache never follows both.
            if (Workspace.Instance.PreviousProject != null)
                this.vms.Detach(Workspace.Instance.PreviousProject.Images);

            if (this.projectObserver != null)
            {
                // Detaching first stops the old project's events from rebuilding this list after
                // the switch.
                this.projectObserver.DetachAll();
                this.projectObserver = null;
            }

            if (Workspace.Instance.CurrentProject != null)
                this.vms.Attach(Workspace.Instance.CurrentProject.Images);

            if (Workspace.Instance.CurrentProject != null)
            {
                this.projectObserver = new Observer();
                this.projectObserver.Attach(
                    Workspace.Instance.CurrentProject.FocusedImageChanged,
                    (sender, args) =>
                    {
                        this.OnPropertyChanged(new PropertyChangedEventArgs("FocusedImage"));
                    });
                this.projectObserver.Attach(
                    Workspace.Instance.CurrentProject.Images.CollectionChanged,
                    (sender, args) =>
                    {
                        this.UpdateImages();
                    });
            }

            this.UpdateImages();
        }

        private void UpdateImages()
        {
            // Clearing first leaves the list empty when no project is open.
            this.images.Clear();

            if (Workspace.Instance.CurrentProject == null)
                return;

            // The filter is split into terms once, and each image's Info is tested against them.
            var terms = SearchFilter.SplitTerms(this.filter);

            ObservableCollectionHelper.Reset(
                this.images,
                Workspace.Instance.CurrentProject.Images
                    .Where(x => SearchFilter.IsMatch(x.Info, terms)),
                x => this.vms.Get(x));
        }
    }
}
