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

        /// <summary>
        /// メインウィンドウが所有するツールウィンドウを表示します。
        /// </summary>
        public static void ShowToolWindow(Window window)
        {
            window.Owner = Application.Current.MainWindow;
            window.Show();
            window.Activate();
        }
    }
}
