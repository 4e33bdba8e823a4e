using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// Keeps one texture per bitmap/palette pair. It records dirty areas from change events,
	/// refreshes only those areas on the next read, and drops entries left unread longer than
	/// TextureLifeDuration.
	/// </summary>
	public abstract class TextureCache<TTexture> :  ManagedDisposable where TTexture : class {
		#region Static

		#endregion
		#region Nested types

		/// <summary>
		/// Empty DirtyBounds means the texture already matches the bitmap.
		/// </summary>
		protected sealed class Entry {
			public DateTime Timestamp;
			public Bitmap Bitmap;
			public ColorPalette Palette;
			public Region Region;
			public Rect2I DirtyBounds;
			public TTexture Texture;

			/// <summary>
			/// Clearing DirtyBounds is enough here, because CreateTexture marks the whole bitmap
			/// dirty when the texture is rebuilt.
			/// </summary>
			public void ReleaseTexture() {
				DirtyBounds = Rect2I.Zero;
				var disposable = Texture as IDisposable;
				if (disposable != null) {
					disposable.Dispose();
				}
				Texture = default(TTexture);
			}
		}
		/// <summary>
		/// Holds weak references, so tracking an image or sprite does not keep it alive. The set
		/// exists to find the handlers that Clear must detach.
		/// </summary>
		private sealed class ModelSet<T> where T : class {
			private List<WeakReference> models;

			public void Clear(Action<T> action) {
				if (action == null) {
					throw new ArgumentNullException("action");
				}
				if (models == null) {
					return;
				}
				// The action runs for each model that is still alive, and then the whole set is
				// forgotten.
				foreach (var x in models.Where((x) => { return x.IsAlive; }).Select((x) => { return x.Target as T; })) {
					action.Invoke(x);
				}
				models = null;
			}
			/// <summary>
			/// Attaches a model into the set.
			/// </summary>
			/// <param name="model">
			/// A model to attach.
			/// </param>
			/// <returns>
			/// <c>true</c> if the model has been attached; otherwise, <c>false</c> if the model is already attached.
			/// </returns>
			/// <exception cref="ArgumentNullException">
			/// <paramref name="model"/> is null.
			/// </exception>
			public bool Attach(T model) {
				if (model == null) {
					throw new ArgumentNullException("model");
				}
				// Collected models are pruned on each call. The pruned list replaces models only
				// when a model is added.
				var list = models == null ? new List<WeakReference>() : models.Where(x => x.IsAlive).ToList();
				if (!list.Any(x => Object.ReferenceEquals(x.Target, model))) {
					models = list;
					models.Add(new WeakReference(model));
					return true;
				}
				return false;
			}
		}

		#endregion
		#region Fields

		/// <summary>
		/// A list of texture entries.
		/// </summary>
		private readonly LinkedList<Entry> entryList;
		/// <summary>
		/// A set of images which are tracked by the cache.
		/// </summary>
		private readonly ModelSet<Image> images;
		/// <summary>
		/// A set of sprites which are tracked by the cache.
		/// </summary>
		private readonly ModelSet<Sprite> sprites;
		/// <summary>
		/// A handler for the changes of <see cref="Bitmap.Size"/> property.
		/// </summary>
		private readonly NotifyHandler<NotifyArgs> bitmapSizeChanged;
		/// <summary>
		/// A handler for the changes of <see cref="Bitmap.Paint"/> property.
		/// </summary>
		private readonly NotifyHandler<PaintNotifyArgs> bitmapPaint;
		/// <summary>
		/// A handler for the changes of <see cref="ColorPalette.ColorChanged"/> property.
		/// </summary>
		private readonly NotifyHandler<NotifyArgs> paletteColorChanged;
		/// <summary>
		/// A handler for the changes of <see cref="Image.PaletteChanged"/> property.
		/// </summary>
		private readonly NotifyHandler<NotifyArgs> imagePaletteChanged;
		/// <summary>
		/// A handler for the changes of <see cref="Sprite.PaletteChanged"/> property.
		/// </summary>
		private readonly NotifyHandler<NotifyArgs> spritePaletteChanged;
		/// <summary>
		/// A subject which notifies about changes of the cache.
		/// </summary>
		private readonly Subject<NotifyArgs> cacheUpdated;
		/// <summary>
		/// A subject which notifies about changes of the textures.
		/// </summary>
		private readonly Subject<NotifyArgs> textureUpdated;
		/// <summary>
		/// The last time of unused textures purging.
		/// </summary>
		private DateTime lastPurgeTime;

		#endregion
		#region Constructors
		public TextureCache() {
			entryList = new LinkedList<Entry>();
			images = new ModelSet<Image>();
			sprites = new ModelSet<Sprite>();
			// The texture's dimensions no longer fit, so it is dropped. The next GetTexture
			// rebuilds it at the new size.
			bitmapSizeChanged = (sender, args) => {
				var bitmap = sender as Bitmap;
				foreach (var entry in entryList.Where(x => x.Bitmap == bitmap)) {
					entry.ReleaseTexture();
				}
				textureUpdated.Notify(this, NotifyArgs.Empty);
			};
			// Paints that arrive between reads are merged, so one UpdateTexture covers all of
			// them.
			bitmapPaint = (sender, args) => {
				var bitmap = sender as Bitmap;
				foreach (var entry in entryList.Where(x => x.Bitmap == bitmap)) {
					// Empty bounds are replaced rather than unioned. Merged example: a 4×4 area at
					// (0,0) plus a 2×2 paint at (8,8) gives a 10×10 area at (0,0).
					if (entry.DirtyBounds.IsEmpty) {
						entry.DirtyBounds = args.DirtyBounds;
					}
					else {
						entry.DirtyBounds = Rect2I.CreateUnion(entry.DirtyBounds, args.DirtyBounds);
					}
				}
				textureUpdated.Notify(this, NotifyArgs.Empty);
			};
			// Each pixel may now map to a different color, so the whole bitmap is marked dirty.
			paletteColorChanged = (sender, args) => {
				var palette = sender as ColorPalette;
				foreach (var entry in entryList.Where(x => x.Palette == palette)) {
					entry.DirtyBounds = new Rect2I(entry.Bitmap.Size);
				}
				textureUpdated.Notify(this, NotifyArgs.Empty);
			};
			// Entries are matched against the image's current palette.
			imagePaletteChanged = (sender, args) => {
				var image = sender as Image;
				foreach (var entry in entryList.Where(x => x.Palette == image.Palette)) {
					entry.DirtyBounds = new Rect2I(entry.Bitmap.Size);
				}
				textureUpdated.Notify(this, NotifyArgs.Empty);
			};
			spritePaletteChanged = (sender, args) => {
				var sprite = sender as Sprite;
				foreach (var entry in entryList.Where(x => x.Palette == sprite.Palette)) {
					entry.DirtyBounds = new Rect2I(entry.Bitmap.Size);
				}
				textureUpdated.Notify(this, NotifyArgs.Empty);
			};
			// The handlers above read textureUpdated only when invoked, so creating it after them
			// is fine.
			textureUpdated = new Subject<NotifyArgs>();
			cacheUpdated = new Subject<NotifyArgs>();
			// Default: entries unread for more than 30 seconds are purged.
			TextureLifeDuration = TimeSpan.FromSeconds(30);
		}
		#endregion
		#region Properties
		public TimeSpan TextureLifeDuration { get; set; }
		/// <summary>
		/// Gets a number of cached textures.
		/// </summary>
		public int TextureCount {
			get { return entryList.Count; }
		}
		/// <summary>
		/// Counted in pixels. For example, a 32×32 and a 16×16 bitmap give 1024 + 256 = 1280.
		/// </summary>
		public int TotalTextureSize {
			get { return entryList.Sum(x => (x.Bitmap.Size.X * x.Bitmap.Size.Y)); }
		}
		public Subject<NotifyArgs> CacheUpdated {
			get { return cacheUpdated; }
		}
		public Subject<NotifyArgs> TextureUpdated {
			get { return textureUpdated; }
		}
		#endregion
		#region Methods

		/// <summary>
		/// Handlers are detached before the entries are released, so no event reaches a
		/// half-cleared cache.
		/// </summary>
		public void Clear() {
			images.Clear((model) => {
				model.PaletteChanged.Detach(imagePaletteChanged);
			});
			sprites.Clear((model) => {
				model.PaletteChanged.Detach(spritePaletteChanged);
			});
			foreach (var entry in entryList) {
				ReleaseEntry(entry);
			}
			entryList.Clear();
			cacheUpdated.Notify(this, NotifyArgs.Empty);
		}
		/// <summary>
		/// Disposes textures which are not used for a specified duration.
		/// </summary>
		/// <returns>
		/// <c>true</c> if any texture was purged; otherwise, <c>false</c>.
		/// </returns>
		public bool PurgeUnusedTextures() {
			DateTime currentTime = DateTime.Now;
			// Scans run at most once per TextureLifeDuration. lastPurgeTime starts at the default
			// DateTime, so the first call scans.
			if (currentTime - lastPurgeTime <= TextureLifeDuration) {
				return false;
			}
			bool modified = false;
			// Previous is read before Remove, because a removed node no longer links to its
			// neighbours.
			LinkedListNode<Entry> node = entryList.Last;
			while (node != null) {
				var previous = node.Previous;
				// Reading an entry refreshes its Timestamp without reordering the list, so every
				// node is checked.
				if (currentTime - node.Value.Timestamp > TextureLifeDuration) {
					ReleaseEntry(node.Value);
					entryList.Remove(node);
					modified = true;
				}
				node = previous;
			}
			if (modified) {
				cacheUpdated.Notify(this, NotifyArgs.Empty);
			}
			lastPurgeTime = currentTime;
			return modified;
		}

		/// <summary>
		/// Gets a texture from a bitmap with a specified palette.
		/// </summary>
		/// <param name="bitmap">
		/// A bitmap.
		/// </param>
		/// <param name="palette">
		/// A color palette.
		/// </param>
		/// <returns>
		/// A texture or <c>null</c>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="bitmap"/> is null.
		/// <para>-or-</para>
		/// <paramref name="palette"/> is null.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The object has been disposed.
		/// </exception>
		public TTexture GetTexture(Bitmap bitmap, ColorPalette palette) {
			if (bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			if (palette == null) {
				throw new ArgumentNullException("palette");
			}
			AssertNotDisposed();
			return GetTexture(AllocateEntry(bitmap, palette));
		}
		/// <summary>
		/// Gets a texture from a bitmap with a specified palette.
		/// </summary>
		/// <param name="bitmap">
		/// A bitmap.
		/// </param>
		/// <param name="palette">
		/// A color palette.
		/// </param>
		/// <param name="region">
		/// A mask.
		/// </param>
		/// <returns>
		/// A texture or <c>null</c>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="bitmap"/> is null.
		/// <para>-or-</para>
		/// <paramref name="palette"/> is null.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The object has been disposed.
		/// </exception>
		public TTexture GetTexture(Bitmap bitmap, ColorPalette palette, Region region) {
			if (bitmap == null) {
				throw new ArgumentNullException("bitmap");
			}
			if (palette == null) {
				throw new ArgumentNullException("palette");
			}
			AssertNotDisposed();
			var entry = AllocateEntry(bitmap, palette);
			// A different region, including null versus non-null, forces a full refresh.
			if (entry != null && region != entry.Region) {
				entry.Region = region;
				entry.DirtyBounds = new Rect2I(bitmap.Size);
			}
			return GetTexture(entry);
		}
		/// <summary>
		/// Gets a texture from an image.
		/// </summary>
		/// <param name="image">
		/// An image.
		/// </param>
		/// <returns>
		/// A texture or <c>null</c>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="image"/> is null.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The object has been disposed.
		/// </exception>
		public TTexture GetTexture(Image image) {
			if (image == null) {
				throw new ArgumentNullException("image");
			}
			AssertNotDisposed();
			// The palette handler is attached only the first time an image is tracked, which
			// avoids duplicate handlers.
			if (images.Attach(image)) {
				image.PaletteChanged.AttachWeakHandler(imagePaletteChanged);
			}
			return GetTexture(AllocateEntry(image.Bitmap, image.Palette));
		}
		/// <summary>
		/// Gets a texture from a sprite.
		/// </summary>
		/// <param name="sprite">
		/// A sprite.
		/// </param>
		/// <returns>
		/// A texture or <c>null</c>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="sprite"/> is null.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// The object has been disposed.
		/// </exception>
		public TTexture GetTexture(Sprite sprite) {
			if (sprite == null) {
				throw new ArgumentNullException("sprite");
			}
			AssertNotDisposed();
			if (images.Attach(sprite.Image)) {
				sprite.Image.PaletteChanged.AttachWeakHandler(imagePaletteChanged);
			}
			if (sprites.Attach(sprite)) {
				sprite.PaletteChanged.AttachWeakHandler(spritePaletteChanged);
			}
			// The sprite's own palette overrides its image's palette.
			return GetTexture(AllocateEntry(sprite.Image.Bitmap, sprite.Palette ?? sprite.Image.Palette));
		}

		/// <inheritdoc/>
		protected override void DisposeManagedResources() {
			Clear();
		}

		/// <summary>
		/// Allocates a new or existing entry for a specified bitmap with a given palette.
		/// </summary>
		/// <param name="bitmap">
		/// A bitmap.
		/// </param>
		/// <param name="palette">
		/// A palette.
		/// </param>
		/// <returns>
		/// An entry record or <c>null</c>.
		/// </returns>
		private Entry AllocateEntry(Bitmap bitmap, ColorPalette palette) {
			if (bitmap == null) {
				return null;
			}
			if (palette == null) {
				return null;
			}
			// Linear scan that matches both the bitmap and the palette.
			Entry entry = entryList.FirstOrDefault(x => x.Bitmap == bitmap && x.Palette == palette);
			if (entry == null) {
				entry = new Entry() { Bitmap = bitmap, Palette = palette };
				entryList.AddFirst(entry);
				// Change handlers are attached only when the entry is created. ReleaseEntry
				// detaches them again.
				bitmap.SizeChanged.AttachWeakHandler(bitmapSizeChanged);
				bitmap.Paint.AttachWeakHandler(bitmapPaint);
				palette.ColorChanged.AttachWeakHandler(paletteColorChanged);

				cacheUpdated.Notify(this, NotifyArgs.Empty);
			}
			return entry;
		}
		private void ReleaseEntry(Entry entry) {
			entry.ReleaseTexture();
			entry.Bitmap.SizeChanged.Detach(bitmapSizeChanged);
			entry.Bitmap.Paint.Detach(bitmapPaint);
			entry.Palette.ColorChanged.Detach(paletteColorChanged);
		}

		private TTexture GetTexture(Entry entry) {
			if (entry == null) {
				return default(TTexture);
			}
			// The timestamp is refreshed before purging, so the entry being read cannot be purged
			// by this call.
			entry.Timestamp = DateTime.Now;
			PurgeUnusedTextures();
			// Order matters: creation marks the whole bitmap dirty, and the update then uploads
			// that area and clears it.
			CreateTexture(entry);
			UpdateTexture(entry);
			return entry.Texture;
		}
		/// <summary>
		/// Creates a texture for a specified entry if not exists.
		/// </summary>
		/// <param name="entry">
		/// An entry record.
		/// </param>
		private void CreateTexture(Entry entry) {
			if (entry.Texture == null) {
				var size = entry.Bitmap.Size;
				entry.Texture = CreateTexture(size);
				entry.DirtyBounds = new Rect2I(size);
			}
		}
		/// <summary>
		/// Updates a texture for a specified entry if a bitmap is dirty.
		/// </summary>
		/// <param name="entry">
		/// An entry record.
		/// </param>
		private void UpdateTexture(Entry entry) {
			// A null texture from CreateTexture leaves DirtyBounds untouched.
			if (entry.Texture !=  null && !entry.DirtyBounds.IsEmpty) {
				UpdateTexture(entry, entry.DirtyBounds);
				entry.DirtyBounds = Rect2I.Zero;
			}
		}

		/// <summary>
		/// Creates a texture of a specified size.
		/// </summary>
		/// <param name="size">
		/// Size of a texture to be created.
		/// </param>
		/// <returns>
		/// A texture.
		/// </returns>
		protected abstract TTexture CreateTexture(Vector2I size);
		/// <summary>
		/// Updates a specified texture with specified bounds to match its bitmap.
		/// </summary>
		/// <param name="entry">
		/// An entry record.
		/// </param>
		/// <param name="bounds">
		/// An area of the texture to be updated.
		/// </param>
		protected abstract void UpdateTexture(Entry entry, Rect2I bounds);

		#endregion
	}
}
