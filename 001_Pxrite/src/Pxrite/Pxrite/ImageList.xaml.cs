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
	}
}
