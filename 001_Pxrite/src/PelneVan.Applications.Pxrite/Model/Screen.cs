using System.Collections.Generic;
using System.Linq;

using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// Represents a screen.
	/// </summary>
	public class Screen
	{
		private readonly Metadata info;
		private readonly ObservableCollection<Sprite> sprites;
		private readonly ObservableCollection<AnimationClip> clips;
		private readonly ObservableCollection<Sprite> selectedSprites;
		private readonly Subject<NotifyArgs> sizeChanged;
		private readonly Subject<NotifyArgs> backgroundColorChanged;
		private readonly Subject<NotifyArgs> transparentBackgroundChanged;
		private readonly Subject<NotifyArgs> focusedSpriteChanged;
		private Vector2I size;
		private Rgba32Color backgroundColor;
		private bool transparentBackground;
		private Sprite focusedSprite;

		/// <summary>
		/// Initializes the current instance.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="size"/> is invalid.</exception>
		public Screen(Vector2I size)
		{
			// Both axes must be positive. An invalid size never gets stored.
			if (!IsValidSize(size))
			{
				throw new System.ArgumentOutOfRangeException("size");
			}

			// Only the size is set here. The background colour stays default, transparency is off,
			// and there is no focused sprite.
			this.size = size;
			info = new Metadata();
			sprites = new ObservableCollection<Sprite>();
			clips = new ObservableCollection<AnimationClip>();
			selectedSprites = new ObservableCollection<Sprite>();
			sizeChanged = new Subject<NotifyArgs>();
			backgroundColorChanged = new Subject<NotifyArgs>();
			transparentBackgroundChanged = new Subject<NotifyArgs>();
			focusedSpriteChanged = new Subject<NotifyArgs>();
		}

		/// <summary>
		/// Gets the metadata.
		/// </summary>
		public Metadata Info
		{
			get { return info; }
		}

		/// <summary>
		/// Get and sets the size of the screen.
		/// </summary>
		public Vector2I Size
		{
			get { return size; }
			set
			{
				// Validation comes before the equality check, so an invalid value always throws.
				if (!IsValidSize(value))
				{
					throw new System.ArgumentOutOfRangeException("value");
				}
				// Assigning the current value raises no notification, so subscribers only hear of
				// real changes.
				if (value == size)
				{
					return;
				}

				size = value;
				sizeChanged.Notify(this, NotifyArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a notification method invokes when the size changes.
		/// </summary>
		public Subject<NotifyArgs> SizeChanged
		{
			get { return sizeChanged; }
		}

		/// <summary>
		/// Gets and sets the background color.
		/// </summary>
		public Rgba32Color BackgroundColor
		{
			get { return backgroundColor; }
			set
			{
				if (value == backgroundColor)
				{
					return;
				}

				backgroundColor = value;
				backgroundColorChanged.Notify(this, NotifyArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a notification method invokes when the background color changed.
		/// </summary>
		public Subject<NotifyArgs> BackgroundColorChanged
		{
			get { return backgroundColorChanged; }
		}

		/// <summary>
		/// Gets and sets a value indicating whether the background color of the screen is transparent.
		/// </summary>
		public bool TransparentBackground
		{
			get { return transparentBackground; }
			set
			{
				if (value == transparentBackground)
				{
					return;
				}

				transparentBackground = value;
				transparentBackgroundChanged.Notify(this, NotifyArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a notification method invokes when the flag indicating transparent screen background changes.
		/// </summary>
		public Subject<NotifyArgs> TransparentBackgroundChanged
		{
			get { return transparentBackgroundChanged; }
		}

		/// <summary>
		/// Gets the sprites.
		/// </summary>
		public ObservableCollection<Sprite> Sprites
		{
			get { return sprites; }
		}

		/// <summary>
		/// Gets the animation clips.
		/// </summary>
		public ObservableCollection<AnimationClip> Clips
		{
			get { return clips; }
		}

		/// <summary>
		/// Gets and sets the sprite in focused.
		/// </summary>
		public Sprite FocusedSprite
		{
			get { return focusedSprite; }
			set
			{
				// Re-assigning the same sprite, or null when already null, does not notify.
				if (value == focusedSprite)
				{
					return;
				}

				focusedSprite = value;
				focusedSpriteChanged.Notify(this, NotifyArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a notification method invokes when the sprite in focused changed.
		/// </summary>
		public Subject<NotifyArgs> FocusedSpriteChanged
		{
			get { return focusedSpriteChanged; }
		}

		/// <summary>
		/// Gets the selected sprites.
		/// </summary>
		public ObservableCollection<Sprite> SelectedSprites
		{
			get { return selectedSprites; }
		}

		/// <summary>
		/// Gets the <see cref="FocusedSprite"/> and all the <see cref="SelectedSprites"/>.
		/// </summary>
		public IEnumerable<Sprite> SelectedOrFocusedSprites
		{
			get
			{
				// A null focus is never added to the result.
				if (focusedSprite == null)
				{
					return selectedSprites;
				}
				else
				{
					// Union drops duplicates. A focused sprite that is also selected appears once,
					// and otherwise it comes last.
					return selectedSprites.Union(new[] { focusedSprite });
				}
			}
		}

		/// <summary>
		/// Gets a value indicating that the value is valid size or not.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsValidSize(Vector2I value)
		{
			// A zero or negative component is invalid, e.g. (0, 5) or (3, -1).
			return value.X > 0 && value.Y > 0;
		}
	}
}
