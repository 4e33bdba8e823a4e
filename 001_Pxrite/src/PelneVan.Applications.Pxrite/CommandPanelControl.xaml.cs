/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelneVan.Applications.Pxrite
{
	public partial class CommandPanelControl : UserControl
	{
		public CommandPanelControl()
		{
			this.InitializeComponent();
		}
	}
}
