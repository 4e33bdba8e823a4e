/*
 * Mirrors the current project's palette collection as palette view models for a list pane, and
 * passes the project's focused palette in both directions. On each project switch, hooks and the
 * view cache are taken off the previous project, put on the new one, and the list is refilled.
 * From then on, ObservableCollectionHelper keeps the list in step with the model collection. The
 * ViewCache gives one view model per model palette, so the list and FocusedPalette work with the
 * same instances. History changes only refresh the palette titles.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    public class ColorPaletteList : ViewModelBase
    {
        /// <summary>
        /// Builds a view model on demand for each model palette; it is attached to one project's
        /// palette collection at a time.
        /// </summary>
        readonly ViewCache<PelneVan.Applications.Pxrite.Model.ColorPalette, ColorPalette> vms =
            new ViewCache<PelneVan.Applications.Pxrite.Model.ColorPalette, ColorPalette> { CreateView = x => new ColorPalette(x) };
        readonly ObservableCollection<ColorPalette> palettes = new ObservableCollection<ColorPalette>();
        readonly ReadOnlyObservableCollection<ColorPalette> palettesReadOnly;
        readonly Observer observer = new Observer();
        /// <summary>
        /// Subscriptions for the current project only; they are replaced on each switch so that
        /// events from an old project no longer reach this list.
        /// </summary>
        Observer projectObserver;

        //========================================================
        public string ContentId { get { return "82bf6fa9-3eb0-4013-904d-acce8ebca774"; } }
        public string DocumentTitle { get { return UITexts.PaletteList; } }

        public ReadOnlyObservableCollection<ColorPalette> Palettes { get { return this.palettesReadOnly; } }

        public ColorPalette FocusedPalette
        {
            get
            {
                if (Workspace.Instance.CurrentProject == null)
                {
                    return null;
                }
                // Maps the project's focused model palette to its view model in the list; null if
                // there is no project or no match.
                return this.palettes.FirstOrDefault(item => item.Source == Workspace.Instance.CurrentProject.FocusedPalette);
            }
            set
            {
                if (Workspace.Instance.CurrentProject == null)
                {
                    return;
                }
                // Null clears the project's focus; the getter's notification then comes back
                // through FocusedPaletteChanged.
                Workspace.Instance.CurrentProject.FocusedPalette = (value != null) ? value.Source : null;
            }
        }

        public ColorPaletteList()
        {
            this.palettesReadOnly = new ReadOnlyObservableCollection<ColorPalette>(this.palettes);

            this.observer.Attach(Workspace.Instance.CurrentProjectChanged, (sender, e) => this.HookProjectEvents());
            // A title can depend on which images use the palette, so all titles are announced
            // again after any history change.
            Workspace.Instance.History.HistoryChanged += (sender, e) =>
            {
                foreach (var item in this.palettes)
                {
                    item.PerformUpdateTitle();
                }
            };
            this.HookProjectEvents();
        }

        void HookProjectEvents()
        {
            //  前プロジェクトからイベントフックを解除する。
            if (Workspace.Instance.PreviousProject != null)
            {
                // Takes the view cache off the previous project's palette collection before
                // attaching it to the new one.
                this.vms.Detach(Workspace.Instance.PreviousProject.Palettes);
            }
            if (this.projectObserver != null)
            {
                this.projectObserver.DetachAll();
                this.projectObserver = null;
            }

            //  新プロジェクトにイベントフックを設定する。
            if (Workspace.Instance.CurrentProject != null)
            {
                this.vms.Attach(Workspace.Instance.CurrentProject.Palettes);
            }
            if (Workspace.Instance.CurrentProject != null)
            {
                this.projectObserver = new Observer();
                this.projectObserver.Attach(Workspace.Instance.CurrentProject.FocusedPaletteChanged, (sender, e) => this.OnPropertyChanged(new PropertyChangedEventArgs("FocusedPalette")));

                // Keeps palettes in step as items are added to or removed from the model
                // collection, converting each item through the cache.
                ObservableCollectionHelper.Attach(this.projectObserver, Workspace.Instance.CurrentProject.Palettes, this.palettes, x => this.vms.Get(x));
            }

            // Refills the whole list on every switch, including to no project.
            this.UpdatePalettes();
        }

        void UpdatePalettes()
        {
            // Clearing before the null check makes closing the project leave the list empty.
            this.palettes.Clear();
            if (Workspace.Instance.CurrentProject == null)
            {
                return;
            }

            this.palettes.Reset(Workspace.Instance.CurrentProject.Palettes, x => this.vms.Get(x));
        }
    }
}
