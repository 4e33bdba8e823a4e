/*
 * Holds the editor's shared state in one static instance: toolbox, undo history, user data, size
 * presets, command panel, screen sub-view, texture cache, the lazily created list view models and
 * the current project. Each history change refreshes the image list, if it exists, and invalidates
 * all three size presets. Switching projects clears the history and texture cache, resets the
 * sub-view, points the toolbox at the new project, raises CurrentProjectChanged and moves the
 * focused-screen subscription to the new project.
 */
using System;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Operations;
using Toolbox = PelneVan.Applications.Pxrite.Model.Toolbox;

namespace PelneVan.Applications.Pxrite {
	public class Workspace {
		/// <summary>
		/// Created when the type is initialised; Instance always returns this object.
		/// </summary>
		private static readonly Workspace instance = new Workspace();

		private readonly Toolbox toolbox;
		private readonly UndoableOperationHistory history;
		private readonly PxriteUserData userData;
		private readonly SizePreset imageSizePreset;
		private readonly SizePreset screenSizePreset;
		private readonly SizePreset clipSizePreset;
		private readonly CommandPanel commandPanel;
		private readonly ScreenSubView screenSubView;
		private readonly TextureCache textureCache;
		private readonly PelneVan.Core.Subject<PelneVan.Core.NotifyArgs> currentProjectChanged;
		private readonly PelneVan.Core.Observer currentProjectObserver;
		private ScreenList screenList;
		private ImageList imageList;
		private AnimationClipList clipList;
		private ColorPaletteList paletteList;
		private ColorTable colorTable;
		private Project currentProject;
		private Project previousProject;
		private TimeSpan historyUpdateTime;

		public Workspace() {
			this.toolbox = new Toolbox();
			this.history = new UndoableOperationHistory();
			this.userData = new PxriteUserData();
			this.imageSizePreset = new SizePreset(SizePresetTarget.Image);
			this.screenSizePreset = new SizePreset(SizePresetTarget.Screen);
			this.clipSizePreset = new SizePreset(SizePresetTarget.Clip);
			this.commandPanel = new CommandPanel();
			this.screenSubView = new ScreenSubView();
			this.textureCache = new TextureCache();
			this.currentProjectChanged = new PelneVan.Core.Subject<PelneVan.Core.NotifyArgs>();
			this.currentProjectObserver = new PelneVan.Core.Observer();
			// The field is checked directly rather than through the ImageList getter, so a history
			// change never creates the list just to refresh it.
			this.history.HistoryChanged += (a, b) => {
				if (this.imageList != null) {
					this.imageList.UpdateView();
				}
				this.UpdateSizePresets();
			};
		}

		public static Workspace Instance {
			get { return Workspace.instance; }
		}

		public Toolbox Toolbox {
			get { return this.toolbox; }
		}

		public UndoableOperationHistory History {
			get { return this.history; }
		}

		public PxriteUserData UserData {
			get { return this.userData; }
		}

		public SizePreset ImageSizePreset {
			get { return this.imageSizePreset; }
		}

		public SizePreset ScreenSizePreset {
			get { return this.screenSizePreset; }
		}

		public SizePreset ClipSizePreset {
			get { return this.clipSizePreset; }
		}

		public CommandPanel CommandPanel {
			get { return this.commandPanel; }
		}

		/// <summary>
		/// Created on first access and reused afterwards. ImageList, ClipList, PaletteList and
		/// ColorTable work the same way.
		/// </summary>
		public ScreenList ScreenList {
			get {
				if (this.screenList == null) {
					this.screenList = new ScreenList();
				}
				return this.screenList;
			}
		}

		public ImageList ImageList {
			get {
				if (this.imageList == null) {
					this.imageList = new ImageList();
				}
				return this.imageList;
			}
		}

		public AnimationClipList ClipList {
			get {
				if (this.clipList == null) {
					this.clipList = new AnimationClipList();
				}
				return this.clipList;
			}
		}

		public ColorPaletteList PaletteList {
			get {
				if (this.paletteList == null) {
					this.paletteList = new ColorPaletteList();
				}
				return this.paletteList;
			}
		}

		public ColorTable ColorTable {
			get {
				if (this.colorTable == null) {
					this.colorTable = new ColorTable();
				}
				return this.colorTable;
			}
		}

		public ScreenSubView ScreenSubView {
			get { return this.screenSubView; }
		}

		public TextureCache TextureCache {
			get { return this.textureCache; }
		}

		public Project CurrentProject {
			get { return this.currentProject; }
			set {
				if (value == this.currentProject) {
					return;
				}
				// Saved before anything is cleared, so PreviousProject still names the project
				// being left.
				this.previousProject = this.currentProject;

				// Operations and textures from the old project are discarded, so undo cannot reach
				// into a project that is no longer shown.
				this.history.Clear();
				this.textureCache.Clear();

				this.screenSubView.Screen = null;
				this.toolbox.Project = value;
				this.currentProject = value;
				// By the time subscribers run, CurrentProject already returns the new value, but
				// the focused-screen handler is not yet attached.
				this.currentProjectChanged.Notify(this, PelneVan.Core.NotifyArgs.Empty);

				// Drops the handler on the old project's FocusedScreenChanged; a null project gets
				// no new handler.
				this.currentProjectObserver.DetachAll();
				if (this.currentProject != null) {
					this.currentProjectObserver.Attach(this.currentProject.FocusedScreenChanged, (a, b) => {
						// Reads currentProject when the event fires and builds a fresh screen view
						// model for its focused screen.
						this.screenSubView.Screen = this.ScreenList.CreateViewModel(this.currentProject.FocusedScreen);
					});
				}

				this.UpdateSizePresets();
			}
		}

		public PelneVan.Core.Subject<PelneVan.Core.NotifyArgs> CurrentProjectChanged {
			get { return this.currentProjectChanged; }
		}

		public Project PreviousProject {
			get { return this.previousProject; }
		}

		public PelneVan.Media.Vector2I? ContextMenuOpenedLocation { get; set; }

		public PelneVan.Media.Vector2I CanvasCenter { get; set; }

		/// <summary>
		/// TimeChanged is raised only when the value actually changes.
		/// </summary>
		public TimeSpan HistoryUpdateTime {
			get { return this.historyUpdateTime; }
			set {
				if (value == this.historyUpdateTime) {
					return;
				}
				this.historyUpdateTime = value;
				this.OnTimeChanged(EventArgs.Empty);
			}
		}

		public event EventHandler TimeChanged;

		protected virtual void OnTimeChanged(EventArgs e) {
			EventHandler handler = this.TimeChanged;
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Called from the history handler and the project setter, so the presets' item lists are
		/// rebuilt after edits and project switches.
		/// </summary>
		private void UpdateSizePresets() {
			this.imageSizePreset.InvalidateItems();
			this.screenSizePreset.InvalidateItems();
			this.clipSizePreset.InvalidateItems();
		}
	}
}
