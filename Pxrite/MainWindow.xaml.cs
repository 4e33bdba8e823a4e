using System.Windows;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// Pxrite のメインウィンドウを表現します。
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
