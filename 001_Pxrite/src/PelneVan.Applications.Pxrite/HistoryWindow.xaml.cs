using System.Windows;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for HistoryWindow.xaml</summary>
	public partial class HistoryWindow : Window
	{
		/// <summary>初期化します。</summary>
		public HistoryWindow()
		{
			// This only loads the XAML-defined content.
			InitializeComponent();
		}
	}
}
