using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PelneVan.Applications.Pxrite
{
	public partial class CommandPanelControl : UserControl, IComponentConnector
	{
		public CommandPanelControl()
		{
			this.InitializeComponent();
		}
	}
}
