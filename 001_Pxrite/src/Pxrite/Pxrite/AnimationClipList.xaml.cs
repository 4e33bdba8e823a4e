using System.Windows.Controls;
using System.Windows.Input;
using PelneVan.Applications.Pxrite.ViewModel;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for AnimationClipListControl.xaml</summary>
	public partial class AnimationClipListControl : UserControl
	{
		/// <summary>初期化します。</summary>
		public AnimationClipListControl()
		{
			InitializeComponent();
		}

		/// <summary>ダブルクリックされたクリップのウィンドウを開きます。</summary>
		private void clipListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ViewModel.AnimationClip clip = ((ListBox)sender).SelectedItem as ViewModel.AnimationClip;
			AnimationClipList list = this.DataContext as AnimationClipList;
			if (clip != null && list != null) {
				list.ShowClipWindow(clip.Source);
			}
		}
	}
}
