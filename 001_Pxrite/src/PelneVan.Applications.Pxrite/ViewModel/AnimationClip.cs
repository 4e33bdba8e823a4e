/*
 * Wraps a model animation clip and its frames as WPF-bindable view models. The clip view model
 * subscribes through an Observer to the owning document's background colour and sprite collection
 * and to the clip's title and size, and turns those events into property-change notifications or
 * cache invalidations. It mirrors the model's frame list into frame view models through a shared
 * converter. Its title, size, duration and move edits all build an operation from a factory, undo
 * the last visible history entry when it is the same kind of operation on the same entities, and
 * then execute, so a run of such edits leaves one history entry. Each frame view model lazily
 * renders its sprites into a frozen bitmap and drops it whenever the texture cache reports an
 * update.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Media.Wpf;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.ViewModel {
	/// <summary>
	/// Base for these view models; subclasses raise PropertyChanged by name through
	/// OnPropertyChanged.
	/// </summary>
	public abstract class ViewModelBase : INotifyPropertyChanged {
		protected ViewModelBase() {
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
			// Reading the event into a local first means a handler removed between the null check
			// and the call cannot cause a NullReferenceException.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null) {
				handler(this, e);
			}
		}
	}

	public class AnimationClip : ViewModelBase {
		private readonly PelneVan.Applications.Pxrite.Model.AnimationClip source;
		private readonly ObservableCollection<AnimationClipFrame> frames;
		private readonly ReadOnlyObservableCollection<AnimationClipFrame> framesReadOnly;
		private readonly ObservableCollection<AnimationClipFrame> selectedFrames;
		/// <summary>
		/// Holds every subscription made in the constructor, including the link that keeps the
		/// frames collection in step with the model.
		/// </summary>
		private readonly Observer observer;

		private AnimationClipFrame selectedFrame;
		private Brush background;

		public AnimationClip(PelneVan.Applications.Pxrite.Model.AnimationClip source) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}

			this.source = source;
			this.frames = new ObservableCollection<AnimationClipFrame>();
			this.framesReadOnly = new ReadOnlyObservableCollection<AnimationClipFrame>(this.frames);
			this.selectedFrames = new ObservableCollection<AnimationClipFrame>();
			// The same converter is used for the initial fill and for later mirrored changes, so
			// every frame view model has this clip as its owner.
			Converter<PelneVan.Applications.Pxrite.Model.AnimationClipFrame, AnimationClipFrame> converter = x => new AnimationClipFrame(x, this);

			this.observer = new Observer();
			this.observer.Attach(this.source.Owner.BackgroundColorChanged, (a, b) => {
				this.InvalidateBackground();
			});
			// Any change to the owner's sprite list may alter what a frame draws, so every frame
			// drops its cached texture.
			this.observer.Attach(this.source.Owner.Sprites.CollectionChanged, (a, b) => {
				this.InvalidateTextures();
			});

			this.observer.Attach(this.source.Info.TitleChanged, (a, b) => {
				this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("EditableTitle"));
			});
			this.observer.Attach(this.source.SizeChanged, (a, b) => {
				this.OnPropertyChanged(new PropertyChangedEventArgs("Size"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("Width"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("Height"));
			});
			// Attach links later changes of the model frames to this collection. Reset then fills
			// the collection from the frames that already exist.
			this.observer.Attach(this.source.Frames, this.frames, converter);
			this.frames.Reset(this.source.Frames, converter);
		}

		public PelneVan.Applications.Pxrite.Model.AnimationClip Source {
			get { return this.source; }
		}

		public string Title {
			get { return UITextHelper.GetTitle(this.source.Info.Title); }
		}

		public string EditableTitle {
			get { return this.source.Info.Title; }
			set {
				// The factory is called once as a check and again to execute, so each call builds
				// a new operation with a fresh timestamp. A null result ends the setter without
				// touching history.
				Func<UndoableOperation> action = () => MetadataOperations.SetTitle(this.source.Info, value, DateTime.Now);
				if (action() == null) {
					return;
				}

				Workspace workspace = Workspace.Instance;
				// If the last visible operation set the title of this same metadata, it is undone
				// first. The second action() runs after that undo, so the new operation starts
				// from the state before the run of edits.
				EntityOperation<Metadata> operation = workspace.History.PreviousVisibleOperation as EntityOperation<Metadata>;
				if (operation != null) {
					if (operation.IsSame(new[] { source.Info }, MetadataOperations.SetTitleOperationCode)) {
						workspace.History.Undo();
					}
				}
				workspace.History.Execute(UITexts.SetClipTitle, action());
			}
		}

		public Size Size {
			get { return this.source.Size.ToSize(); }
			set {
				// The WPF Size is converted to the model's integer vector before the operation is
				// built. The history handling below follows the same steps as EditableTitle.
				Func<UndoableOperation> action = () => AnimationClipOperations.SetSize(this.source, value.ToVector2I(), DateTime.Now);
				if (action() == null) {
					return;
				}

				Workspace workspace = Workspace.Instance;
				EntityOperation<PelneVan.Applications.Pxrite.Model.AnimationClip> operation = workspace.History.PreviousVisibleOperation as EntityOperation<PelneVan.Applications.Pxrite.Model.AnimationClip>;
				if (operation != null) {
					if (operation.IsSame(new[] { source }, AnimationClipOperations.SetSizeOperationCode)) {
						workspace.History.Undo();
					}
				}
				workspace.History.Execute(UITexts.SetClipSize, action());
			}
		}

		public int Width {
			get { return this.source.Size.X; }
		}

		public int Height {
			get { return this.source.Size.Y; }
		}

		/// <summary>
		/// The brush is built on first read and cached until InvalidateBackground clears it.
		/// </summary>
		public Brush Background {
			get { return this.background ?? (this.background = MakeBackground()); }
		}

		/// <summary>
		/// Shows the first frame's texture as the clip thumbnail, or null when the clip has no
		/// frames.
		/// </summary>
		public ImageSource Texture {
			get {
				AnimationClipFrame frame = this.frames.FirstOrDefault();
				if (frame == null) {
					return null;
				}
				return frame.Texture;
			}
		}

		public ReadOnlyObservableCollection<AnimationClipFrame> Frames {
			get { return this.framesReadOnly; }
		}

		public AnimationClipFrame SelectedFrame {
			get { return this.selectedFrame; }
			set {
				if (value == this.selectedFrame) {
					return;
				}
				this.selectedFrame = value;
				this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedFrame"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedFrameDuration"));
			}
		}

		public ObservableCollection<AnimationClipFrame> SelectedFrames {
			get { return this.selectedFrames; }
		}

		/// <summary>
		/// Reads only SelectedFrame, but the setter writes every frame in SelectedFrames. For
		/// example, with two frames selected, setting 100 gives both frames 100 ms.
		/// </summary>
		public int? SelectedFrameDuration {
			get {
				if (this.selectedFrame == null) {
					return null;
				}
				return this.selectedFrame.Duration;
			}
			set {
				var srcFrames = this.SortSelectedFrameModels();
				if (srcFrames == null) {
					return;
				}

				// A null value becomes GetValueOrDefault() = 0, so clearing the field sets a zero
				// duration.
				Func<UndoableOperation> action = () => AnimationClipFrameOperations.SetDuration(DateTime.Now, srcFrames, TimeSpan.FromMilliseconds(value.GetValueOrDefault()));
				if (action() == null) {
					return;
				}

				Workspace workspace = Workspace.Instance;
				EntityOperation<PelneVan.Applications.Pxrite.Model.AnimationClipFrame> operation = workspace.History.PreviousVisibleOperation as EntityOperation<PelneVan.Applications.Pxrite.Model.AnimationClipFrame>;
				if (operation != null) {
					if (operation.IsSame(srcFrames, AnimationClipFrameOperations.SetDurationOperationCode)) {
						workspace.History.Undo();
					}
				}
				workspace.History.Execute(UITexts.SetFrameDuration, action());
			}
		}

		public SizePreset SizePreset {
			get { return Workspace.Instance.ClipSizePreset; }
		}

		/// <summary>
		/// Returns false when there is nothing to move or no operation is produced; otherwise it
		/// returns the result of History.Execute.
		/// </summary>
		public bool MoveSelectedFrames(int index) {
			var srcFrames = this.SortSelectedFrameModels();
			if (srcFrames == null) {
				return false;
			}

			// Successive moves of the same frames are merged into one history entry, in the same
			// way as the setters above.
			Func<UndoableOperation> action = () => AnimationClipFrameOperations.Move(DateTime.Now, srcFrames, index);
			if (action() == null) {
				return false;
			}

			Workspace workspace = Workspace.Instance;
			EntityOperation<PelneVan.Applications.Pxrite.Model.AnimationClipFrame> operation = workspace.History.PreviousVisibleOperation as EntityOperation<PelneVan.Applications.Pxrite.Model.AnimationClipFrame>;
			if (operation != null) {
				if (operation.IsSame(srcFrames, AnimationClipFrameOperations.MoveOperationCode)) {
					workspace.History.Undo();
				}
			}
			return workspace.History.Execute(UITexts.MoveFrames, action());
		}

		public void InvalidateBackgrounds() {
			foreach (AnimationClipFrame frame in this.frames) {
				frame.InvalidateBackground();
			}
		}

		public void InvalidateTextures() {
			foreach (AnimationClipFrame frame in this.frames) {
				frame.InvalidateTexture();
			}
		}

		/// <summary>
		/// Null entries are dropped and the rest are mapped to their model frames before
		/// SortByIndex orders them. Callers treat a null result as nothing to act on.
		/// </summary>
		private PelneVan.Applications.Pxrite.Model.AnimationClipFrame[] SortSelectedFrameModels() {
			return this.selectedFrames.Where(x => x != null).Select(x => x.Source).SortByIndex();
		}

		/// <summary>
		/// Frames read Background from this clip, so after the cached brush is cleared, each frame
		/// must also raise its own Background notification.
		/// </summary>
		private void InvalidateBackground() {
			this.background = null;
			this.OnPropertyChanged(new PropertyChangedEventArgs("Background"));
			this.InvalidateBackgrounds();
		}

		private Brush MakeBackground() {
			return new SolidColorBrush(this.source.Owner.BackgroundColor.ToWpfColor());
		}
	}

	/// <summary>
	/// View model for one frame. Its size and background come from the owning clip view model, and
	/// its position, duration and sprites come from its model frame.
	/// </summary>
	public class AnimationClipFrame : ViewModelBase {
		private readonly PelneVan.Applications.Pxrite.Model.AnimationClipFrame source;
		private readonly AnimationClip owner;
		private readonly Observer observer;

		private int zIndex;
		private ImageSource texture;

		public AnimationClipFrame(PelneVan.Applications.Pxrite.Model.AnimationClipFrame source, AnimationClip owner) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (owner == null) {
				throw new ArgumentNullException("owner");
			}
			this.source = source;
			this.owner = owner;

			this.observer = new Observer();
			this.observer.Attach(this.source.Owner.SizeChanged, (a, b) => {
				this.OnPropertyChanged(new PropertyChangedEventArgs("Width"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("Height"));
			});
			this.observer.Attach(this.source.LocationChanged, (a, b) => {
				this.OnPropertyChanged(new PropertyChangedEventArgs("Left"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("Top"));
			});
			this.observer.Attach(this.source.DurationChanged, (a, b) => {
				this.OnPropertyChanged(new PropertyChangedEventArgs("Duration"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("DurationText"));
			});
			// The handler ignores which sprite changed, so any texture cache update invalidates
			// every frame.
			this.observer.Attach(Workspace.Instance.TextureCache.TextureUpdated, (a, b) => {
				this.InvalidateTexture();
			});
		}

		public PelneVan.Applications.Pxrite.Model.AnimationClipFrame Source {
			get { return this.source; }
		}

		public int Left {
			get { return this.source.Location.X; }
		}

		public int Top {
			get { return this.source.Location.Y; }
		}

		public int Width {
			get { return this.owner.Width; }
		}

		public int Height {
			get { return this.owner.Height; }
		}

		/// <summary>
		/// ZIndex is kept only in the view model and is not written to the model.
		/// </summary>
		public int ZIndex {
			get { return this.zIndex; }
			set {
				if (value == this.zIndex) {
					return;
				}
				this.zIndex = value;
				this.OnPropertyChanged(new PropertyChangedEventArgs("ZIndex"));
			}
		}

		public Brush Background {
			get { return this.owner.Background; }
		}

		public ImageSource Texture {
			get { return this.texture ?? (this.texture = MakeTexture()); }
		}

		/// <summary>
		/// The int cast truncates, so 16.7 ms reads as 16. The result always has a value.
		/// </summary>
		public int? Duration {
			get { return (int)this.source.Duration.TotalMilliseconds; }
		}

		public string DurationText {
			// Gives text such as "100 ms".
			get { return this.Duration.GetValueOrDefault() + " ms"; }
		}

		public void InvalidateBackground() {
			this.OnPropertyChanged(new PropertyChangedEventArgs("Background"));
		}

		public void InvalidateTexture() {
			this.texture = null;
			this.OnPropertyChanged(new PropertyChangedEventArgs("Texture"));
		}

		/// <summary>
		/// Draws each sprite at its position relative to the frame's top-left corner. For example,
		/// a sprite at (40,30) in a frame at (32,16) is drawn at (8,14). Sprites with no cached
		/// texture are skipped. At 96 DPI, one drawing unit equals one bitmap pixel. Freeze makes
		/// the bitmap unmodifiable.
		/// </summary>
		private ImageSource MakeTexture() {
			Vector2I size = this.source.Size;
			DrawingVisual visual = new DrawingVisual();
			using (DrawingContext context = visual.RenderOpen()) {
				context.DrawRectangle(Brushes.Transparent, null, new Rect(size.ToSize()));

				Vector2I frameLocation = this.source.Location;
				foreach (PelneVan.Applications.Pxrite.Model.Sprite sprite in this.source.Sprites) {
					System.Windows.Media.Imaging.WriteableBitmap texture = Workspace.Instance.TextureCache.GetTexture(sprite);
					if (texture == null) {
						continue;
					}
					Vector2I pos = sprite.Location - frameLocation;
					Vector2I spriteSize = sprite.Size;
					context.DrawImage(texture, new Rect(pos.X, pos.Y, spriteSize.X, spriteSize.Y));
				}
			}
			System.Windows.Media.Imaging.RenderTargetBitmap map = new System.Windows.Media.Imaging.RenderTargetBitmap(size.X, size.Y, 96d, 96d, System.Windows.Media.PixelFormats.Default);
			map.Render(visual);
			map.Freeze();
			return map;
		}
	}
}
