/*
 * Wires the color palette panel for editing. Dragging one color cell onto another builds a
 * ColorPaletteOperations.MoveColor operation for the color table palette. A left click on a cell
 * picks that color for the toolbox, and a right click makes it the background color. Edits run
 * through Workspace.Instance.History as undoable operations.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Media.Wpf;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// ColorPaletteControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorPaletteControl : UserControl
    {
        /// <summary>
        /// 初期化処理をします。
        /// </summary>
        public ColorPaletteControl()
        {
            InitializeComponent();

            // The handlers are attached once, in the constructor after InitializeComponent, when
            // colorPalettePanel exists.
            DoDragColorTableCells();
        }

        private void DoDragColorTableCells()
        {
            ItemsControl target = this.colorPalettePanel;
            // A drag starts only while a project is open and the color table has a palette.
            ItemsControlDragDrop.DragItem(target, (object data) =>
            {
                var project = Workspace.Instance.CurrentProject;
                if (project == null)
                {
                    return false;
                }
                return Workspace.Instance.ColorTable.Palette != null;
            }, DragDropEffects.Move);

            // DragOver and Drop share this so both apply the same checks. It returns null when
            // there is no project, no palette, data that is not a ColorTableCell, or no cell under
            // the pointer.
            Func<DragEventArgs, UndoableOperation> getOp = (DragEventArgs e) =>
            {
                var project = Workspace.Instance.CurrentProject;
                if (project == null)
                {
                    return null;
                }
                var palette = Workspace.Instance.ColorTable.Palette;
                if (palette == null)
                {
                    return null;
                }

                var sourceCell = e.Data.GetData(typeof(ColorTableCell)) as ColorTableCell;
                if (sourceCell == null)
                {
                    return null;
                }

                var targetCell = ItemsControlDragDrop.GetDataFromPoint(target, e.GetPosition(target)) as ColorTableCell;
                if (targetCell == null)
                {
                    return null;
                }

                return ColorPaletteOperations.MoveColor(
                    project,
                    palette,
                    sourceCell.Index,
                    targetCell.Index,
                    DateTime.Now);
            };
            target.DragOver += (object sender, DragEventArgs e) =>
            {
                // Move is offered only when an operation can be built and the source allows
                // moving; otherwise the drop is refused.
                e.Effects = (getOp(e) != null) ? e.AllowedEffects & DragDropEffects.Move : DragDropEffects.None;
                e.Handled = (e.Effects != DragDropEffects.None);
            };
            target.Drop += (object sender, DragEventArgs e) =>
            {
                // The operation is rebuilt from the drop position. The event is marked handled
                // only when the history reports that it ran.
                if (Workspace.Instance.History.Execute(UITexts.MoveColor, getOp(e)))
                {
                    e.Handled = true;
                }
            };
        }

        private void ColorCell_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Workspace.Instance.CurrentProject == null)
            {
                return;
            }

            // Each color cell is a Rectangle whose DataContext is a ColorTableCell.
            var rect = sender as Rectangle;
            var cell = rect.DataContext as ColorTableCell;

            if (e.ChangedButton == MouseButton.Left)
            {
                // 左クリックで色を選択
                Workspace.Instance.Toolbox.Color = cell.Color.ToRgba32();
                // Both the color value and its index are set, so the toolbox keeps the cell's
                // color and its palette position together.
                Workspace.Instance.Toolbox.ColorIndex = cell.Index;
            }
            if (e.ChangedButton == MouseButton.Right)
            {
                // 右クリックでその色を透過色に
                Workspace.Instance.History.Execute(
                    UITexts.SetBackgroundColor,
                    ColorPaletteOperations.SetBackgroundColorIndex(
                        Workspace.Instance.CurrentProject.FocusedPalette,
                        cell.Index,
                        DateTime.Now));
            }
        }
    }
}
