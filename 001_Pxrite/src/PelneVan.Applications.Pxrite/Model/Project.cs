/*
 * Holds a project's palettes, images and screens in observable collections and tracks which
 * palette, image and screen are focused. The constructor hooks each collection so that items added
 * gain handlers and items removed lose them. The handlers live in readonly fields so that the same
 * delegate instance reaches Detach. Two per-palette caches, one of unused color indices and one of
 * first empty index, are cleared when images paint, change palette or join or leave a collection.
 * A single palette's entries are dropped when its colors change. The focused palette and image
 * follow the focused screen's focused sprite through UpdateFocused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	public class Project
	{
		private readonly ObservableCollection<ColorPalette> palettes;
		private readonly ObservableCollection<Image> images;
		private readonly ObservableCollection<Screen> screens;

		private readonly Subject<NotifyArgs> focusedPaletteChanged;
		private readonly Subject<NotifyArgs> focusedImageChanged;
		private readonly Subject<NotifyArgs> focusedScreenChanged;

		private readonly NotifyHandler<PaintNotifyArgs> bitmapPaint;
		private readonly NotifyHandler<NotifyArgs> imagePaletteChanged;
		private readonly NotifyHandler<NotifyArgs> paletteColorChanged;
		private readonly NotifyHandler<NotifyArgs> focusedSpriteChanged;

		private readonly NotifyHandler<CollectionChangedNotifyArgs<ColorPalette>> paletteCollectionChanged;
		private readonly NotifyHandler<CollectionChangedNotifyArgs<Image>> imageCollectionChanged;
		private readonly NotifyHandler<CollectionChangedNotifyArgs<Screen>> screensCollectionChanged;

		/// <summary>
		/// Keyed by palette reference and filled lazily by FindUnusedColorIndices and
		/// FindFirstEmptyColorIndex. The handlers below clear these caches or remove entries from
		/// them whenever the underlying data may have changed.
		/// </summary>
		private readonly Dictionary<ColorPalette, Byte[]> paletteUnusedColorIndicesCache;
		private readonly Dictionary<ColorPalette, Int32> paletteFirstEmptyColorIndexCache;

		private ColorPalette focusedPalette;
		private Image focusedImage;
		private Screen focusedScreen;

		/// <summary>
		/// Holds the subscriptions to the currently focused sprite and is replaced whenever focus
		/// moves to another sprite.
		/// </summary>
		private Observer focusedSpriteObserver;

		#region Constructors

		public Project()
		{
			// palettes
			palettes = new ObservableCollection<ColorPalette>();
			// These lambdas read fields assigned further down the constructor. That works because
			// they run only when a collection changes, which is after construction has finished.
			palettes.CollectionChanged.AttachWeakHandler(paletteCollectionChanged = (sender, args) =>
			{
				if (args.OldItem != null)
					args.OldItem.ColorChanged.Detach(paletteColorChanged);

				if (args.NewItem != null)
					args.NewItem.ColorChanged.AttachWeakHandler(paletteColorChanged);

				// Adding or removing a palette clears both caches entirely, not only that
				// palette's entry.
				paletteUnusedColorIndicesCache.Clear();
				paletteFirstEmptyColorIndexCache.Clear();
			});

			// images
			images = new ObservableCollection<Image>();
			images.CollectionChanged.AttachWeakHandler(imageCollectionChanged = (sender, args) =>
			{
				if (args.OldItem != null)
				{
					// Detaching from removed images stops their paints and palette switches from
					// clearing this project's caches.
					args.OldItem.Bitmap.Paint.Detach(bitmapPaint);
					args.OldItem.PaletteChanged.Detach(imagePaletteChanged);
				}

				if (args.NewItem != null)
				{
					args.NewItem.Bitmap.Paint.AttachWeakHandler(bitmapPaint);
					args.NewItem.PaletteChanged.AttachWeakHandler(imagePaletteChanged);
				}

				paletteUnusedColorIndicesCache.Clear();
				paletteFirstEmptyColorIndexCache.Clear();
			});

			// screens
			screens = new ObservableCollection<Screen>();
			screens.CollectionChanged.AttachWeakHandler(screensCollectionChanged = (sender, args) =>
			{
				if (args.OldItem != null)
					args.OldItem.FocusedSpriteChanged.Detach(focusedSpriteChanged);

				if (args.NewItem != null)
					args.NewItem.FocusedSpriteChanged.AttachWeakHandler(focusedSpriteChanged);
			});

			// focused
			focusedPaletteChanged = new Subject<NotifyArgs>();
			focusedImageChanged = new Subject<NotifyArgs>();
			focusedScreenChanged = new Subject<NotifyArgs>();

			// Any paint may change which indices a bitmap uses, and the handler cannot tell which
			// palette is affected, so every palette's cached results are dropped.
			bitmapPaint = (a, b) =>
			{
				paletteUnusedColorIndicesCache.Clear();
				paletteFirstEmptyColorIndexCache.Clear();
			};

			// A palette switch on an image is handled like a paint and clears both caches; the
			// args are not used.
			imagePaletteChanged = (a, b) => bitmapPaint(a, null);

			paletteColorChanged = (sender, args) =>
			{
				// A color change affects only the sending palette, so only its two entries are
				// removed.
				paletteUnusedColorIndicesCache.Remove(sender as ColorPalette);
				paletteFirstEmptyColorIndexCache.Remove(sender as ColorPalette);
			};

			// Runs on a screen's focused-sprite event and from the FocusedScreen setter. It drops
			// the old observer, then watches the new sprite's palette and its image's palette so
			// that palette focus keeps following the sprite.
			focusedSpriteChanged = (a, b) =>
			{
				if (focusedSpriteObserver != null)
				{
					focusedSpriteObserver.DetachAll();
					focusedSpriteObserver = null;
				}

				var sprite = focusedScreen != null ? focusedScreen.FocusedSprite : null;

				if (sprite != null)
				{
					focusedSpriteObserver = new Observer();
					focusedSpriteObserver.Attach(sprite.Image.PaletteChanged, (c, d) => UpdateFocused());
					focusedSpriteObserver.Attach(sprite.PaletteChanged, (c, d) => UpdateFocused());
				}

				UpdateFocused();
			};

			// other
			paletteUnusedColorIndicesCache = new Dictionary<ColorPalette, Byte[]>();
			paletteFirstEmptyColorIndexCache = new Dictionary<ColorPalette, Int32>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a palette collection.
		/// </summary>
		public ObservableCollection<ColorPalette> Palettes { get { return palettes; } }

		/// <summary>
		/// Gets an image collection.
		/// </summary>
		public ObservableCollection<Image> Images { get { return images; } }

		/// <summary>
		/// Gets a screen collection.
		/// </summary>
		public ObservableCollection<Screen> Screens { get { return screens; } }

		/// <summary>
		/// Gets or sets the focused palette.
		/// </summary>
		public ColorPalette FocusedPalette
		{
			get { return focusedPalette; }

			set
			{
				// Comparison is by reference. Setting the current value raises nothing and leaves
				// the Previous value untouched.
				if (value == focusedPalette)
					return;

				// The Previous value always holds the focus from before the last real change, not
				// from before the last assignment.
				PreviousFocusedPalette = focusedPalette;
				focusedPalette = value;
				focusedPaletteChanged.Notify(this, NotifyArgs.Empty);
			}
		}

		public ColorPalette PreviousFocusedPalette { get; private set; }

		/// <summary>
		/// Gets or sets the focused image.
		/// </summary>
		public Image FocusedImage
		{
			get { return focusedImage; }

			set
			{
				if (value == focusedImage)
					return;

				PreviousFocusedImage = focusedImage;
				focusedImage = value;
				focusedImageChanged.Notify(this, NotifyArgs.Empty);
			}
		}
		
		public Image PreviousFocusedImage { get; private set; }

		/// <summary>
		/// Gets or sets the focused screen.
		/// </summary>
		public Screen FocusedScreen
		{
			get { return focusedScreen; }

			set
			{
				if (value == focusedScreen)
					return;

				PreviousFocusedScreen = focusedScreen;
				focusedScreen = value;
				focusedScreenChanged.Notify(this, NotifyArgs.Empty);
				// A different screen usually has a different focused sprite, so the sprite-derived
				// focus is recomputed here without waiting for a screen event.
				focusedSpriteChanged(this, NotifyArgs.Empty);
			}
		}

		public Screen PreviousFocusedScreen { get; private set; }

		public Vector2I NewSpriteLocation { get; set; }

		public Vector2I? NextSpriteLocation
		{
			get
			{
				var sprite = focusedScreen != null ? focusedScreen.FocusedSprite : null;
			
				if (sprite == null)
					return null;

				// Points just past the focused sprite's right edge on the same row. For example, a
				// sprite at (16,8) with size (8,8) gives (24,8).
				return sprite.Location + new Vector2I(sprite.Size.X, 0);
			}
		}

		public Int32 LastImageNumber { get; set; }

		public Int32 LastScreenNumber { get; set; }

		public Int32 LastClipNumber { get; set; }

		/// <summary>
		/// Gets a subject raised when the focused palette has changed.
		/// </summary>
		public Subject<NotifyArgs> FocusedPaletteChanged { get { return focusedPaletteChanged; } }

		/// <summary>
		/// Gets a subject raised when the focused image has changed.
		/// </summary>
		public Subject<NotifyArgs> FocusedImageChanged { get { return focusedImageChanged; } }

		/// <summary>
		/// Gets a subject raised when the focused screen has changed.
		/// </summary>
		public Subject<NotifyArgs> FocusedScreenChanged { get { return focusedScreenChanged; } }

		#endregion

		#region Methods

		/// <summary>
		/// Finds unused color indices of the specified palette.
		/// </summary>
		/// <param name="palette">The palette to find unused color indices of.</param>
		/// <returns>The unused color indices.</returns>
		public Byte[] FindUnusedColorIndices(ColorPalette palette)
		{
			if (palette == null)
				throw new ArgumentNullException("palette");

			Byte[] results;

			// A cache hit returns the same array instance to every caller, so callers must not
			// modify it.
			if (paletteUnusedColorIndicesCache.TryGetValue(palette, out results))
				return results;

			// Only bitmaps of images whose own Palette is this palette are passed. Sprites that
			// override the palette contribute no bitmaps here.
			results = ColorPalette.FindUnusedColorIndices(FindBitmaps(palette)).ToArray();
			paletteUnusedColorIndicesCache.Add(palette, results);

			return results;
		}

		/// <summary>
		/// Finds a first empty color index of the specified palette.
		/// </summary>
		/// <param name="palette">The palette to find a first empty color index of.</param>
		/// <returns>The first empty color index.</returns>
		public Int32 FindFirstEmptyColorIndex(ColorPalette palette)
		{
			if (palette == null)
				throw new ArgumentNullException("palette");

			Int32 result;

			if (paletteFirstEmptyColorIndexCache.TryGetValue(palette, out result))
				return result;

			// The core method calls FindUnusedColorIndices, so this call can also fill the
			// unused-indices cache.
			result = FindFirstEmptyColorIndexCore(palette);
			paletteFirstEmptyColorIndexCache.Add(palette, result);

			return result;
		}

		/// <summary>
		/// Checks if specified color palette is used.
		/// </summary>
		/// <param name="palette">The palette to check.</param>
		public Boolean IsUsed(ColorPalette palette)
		{
			if (palette == null)
				throw new ArgumentNullException("palette");

			// A palette counts as used when any image or any sprite refers to it.
			return FindHasPalettes(palette).Any();
		}
		
		public IEnumerable<Bitmap> FindBitmaps(ColorPalette palette)
		{
			if (palette == null)
				throw new ArgumentNullException("palette");

			return FindImages(palette).Select(x => x.Bitmap);
		}

		public IEnumerable<IHasPalette> FindHasPalettes(ColorPalette palette)
		{
			if (palette == null)
				throw new ArgumentNullException("palette");

			// The query runs lazily, images first and then sprites, and reflects the collections
			// as they stand when it is enumerated.
			return FindImages(palette).Cast<IHasPalette>().Concat(FindSprites(palette).Cast<IHasPalette>());
		}

		public IEnumerable<Image> FindImages(ColorPalette palette)
		{
			if (palette == null)
				throw new ArgumentNullException("palette");

			return images.Where(x => x.Palette == palette);
		}

		public IEnumerable<Sprite> FindSprites(ColorPalette palette)
		{
			if (palette == null)
				throw new ArgumentNullException("palette");

			return screens.SelectMany(x => x.Sprites).Where(x => x.Palette == palette);
		}

		public IEnumerable<Sprite> FindSprites(Image image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			return screens.SelectMany(x => x.Sprites).Where(x => x.Image == image);
		}
		
		#endregion

		private Int32 FindFirstEmptyColorIndexCore(ColorPalette palette)
		{
			var unused = FindUnusedColorIndices(palette);
			// Walks the indices backward from the end of ByteIndices and keeps the leading run of
			// indices that are unused, not the background, and black. The binary search assumes
			// the unused array is in ascending order.
			var result = Indices.ByteIndices()
				.Reverse()
				.TakeWhile(i => Array.BinarySearch(unused, i) >= 0 && i != palette.BackgroundColorIndex && palette.GetColor(i) == Rgba32Colors.Black);

			// Last gives the run's element furthest from the end. If the last three indices
			// qualify and the fourth-last does not, the third-last is returned; -1 means the very
			// last index does not qualify.
			return result.Any() ? result.Last() : -1;
		}

		private void UpdateFocused()
		{
			var sprite = focusedScreen != null ? focusedScreen.FocusedSprite : null;
			// A sprite's own palette wins, with its image's palette as the fallback. Assigning
			// through the properties raises the change subjects and updates the Previous values.
			FocusedPalette = (sprite != null) ? (sprite.Palette ?? sprite.Image.Palette) : null;
			FocusedImage = (sprite != null) ? sprite.Image : null;
		}
	}
}
