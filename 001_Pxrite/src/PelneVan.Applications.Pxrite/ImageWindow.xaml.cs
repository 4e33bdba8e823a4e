/*
 * Image properties dialog with a single command that edits an existing image or creates a new one,
 * depending on IsEditMode. UpdateImageProps serves both handlers. For CanExecute it only builds
 * the operation to see whether one can be made. For Executed it also runs that operation through
 * the undo history.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PelneVan.Applications.Pxrite.Model;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for ImageWindow.xaml</summary>
	public partial class ImageWindow : Window
	{
		#region ライフタイム & データバインド

		/// <summary>初期化します。</summary>
		public ImageWindow()
		{
			InitializeComponent();
		}
		#endregion

		#region ビジネスロジック

		/// <summary>画像プロパティの内容に従って画像を作成または更新します。</summary>
		private bool UpdateImageProps(bool execute)
		{
			if (Workspace.Instance.CurrentProject == null) {
				return false;
			}

			ViewModel.ImageProps props = this.DataContext as ViewModel.ImageProps;
			if (props == null) {
				return false;
			}

			Model.ImageProps source = props.Source;
			if (props.IsEditMode) {//プロパティ変更操作
				Operations.UndoableOperation operation = ProjectOperations.UpdateImage(Workspace.Instance.CurrentProject, DateTime.Now, source.Image, source);
				// A null operation from ProjectOperations disables the command.
				if (operation == null) {
					return false;
				}

				if (execute) {
					Workspace.Instance.History.Execute(UITexts.ImageProperties, operation);
					// LastSize is updated only after the change has been recorded.
					props.LastSize = props.Size;
				}
			} else {//新規画像作成操作
				Operations.UndoableOperation operation = ProjectOperations.NewImage(Workspace.Instance.CurrentProject, DateTime.Now, source);
				if (operation == null) {
					return false;
				}

				if (execute) {
					Workspace.Instance.History.Execute(UITexts.NewImage, operation);
					++Workspace.Instance.CurrentProject.LastImageNumber;//作成成功時だけ画像名連番を更新する
					// Creating closes the dialog, while editing leaves it open.
					Close();
				}
			}
			return true;
		}
		#endregion

		#region コントロールイベント

		private void UpdateImagePropsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = UpdateImageProps(false);
		}

		private void UpdateImagePropsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			UpdateImageProps(true);
		}
		#endregion
	}
}
