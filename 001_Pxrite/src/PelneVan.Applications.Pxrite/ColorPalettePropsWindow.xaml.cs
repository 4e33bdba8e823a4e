/*
 * Applies the edited palette properties as a ProjectOperations.UpdatePalette operation. One method
 * serves both command handlers. CanExecute builds the operation only to see whether it can be
 * built. Executed builds it again and runs it through the history.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Applications.Pxrite.Model;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// ColorPalettePropsWindow.xaml の相互作用ロジック。
    /// </summary>
    public partial class ColorPalettePropsWindow : Window
    {
        /// <summary>
        /// 初期化処理をします。
        /// </summary>
        public ColorPalettePropsWindow()
        {
            InitializeComponent();
        }

        private bool UpdateColorPaletteProps(bool execute)
        {
            // Without an open project or a ColorPaletteProps data context, the command stays
            // disabled.
            if (Workspace.Instance.CurrentProject == null)
            {
                return false;
            }

            var target = this.DataContext as ViewModel.ColorPaletteProps;
            if (target == null)
            {
                return false;
            }

            // The operation gets the current time, the source palette and the edited properties
            // object.
            var op = ProjectOperations.UpdatePalette(
                Workspace.Instance.CurrentProject,
                DateTime.Now,
                target.Source.Palette,
                target.Source);
            if (op == null)
            {
                return false; // 失敗
            }

            // With execute false the built operation is discarded, so querying CanExecute changes
            // nothing.
            if (execute)
            {
                Workspace.Instance.History.Execute(
                    UITexts.UpdatePaletteProperties,
                    op);
            }
            return true;
        }

        private void UpdateColorPalettePropsCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.UpdateColorPaletteProps(false);
        }

        private void UpdateColorPalettePropsCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.UpdateColorPaletteProps(true);
        }
    }
}
