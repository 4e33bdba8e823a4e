/*
 * Window for one animation clip. The DataContext clip is handed to a private player that drives
 * the playback panel, and closing the window detaches the clip again. Frame selection in the list
 * box is copied into the clip's SelectedFrames. A drop back onto the list reorders frames, but
 * only when every dragged frame belongs to this clip. The add button records a new frame as an
 * undoable history step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PelneVan.Applications.Pxrite.ViewModel;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for AnimationClipWindow.xaml</summary>
	public partial class AnimationClipWindow : Window
	{
		private readonly AnimationClipPlayer player = new AnimationClipPlayer();

		#region ライフタイム & データバインド

		/// <summary>初期化します。</summary>
		public AnimationClipWindow()
		{
			InitializeComponent();
			this.playerPanel.DataContext = this.player;
			this.DataContextChanged += (sender, e) => this.player.Clip = this.DataContext as ViewModel.AnimationClip;
			this.Closed += (sender, e) => {
				this.player.Clip = null;
				if (this.player.StatusText == "4") {//再生中ならタイマーを止める
					this.player.TogglePlay();
				}
			};

			//フレームを画面へドラッグするとコピー（Shift で移動）、一覧内へドラッグすると並べ替え
			ItemsControlDragDrop.DragItem(
				this.framesListBox,
				data => data is ViewModel.AnimationClipFrame,
				data => this.framesListBox.SelectedItems.Cast<ViewModel.AnimationClipFrame>().ToArray(),
				DragDropEffects.Copy | DragDropEffects.Move);
		}
		#endregion

		#region コントロールイベント

		private void framesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ViewModel.AnimationClip clip = this.DataContext as ViewModel.AnimationClip;
			if (clip == null) {
				return;
			}
			// The clip's list is rebuilt from scratch on each change, so afterwards it matches the
			// list box selection exactly.
			clip.SelectedFrames.Clear();
			foreach (ViewModel.AnimationClipFrame frame in this.framesListBox.SelectedItems) {
				clip.SelectedFrames.Add(frame);
			}
		}

		private void framesListBox_DragOver(object sender, DragEventArgs e)
		{
			// AllowedEffects is masked down to Move, so a drop inside the list never copies;
			// frames from another clip get None.
			e.Effects = this.IsOwnFrames(e) ? e.AllowedEffects & DragDropEffects.Move : DragDropEffects.None;
			e.Handled = true;
		}

		/// <summary>ドラッグしているフレームがこのクリップのものかどうかを返します。</summary>
		private bool IsOwnFrames(DragEventArgs e)
		{
			ViewModel.AnimationClip clip = this.DataContext as ViewModel.AnimationClip;
			ViewModel.AnimationClipFrame[] frames = e.Data.GetData(typeof(ViewModel.AnimationClipFrame[])) as ViewModel.AnimationClipFrame[];
			return clip != null && frames != null && frames.All(x => x.Source.Owner == clip.Source);
		}

		private void framesListBox_Drop(object sender, DragEventArgs e)
		{
			if (!this.IsOwnFrames(e)) {
				return;
			}
			ViewModel.AnimationClip clip = (ViewModel.AnimationClip)this.DataContext;
			ViewModel.AnimationClipFrame target = ItemsControlDragDrop.GetDataFromPoint(this.framesListBox, e.GetPosition(this.framesListBox)) as ViewModel.AnimationClipFrame;
			// A drop over empty space targets the last index, for example 4 for a clip of 5
			// frames. Handled takes whatever MoveSelectedFrames returns.
			e.Handled = clip.MoveSelectedFrames(target != null ? target.Source.Index : clip.Frames.Count - 1);
		}

		private void addFrameButton_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.AnimationClip clip = this.DataContext as ViewModel.AnimationClip;
			if (clip != null) {
				Workspace.Instance.History.Execute(UITexts.AddFrame, Model.AnimationClipOperations.AddFrame(clip.Source, DateTime.Now));
			}
		}

		private void rewindButton_Click(object sender, RoutedEventArgs e)
		{
			this.player.Rewind();
		}

		private void playButton_Click(object sender, RoutedEventArgs e)
		{
			this.player.TogglePlay();
		}
		#endregion
	}
}
