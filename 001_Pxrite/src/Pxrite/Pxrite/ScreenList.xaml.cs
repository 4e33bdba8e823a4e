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

		/// <summary>ダブルクリックされたとき</summary>
		private void screenListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ListBox target = sender as ListBox;

			// ctlPaletteItem.IsMouseOver は MouseDoubleClick 中では使えない
			var item = target.ItemContainerGenerator.ContainerFromItem(target.SelectedItem) as ListBoxItem;
			if (item != null && item.InputHitTest(e.GetPosition(item)) != null) {
				Commands.ShowScreenProps.Execute(this);
			}
		}
		#endregion

	}
}
