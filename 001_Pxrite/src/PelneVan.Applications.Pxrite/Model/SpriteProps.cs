/*
 * Mirrors a Sprite's title, location, palette and background flag as plain editable values, so
 * they can be copied, compared with IsEqualTo and written onto a sprite with SetTo. Assigning
 * Sprite subscribes to four of that sprite's change subjects. On any of them it re-reads all four
 * values and raises Updated.
 */
using System;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	public class SpriteProps {
		private Sprite sprite;
		private Observer spriteObserver;

		public SpriteProps() {
			Updated = new Subject<NotifyArgs>();
		}

		public Sprite Sprite {
			get { return sprite; }
			set {
				if (value == sprite) {
					return;
				}
				// The old observer is detached before the switch, so later changes on the previous
				// sprite cannot overwrite values read from the new one. Setting null only
				// detaches; the last copied values stay in place.
				if (spriteObserver != null) {
					spriteObserver.DetachAll();
					spriteObserver = null;
				}
				sprite = value;
				if (sprite != null) {
					spriteObserver = new Observer();
					spriteObserver.Attach(sprite.Info.TitleChanged, (a, b) => { GetFrom(sprite); });
					spriteObserver.Attach(sprite.LocationChanged, (a, b) => { GetFrom(sprite); });
					spriteObserver.Attach(sprite.PaletteChanged, (a, b) => { GetFrom(sprite); });
					spriteObserver.Attach(sprite.TransparentBackgroundChanged, (a, b) => { GetFrom(sprite); });
					GetFrom(sprite);
				}
			}
		}

		public string Title { get; set; }
		public Vector2I Location { get; set; }
		public ColorPalette Palette { get; set; }
		public bool TransparentBackground { get; set; }

		public Subject<NotifyArgs> Updated { get; private set; }

		public bool IsEqualTo(SpriteProps other) {
			if (other == null) {
				return false;
			}
			if (!String.Equals(other.Title, Title, StringComparison.Ordinal)) {
				return false;
			}
			if (other.Location != Location) {
				return false;
			}
			if (other.Palette != Palette) {
				return false;
			}
			if (other.TransparentBackground != TransparentBackground) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns>
		/// A one-to-one replica of this object.
		/// </returns>
		public SpriteProps Copy() {
			return new SpriteProps() {
				Title = Title,
				Location = Location,
				Palette = Palette,
				TransparentBackground = TransparentBackground
			};
		}
		/// <summary>
		/// Copies all four values from the given sprite, which need not be the bound one. It raises
		/// Updated every time, even when no value differs.
		/// </summary>
		public void GetFrom(Sprite sprite) {
			if (sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			Title = sprite.Info.Title;
			Location = sprite.Location;
			Palette = sprite.Palette;
			TransparentBackground = sprite.TransparentBackground;
			Updated.Notify(this, NotifyArgs.Empty);
		}

		public void SetTo(Sprite sprite) {
			if (sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			sprite.Info.Title = Title;
			sprite.Location = Location;
			sprite.Palette = Palette;
			sprite.TransparentBackground = TransparentBackground;
		}
	}
}
