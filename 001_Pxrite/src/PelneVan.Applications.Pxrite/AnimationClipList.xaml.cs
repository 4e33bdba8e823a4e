/*
 * Code-behind for the animation clip list. Double-clicking a clip asks the bound list view model
 * to open that clip's window. The Delete key and a menu item both remove every selected clip as
 * one undoable history step.
 */
using System;
using System.Linq;
using System.Windows;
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

		private void clipListBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete) {
				this.DeleteSelectedClips();
				// Marking the key handled stops Delete from bubbling on to parent elements.
				e.Handled = true;
			}
		}

		private void deleteClipMenuItem_Click(object sender, RoutedEventArgs e)
		{
			this.DeleteSelectedClips();
		}

		/// <summary>選択されたクリップを削除します。</summary>
		private void DeleteSelectedClips()
		{
			// The view-model wrappers are unwrapped to their model clips, because the delete
			// operation works on the model.
			Model.AnimationClip[] clips = this.clipListBox.SelectedItems.Cast<ViewModel.AnimationClip>().Select(x => x.Source).ToArray();
			Workspace.Instance.History.Execute(UITexts.DeleteClip, Model.ProjectOperations.DeleteClips(Workspace.Instance.CurrentProject, DateTime.Now, clips));
		}
	}
}
