/*
 * Hosts two colour pickers, one bound to the new-colour view model and one to the palette view
 * model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelneVan.Applications.Pxrite.ViewModel;

namespace PelneVan.Applications.Pxrite
{
	public partial class ColorPickerWindow : Window
	{
		public ColorPickerWindow(ViewModel.ColorPicker newVM, ViewModel.ColorPicker paletteVM)
		{
			// Both arguments are checked before InitializeComponent, so no content is built for
			// null input.
			if (newVM == null)
			{
				throw new ArgumentNullException("newVM");
			}
			if (paletteVM == null)
			{
				throw new ArgumentNullException("paletteVM");
			}
			this.InitializeComponent();
			this.newColorPicker.DataContext = newVM;
			this.editColorPicker.DataContext = paletteVM;
		}
	}
}
