/*
 * Export dialog code-behind. The click handler takes either each selected sprite or the whole
 * focused screen and renders it to a bitmap. Write converts the pixel format, encodes the image as
 * BMP, GIF or PNG and saves it under the item's title. Any exception is shown in a message box and
 * leaves the window open. Only a full success records the directory in the recent list and closes
 * the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using PelneVan.Applications.Pxrite.Model;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for ImageExportWindow.xaml</summary>
	public partial class ImageExportWindow : Window
	{
		/// <summary>初期化します。</summary>
		public ImageExportWindow()
		{
			InitializeComponent();
		}

		/// <summary>焦点スクリーンを、スプライトが選択されていれば選択スプライトを 1 つずつ、画像ファイルに書き出します。</summary>
		private void exportButton_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.ImageExportProps props = this.DataContext as ViewModel.ImageExportProps;
			Project project = Workspace.Instance.CurrentProject;
			if (props == null || project == null || project.FocusedScreen == null || string.IsNullOrEmpty(props.OutputDirectory)) {
				return;
			}

			Screen screen = project.FocusedScreen;
			try {
				Directory.CreateDirectory(props.OutputDirectory);
				if (screen.SelectedSprites.Count > 0) {
					foreach (Sprite sprite in screen.SelectedSprites) {
						Write(BitmapHelper.ToBmp(sprite, props.Source), props.Source, sprite.Image.Info.Title);
					}
				} else {
					Write(BitmapHelper.ToBmp(screen, props.Source), props.Source, screen.Info.Title);
				}
			} catch (Exception exception) {
				MessageBox.Show(this, exception.Message, Core.AppInfo.Caption, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			Workspace.Instance.UserData.OutputDirectoryList.AppendPath(props.OutputDirectory);
			Close();
		}

		/// <summary>画像を指定のピクセル形式に変換し、指定の形式で出力ディレクトリへ題名のファイル名で書き込みます。</summary>
		private static void Write(BitmapSource source, Model.ImageExportProps props, string title)
		{
			// ToBmp returning null is reported as too large to export, and exportButton_Click
			// shows the thrown message.
			if (source == null) {
				throw new InvalidOperationException(MessageTexts.TooLargeToExport);
			}

			System.Windows.Media.PixelFormat format = BitmapHelper.Convert(props.PixelFormat);
			if (source.Format != format) {
				// Only an 8-bit indexed target needs a palette, which is built from the source
				// image with ColorPalette.ColorCount colors.
				BitmapPalette palette = format == System.Windows.Media.PixelFormats.Indexed8 ? new BitmapPalette(source, ColorPalette.ColorCount) : null;
				source = new FormatConvertedBitmap(source, format, palette, 0);
			}

			BitmapEncoder encoder;
			string extension;
			switch (props.ImageFormat) {
			case ImageFormat.Bmp: encoder = new BmpBitmapEncoder(); extension = ".bmp"; break;
			case ImageFormat.Gif: encoder = new GifBitmapEncoder(); extension = ".gif"; break;
			// Any other format value, Png included, falls back to PNG.
			default: encoder = new PngBitmapEncoder(); extension = ".png"; break;
			}
			encoder.Frames.Add(BitmapFrame.Create(source));

			// Characters that are invalid in file names become underscores. FileMode.Create
			// overwrites an existing file with the same name.
			string name = new string(UITextHelper.GetTitle(title).Select(x => Path.GetInvalidFileNameChars().Contains(x) ? '_' : x).ToArray());
			using (FileStream stream = new FileStream(Path.Combine(props.OutputDirectory, name + extension), FileMode.Create, FileAccess.Write)) {
				encoder.Save(stream);
			}
		}
	}
}
