/*
 * Keeps the list of the current project's screens for a docked panel, optionally narrowed by a
 * title filter. It also exposes the project's focused and previously focused screens, found in
 * that list. Screen view models come from one cache, which is attached to the current project's
 * screens and detached from the previous project's on each project switch. A change to the
 * project's screen collection or to the filter refills the list. Each history change makes every
 * listed screen rebuild its drawn objects.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PelneVan.Core;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    public class ScreenList : ViewModelBase
    {
        // Observer for notification.
        private readonly Observer observer;

        // Observer for project.
        private Observer projectObserver;

        // Viewmodels of project screens.
        private readonly ViewCache<Model.Screen, Screen> vms;

        // List of opened screens.
        private readonly ObservableCollection<Screen> screens;
        private readonly ReadOnlyObservableCollection<Screen> screensReadOnly;

        // String to filter by the name.
        private string filter;

        // Constructor.
        public ScreenList()
        {
            this.vms = new ViewCache<Model.Screen, Screen>
            {
                CreateView = x => new Screen(x)
            };
            this.screens = new ObservableCollection<Screen>();
            this.screensReadOnly = new ReadOnlyObservableCollection<Screen>(this.screens);

            // Register observers for changing project or screens.
            observer = new Observer();
            // Re-hooks on each project switch so the cache, the project observer and the list
            // follow the new project.
            observer.Attach(Workspace.Instance.CurrentProjectChanged, (a, b) => this.HookProjectEvents());
            // Only screens currently in the filtered list refresh their drawn objects.
            Workspace.Instance.History.HistoryChanged += (a, b) => this.UpdateObjects();

            // Runs at construction so an already open project is listed at once.
            this.HookProjectEvents();
        }

        // Docking properties.
        public string ContentId
        {
            // Constant identifier for the docking layout, the same on every read.
            get { return "1e0c922a-8c80-4033-ada6-b4260d3cb934"; }
        }
        public string DocumentTitle
        {
            get { return UITexts.ScreenList; }
        }

        // Gets or sets name to filter by.
        public string Filter
        {
            get { return this.filter; }
            set
            {
                // The comparison ignores case, as the filtering does, so typing "Map" after "map"
                // does not refill the list; null compared with null also counts as equal.
                if (string.Equals(value, this.filter, StringComparison.OrdinalIgnoreCase))
                    return;

                this.filter = value;
                this.UpdateScreens();
            }
        }

        // Gets screens.
        public ReadOnlyObservableCollection<Screen> Screens
        {
            get { return this.screensReadOnly; }
        }

        // Gets a previously focused screen.
        public Screen PreviousScreen
        {
            get
            {
                if (Workspace.Instance.CurrentProject == null)
                    return null;

                var previousFocused = Workspace.Instance.CurrentProject.PreviousFocusedScreen;
                // Found by model reference among the listed screens, so a screen hidden by the
                // filter yields null.
                return this.screens.FirstOrDefault(item => item.Source == previousFocused);
            }
        }

        // Gets the current focused screen.
        public Screen SelectedScreen
        {
            get
            {
                if (Workspace.Instance.CurrentProject == null)
                    return null;
                else
                {
                    var currentFocused = Workspace.Instance.CurrentProject.FocusedScreen;
                    // Same lookup as PreviousScreen; the result is null when there is no project,
                    // no focused screen, or the focused screen is filtered out.
                    return this.screens.FirstOrDefault(item => item.Source == currentFocused);
                }
            }
            set
            {
                if (Workspace.Instance.CurrentProject == null)
                    return;

                // Writes the focus to the project model only; the change notification comes back
                // through the FocusedScreenChanged handler.
                Workspace.Instance.CurrentProject.FocusedScreen = value == null ? null : value.Source;
            }
        }

        // Gets title of the current focused screen.
        public string SelectedScreenTitle
        {
            get
            {
                var screen = this.SelectedScreen;
                // Falls back to the None text when SelectedScreen is null.
                return screen == null ? UITexts.None : UITextHelper.GetTitle(screen.Title);
            }
        }

        // Make a view model of screen.
        public ViewModel.Screen CreateViewModel(Model.Screen model)
        {
            // Uses the same cache that fills Screens.
            return this.vms.Get(model);
        }

        // Subscribes project events.
        private void HookProjectEvents()
        {
            // Detach previous observer.
            if (Workspace.Instance.PreviousProject != null)
            {
                // Detaches the cache from the project being left, which the workspace supplies as
                // PreviousProject, rather than from a field kept here.
                this.vms.Detach(Workspace.Instance.PreviousProject.Screens);
            }
            if (this.projectObserver != null)
            {
                this.projectObserver.DetachAll();
                this.projectObserver = null;
            }

            if (Workspace.Instance.CurrentProject != null)
            {
                this.vms.Attach(Workspace.Instance.CurrentProject.Screens);
            }

            if (Workspace.Instance.CurrentProject != null)
            {
                this.projectObserver = new Observer();
                this.projectObserver
                    .Attach(Workspace.Instance.CurrentProject.FocusedScreenChanged, (sender, args) =>
                {
                    this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedScreen"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedScreenTitle"));
                });
                // Adding or removing a screen refills the list through UpdateScreens.
                this.projectObserver.Attach(Workspace.Instance.CurrentProject.Screens.CollectionChanged, (a, b) => this.UpdateScreens());
            }

            this.UpdateScreens();
        }

        // Updates screen list.
        private void UpdateScreens()
        {
            // The list is cleared first, so with no project it ends up empty.
            this.screens.Clear();

            if (Workspace.Instance.CurrentProject == null)
                return;

            // Make a list of screens filtered with filter string.
            var source = string.IsNullOrEmpty(this.filter) ? (Func<System.Collections.Generic.IEnumerable<Model.Screen>>)(() => Workspace.Instance.CurrentProject.Screens) :
                () => Workspace.Instance.CurrentProject.Screens.Where(x => x.Info.Title == null ||
                    x.Info.Title.IndexOf(this.filter, StringComparison.OrdinalIgnoreCase) >= 0);
            // Without a filter every screen is listed. Otherwise a screen stays if its title is
            // null or contains the filter ignoring case; e.g. "map" keeps "World Map" and an
            // untitled screen but drops "Title". Reset refills the list with each kept model's
            // cached view model.
            screens.Reset(source(), x => this.vms.Get(x));

            // Announce the focused screen once the list is refilled.
            this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedScreen"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedScreenTitle"));
        }

        // Updates sprites in all screens.
        private void UpdateObjects()
        {
            foreach (var item in this.screens)
            {
                // Each screen rebuilds its frames and sprites from its model.
                item.UpdateObjects();
            }
        }
    }
}
