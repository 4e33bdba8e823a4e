/*
 * Code-behind for the image list. Images can be dragged out as copies, and selecting an image
 * makes it the list view model's FocusedImage. A null or non-image selection leaves the focus as
 * it was.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for ImageListControl.xaml</summary>
	public partial class ImageListControl : UserControl
	{
		/// <summary>初期化します。画像は画面へドラッグしてスプライトとして置けます。</summary>
		public ImageListControl()
		{
			InitializeComponent();
			ItemsControlDragDrop.DragItem(this.imageListBox, DragDropEffects.Copy);
		}

		/// <summary>選択された画像に焦点を移す（一覧を作り直すときに選択が外れても焦点は残す）</summary>
		private void imageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ViewModel.Image image = this.imageListBox.SelectedItem as ViewModel.Image;
			ViewModel.ImageList list = this.DataContext as ViewModel.ImageList;
			if (image != null && list != null) {
				list.FocusedImage = image;
			}
		}
	}
}
