/*
 * Screen properties window that, depending on its edit mode, either updates the screen being
 * edited or creates a new screen from the bound properties. One method serves both the command's
 * can-execute check, with execute false, and the actual change, with execute true.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Applications.Pxrite.ViewModel;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for ScreenWindow.xaml</summary>
	public partial class ScreenWindow
	{
		#region ライフタイム & データバインド

		/// <summary>初期化します。</summary>
		public ScreenWindow()
		{
			InitializeComponent();
		}
		#endregion

		#region ビジネスロジック

		/// <summary>スクリーンプロパティの内容に従ってスクリーンを作成または更新します。</summary>
		private bool UpdateScreenProps(bool execute)
		{
			if (Workspace.Instance.CurrentProject == null) {
				return false;
			}

			ViewModel.ScreenProps props = this.DataContext as ViewModel.ScreenProps;
			if (props == null) {
				return false;
			}

			Model.ScreenProps source = props.Source;
			if (source == null) {
				return false;
			}

			if (props.IsEditMode) {//プロパティ変更操作
				Operations.UndoableOperation operation = ProjectOperations.UpdateScreen(Workspace.Instance.CurrentProject, DateTime.Now, source.Screen, source);
				if (operation == null) {
					return false;
				}

				if (execute) {
					Workspace.Instance.History.Execute(UITexts.UpdateScreenProperties, operation);
					// Records the size just applied as the last size, but only after the update
					// has run through the history.
					props.LastSize = props.Size;
				}
			} else {//新規スクリーン作成操作
				Operations.UndoableOperation operation = ProjectOperations.NewScreen(Workspace.Instance.CurrentProject, DateTime.Now, source);
				if (operation == null) {
					return false;
				}

				if (execute) {
					Workspace.Instance.History.Execute(UITexts.CreateScreen, operation);
					++Workspace.Instance.CurrentProject.LastScreenNumber;//作成成功時だけスクリーン名連番を更新する
					// Only creation closes the window; an edit leaves it open for further changes.
					Close();
				}
			}
			return true;
		}
		#endregion

		#region コントロールイベント

		private void UpdateScreenPropsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Availability only means an operation can be built right now; nothing is executed or
			// recorded here.
			e.CanExecute = UpdateScreenProps(false);
		}

		private void UpdateScreenPropsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			UpdateScreenProps(true);
		}
		#endregion

	}
}
