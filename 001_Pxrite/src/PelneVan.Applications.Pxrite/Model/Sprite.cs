using System;
using System.Diagnostics.CodeAnalysis;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// A sprite shows an image at a screen location with a palette; each settable property has its
	/// own subject that fires only when the value changes.
	/// </summary>
	public class Sprite : ICloneableEntity<Sprite>, IHasPalette, IScreenObject {
		#region Static

		#endregion
		#region Event handlers
		#endregion
		#region Fields

		private Vector2I location;
		private ColorPalette palette;
		private bool transparentBackground;

		#endregion
		#region Constructors
		/// <summary>
		/// Palette starts null, location at zero and the background opaque.
		/// </summary>
		public Sprite(Image image) {
			if (image == null) {
				throw new ArgumentNullException("image");
			}
			Image = image;
			Info = new Metadata();
			LocationChanged = new Subject<NotifyArgs>();
			PaletteChanged = new Subject<NotifyArgs>();
			TransparentBackgroundChanged = new Subject<NotifyArgs>();
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets the meta information of the sprite.
		/// </summary>
		public Metadata Info { get; private set; }
		/// <summary>
		/// Gets the image of the sprite.
		/// </summary>
		public Image Image { get; private set; }
		/// <summary>
		/// Gets or sets the location of the sprite on a screen.
		/// </summary>
		public Vector2I Location {
			get { return location; }
			set {
				if (value != location) {
					location = value;
					LocationChanged.Notify(this, NotifyArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Gets a subject which notifies the changes of <see cref="Location"/> property.
		/// </summary>
		public Subject<NotifyArgs> LocationChanged { get; private set; }
		/// <summary>
		/// Gets the size of the sprite bounds on a screen.
		/// </summary>
		public Vector2I Size {
			get { return Image.Size; }
		}

		/// <summary>
		/// Gets or sets the palette of the sprite.
		/// </summary>
		public ColorPalette Palette {
			get { return palette; }
			set {
				if (value != palette) {
					palette = value;
					PaletteChanged.Notify(this, NotifyArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Gets a subject which notifies the changes of <see cref="Palette"/> property.
		/// </summary>
		public Subject<NotifyArgs> PaletteChanged { get; private set; }
		/// <summary>
		/// Gets or sets a value which indicates if the first color of the palette is considered transparent.
		/// </summary>
		public bool TransparentBackground {
			get { return transparentBackground; }
			set {
				if (value != transparentBackground) {
					transparentBackground = value;
					TransparentBackgroundChanged.Notify(this, NotifyArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Gets a subject which notifies the changes of <see cref="TransparentBackground"/> property.
		/// </summary>
		public Subject<NotifyArgs> TransparentBackgroundChanged { get; private set; }
		#endregion
		#region Events
		#endregion
		#region Methods

		/// <inheritdoc/>
		public Sprite CreateCopy() {
			// The copy shares the same Image and palette, gets new Metadata and subjects, and sets
			// fields directly so no notification fires.
			return new Sprite(Image) {
				location = location,
				palette = palette,
				transparentBackground = transparentBackground,
			};
		}
		/// <summary>
		/// Creates a copy of this object with new <c>Image</c>.
		/// </summary>
		/// <param name="image">
		/// A new frame.
		/// </param>
		/// <returns>
		/// A new <c>Sprite</c>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="image"/> is null.
		/// </exception>
		public Sprite CreateCopy(Image image) {
			if (image == null) {
				throw new ArgumentNullException("image");
			}
			Sprite copy = CreateCopy();
			// The image is swapped without any notification, since Image has no subject.
			copy.Image = image;
			return copy;
		}
		#endregion
	}
}
