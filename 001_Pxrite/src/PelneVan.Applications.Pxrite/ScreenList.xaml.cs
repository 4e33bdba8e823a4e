/*
 * Code-behind for the screen list. It pushes the list box selection into the bound screen list
 * view model, and a double click on an item opens the screen properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Applications.Pxrite.ViewModel;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for ScreenListControl.xaml</summary>
	public partial class ScreenListControl : UserControl
	{
		#region ライフタイム & データバインド

		/// <summary>初期化します。</summary>
		public ScreenListControl()
		{
			InitializeComponent();
		}
		#endregion

		#region コントロールイベント

		/// <summary>選択されたスクリーンに焦点を移す（一覧を作り直すときに選択が外れても焦点は残す）</summary>
		private void screenListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ViewModel.Screen screen = ((ListBox)sender).SelectedItem as ViewModel.Screen;
			ScreenList list = this.DataContext as ScreenList;
			if (screen != null && list != null) {
				list.SelectedScreen = screen;
			}
		}

		/// <summary>ダブルクリックされたとき</summary>
		private void screenListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ListBox target = sender as ListBox;

			// ctlPaletteItem.IsMouseOver は MouseDoubleClick 中では使えない
			var item = target.ItemContainerGenerator.ContainerFromItem(target.SelectedItem) as ListBoxItem;
			// The hit test returns null when the click point is not on the selected item's
			// container, so double clicks on empty list space do not open the properties.
			if (item != null && item.InputHitTest(e.GetPosition(item)) != null) {
				Commands.ShowScreenProps.Execute(this);
			}
		}
		#endregion

	}
}
