/*
 * Opens the palette properties through Commands.ShowColorPaletteProps when the selected item in
 * the palette list is double-clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelneVan.Media.Wpf;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// ColorPaletteListControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorPaletteListControl : UserControl
    {
        /// <summary>
        /// 初期化処理をします。
        /// </summary>
        public ColorPaletteListControl()
        {
            InitializeComponent();
        }

        private void paletteListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var listBox = (sender as ListBox);

            // ContainerFromItem gives null when nothing is selected. The hit test then requires
            // the pointer to be over the selected item itself, so double-clicks elsewhere in the
            // list do nothing.
            var listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
            if ((listBoxItem != null) && (listBoxItem.InputHitTest(e.GetPosition(listBoxItem)) != null))
            {
                Commands.ShowColorPaletteProps.Execute(this);
            }
        }
    }
}
