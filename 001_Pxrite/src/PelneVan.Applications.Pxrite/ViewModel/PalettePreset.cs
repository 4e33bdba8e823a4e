/*
 * Builds the palette list for the palette picker. Palettes loaded from an XML document come first,
 * followed by view models of the current project's palettes. Switching projects runs
 * HookProjectEvents, which drops the cached project view models, moves the collection observer to
 * the new project and rebuilds the list. Any change to the project's palette collection also
 * rebuilds it, and each history change asks every listed palette to refresh its title. Load
 * replaces only the leading default entries and can be called at any time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Collections;
using PelneVan.Core;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    // Provides presets for the palette combobox.
    public class PalettePreset : ViewModelBase
    {
        // Cache of view models for permanent palettes.
        private readonly ViewCache<Model.ColorPalette, ColorPalette> vms;

        // Default palettes.
        private readonly List<ColorPalette> defaultPalettes;

        // All palettes.
        private readonly List<ColorPalette> palettes;

        // Observer for the project.
        private Observer projectObserver;

        // Observer for notification.
        private readonly Observer observer;

        // Constructor.
        public PalettePreset()
        {
            // Only project palettes get their view models through this cache; the default palettes
            // are built separately in Load.
            vms = new ViewCache<Model.ColorPalette, ColorPalette>
            {
                CreateView = x => new ColorPalette(x),
            };

            defaultPalettes = new List<ColorPalette>();
            palettes = new List<ColorPalette>();

            // Set observer for the observing various events.
            observer = new Observer();
            // Re-hooks whenever the workspace switches projects, so the cache, the observer and
            // the list follow the new project.
            observer.Attach(Workspace.Instance.CurrentProjectChanged, (a, b) => HookProjectEvents());
            Workspace.Instance.History.HistoryChanged += (a, b) =>
            {
                foreach (var palette in this.palettes)
                {
                    // Update whole titles of all palettes.
                    palette.PerformUpdateTitle();
                }
            };

            // Runs once at construction, so a project that is already open is listed before any
            // project-change event arrives.
            this.HookProjectEvents();
        }

        // Gets palettes.
        public IEnumerable<ColorPalette> Palettes
        {
            // Returns an array copy, so callers keep a fixed snapshot while UpdatePalettes clears
            // and refills the live list.
            get { return this.palettes.ToArray(); }
        }

        // Gets the default palette.
        public ColorPalette DefaultPalette
        {
            // Returns the first loaded default when Load has supplied any, otherwise the first
            // project palette; returns null when both groups are empty.
            get { return this.palettes.Count <= 0 ? null : this.palettes[0]; }
        }

        // Get.
        public ColorPalette Get(Model.ColorPalette model)
        {
            // Defaults are matched by reference on their Source model first; only a model not
            // found among them is looked up in the project cache.
            return this.defaultPalettes.FirstOrDefault(x => x.Source == model) ??
                this.vms.Get(model);
        }

        // Loads palettes from a document.
        public void Load(TextReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // The palettes are read from the Palettes of a full project document, so the reader
            // must hold that format; the rest of the project is not used.
            var document = new XmlProjectDocument();
            document.Load(reader);

            // Copy palettes.
            this.defaultPalettes.Clear();
            // Each default gets a new view model here, and the ones removed by the Clear above are
            // dropped.
            this.defaultPalettes.AddRange(document.Project.Palettes.Select(x => new ColorPalette(x)));
            this.UpdatePalettes();
        }

        // Subscribes to project events.
        private void HookProjectEvents()
        {
            // Clears the old project's cached view models before attaching to the new project, so
            // Get no longer returns views of a closed project.
            this.vms.Clear();

            // Detach previous observer.
            if (this.projectObserver != null)
            {
                this.projectObserver.DetachAll();
                this.projectObserver = null;
            }

            // Expose view models of palettes in the current project.
            if (Workspace.Instance.CurrentProject != null)
            {
                this.vms.Attach(Workspace.Instance.CurrentProject.Palettes);
            }

            if (Workspace.Instance.CurrentProject != null)
            {
                this.projectObserver = new Observer();
                this.projectObserver.Attach(Workspace.Instance.CurrentProject.Palettes.CollectionChanged,
                    (a, b) => UpdatePalettes());
            }

            this.UpdatePalettes();
        }

        // Updates palettes list.
        private void UpdatePalettes()
        {
            // Rebuilds from scratch with defaults first, then project palettes in project order;
            // e.g. 2 defaults and 3 project palettes occupy indices 0-1 and 2-4.
            this.palettes.Clear();
            this.palettes.AddRange(this.defaultPalettes);

            if (Workspace.Instance.CurrentProject != null)
            {
                this.palettes.AddRange(Workspace.Instance.CurrentProject.Palettes.Select(x => this.vms.Get(x)));
            }

            // Raises one notification for the whole list, and bindings then re-read it through the
            // Palettes copy.
            this.OnPropertyChanged(new PropertyChangedEventArgs("Palettes"));
        }
    }
}
