/*
 * Declares the application's routed commands as shared static instances for XAML and window
 * command bindings to reference. Most are owned by MainWindow; UpdateScreenProps, UpdateImageProps
 * and UpdateColorPaletteProps name ScreenWindow, ImageWindow and ColorPalettePropsWindow instead.
 * The static constructor attaches keyboard shortcuts to four of these commands.
 */
using System.Windows.Input;

namespace PelneVan.Applications.Pxrite
{
	public static class Commands
	{
		/// <summary>
		/// Static field initializers run before this body, so the commands already exist here. It
		/// binds Ctrl+Shift+N to NewProject, Ctrl+N to ShowNewImageProps, Ctrl+U to BringForward
		/// and Ctrl+D to SendBackward.
		/// </summary>
		static Commands()
		{
			Commands.NewProject.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control | ModifierKeys.Shift));
			Commands.ShowNewImageProps.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
			Commands.BringForward.InputGestures.Add(new KeyGesture(Key.U, ModifierKeys.Control));
			Commands.SendBackward.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
		}

		/// <summary>
		/// The commands that receive gestures are typed RoutedCommand rather than ICommand, because
		/// InputGestures is not on the interface.
		/// </summary>
		public static readonly RoutedCommand NewProject = new RoutedCommand("NewProject", typeof(MainWindow));

		public static readonly ICommand DeselectRegion = new RoutedCommand("DeselectRegion", typeof(MainWindow));

		public static readonly ICommand InvertRegion = new RoutedCommand("InvertRegion", typeof(MainWindow));

		public static readonly ICommand ShowProjectFolder = new RoutedCommand("ShowProjectFolder", typeof(MainWindow));

		public static readonly ICommand ShowUserDataFolder = new RoutedCommand("ShowUserDataFolder", typeof(MainWindow));

		public static readonly ICommand ShowNewScreenProps = new RoutedCommand("ShowNewScreenProps", typeof(MainWindow));

		public static readonly ICommand ShowColorPaletteProps = new RoutedCommand("ShowColorPaletteProps", typeof(MainWindow));

		public static readonly ICommand ShowScreenProps = new RoutedCommand("ShowScreenProps", typeof(MainWindow));

		/// <summary>
		/// This command is owned by the screen properties window rather than MainWindow, as are
		/// UpdateImageProps and UpdateColorPaletteProps with their own windows.
		/// </summary>
		public static readonly ICommand UpdateScreenProps = new RoutedCommand("UpdateScreenProps", typeof(ScreenWindow));

		public static readonly RoutedCommand ShowNewImageProps = new RoutedCommand("ShowNewImageProps", typeof(MainWindow));

		public static readonly ICommand ShowImageProps = new RoutedCommand("ShowImageProps", typeof(MainWindow));

		public static readonly ICommand ShowSpriteImageProps = new RoutedCommand("ShowSpriteImageProps", typeof(MainWindow));

		public static readonly ICommand UpdateImageProps = new RoutedCommand("UpdateImageProps", typeof(ImageWindow));

		public static readonly ICommand ShowImageExportWindow = new RoutedCommand("ShowImageExportWindow", typeof(MainWindow));

		public static readonly ICommand DeletePalette = new RoutedCommand("DeletePalette", typeof(MainWindow));

		public static readonly ICommand DeleteImage = new RoutedCommand("DeleteImage", typeof(MainWindow));

		public static readonly ICommand DeleteScreen = new RoutedCommand("DeleteScreen", typeof(MainWindow));

		public static readonly ICommand DuplicateSprite = new RoutedCommand("DuplicateSprite", typeof(MainWindow));

		public static readonly ICommand DuplicateImage = new RoutedCommand("DuplicateImage", typeof(MainWindow));

		public static readonly ICommand CopySpriteBmp = new RoutedCommand("CopySpriteBmp", typeof(MainWindow));

		public static readonly ICommand PasteBmp = new RoutedCommand("PasteBmp", typeof(MainWindow));

		public static readonly ICommand DeleteSprite = new RoutedCommand("DeleteSprite", typeof(MainWindow));

		public static readonly ICommand UpdateColorPaletteProps = new RoutedCommand("UpdateColorPaletteProps", typeof(ColorPalettePropsWindow));

		public static readonly ICommand SpriteSetBackgroundToTransparent = new RoutedCommand("SpriteSetBackgroundToTransparent", typeof(MainWindow));

		public static readonly ICommand SpriteSetBackgroundToOpaque = new RoutedCommand("SpriteSetBackgroundToOpaque", typeof(MainWindow));

		/// <summary>
		/// BringForward and SendBackward are typed RoutedCommand so the static constructor can
		/// attach Ctrl+U and Ctrl+D to them.
		/// </summary>
		public static readonly RoutedCommand BringForward = new RoutedCommand("BringForward", typeof(MainWindow));

		public static readonly RoutedCommand SendBackward = new RoutedCommand("SendBackward", typeof(MainWindow));

		public static readonly ICommand RemoveUnusedColors = new RoutedCommand("RemoveUnusedColors", typeof(MainWindow));

		public static readonly ICommand CreateClip = new RoutedCommand("CreateClip", typeof(MainWindow));

		public static readonly ICommand CreateClipFromSprites = new RoutedCommand("CreateClipFromSprites", typeof(MainWindow));

		/// <summary>
		/// This command and the five after it use the parameterless constructor, so they carry no
		/// name or owner type. Bindings and handlers can only match them by instance.
		/// </summary>
		public static readonly ICommand FlipImagesHorizontal = new RoutedCommand();

		public static readonly ICommand FlipImagesVertical = new RoutedCommand();

		public static readonly ICommand RotateImagesClockwise = new RoutedCommand();

		public static readonly ICommand RotateImagesCounterclockwise = new RoutedCommand();

		public static readonly ICommand CropRegion = new RoutedCommand();

		public static readonly ICommand CombineImages = new RoutedCommand();
	}
}
