/*
 * Search box control whose text is cleared by the clear button or by the Escape key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for SearchFilterControl.xaml</summary>
	public partial class SearchFilterControl : UserControl
	{
		public SearchFilterControl()
		{
			this.InitializeComponent();
		}

		private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape) {
				this.filterTextBox.Clear();
				// Handled so the Escape press does not travel on to enclosing elements.
				e.Handled = true;
			}
		}

		private void clearButton_Click(object sender, RoutedEventArgs e)
		{
			this.filterTextBox.Clear();
		}
	}
}
