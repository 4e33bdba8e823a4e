/*
 * Shows a screen at a zoom and scroll position controlled by the view model, following its
 * ScrollPositionChanged and ZoomChanged events and re-subscribing when the data context changes.
 * Zoom or viewport size changes recompute the canvas padding and scale, then reapply the scroll
 * offset. The mouse wheel changes zoom instead of scrolling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite
{
	/// <summary>Interaction logic for ScreenSubViewControl.xaml</summary>
	public partial class ScreenSubViewControl : UserControl
	{
		/// <summary>初期化します。</summary>
		public ScreenSubViewControl()
		{
			this.InitializeComponent();
			this.DataContextChanged += (sender, e) => {
				ScreenSubView oldViewModel = e.OldValue as ScreenSubView;
				if (oldViewModel != null) {
					oldViewModel.ScrollPositionChanged -= ViewModel_ScrollPositionChanged;
					oldViewModel.ZoomChanged -= ViewModel_ZoomChanged;
				}

				ScreenSubView newViewModel = e.NewValue as ScreenSubView;
				if (newViewModel != null) {
					newViewModel.ScrollPositionChanged += ViewModel_ScrollPositionChanged;
					newViewModel.ZoomChanged += ViewModel_ZoomChanged;
				}
			};
			this.MouseEnter += (sender, e) => {
				this.zoomTextBlock.Visibility = Visibility.Visible;
			};
			this.MouseLeave += (sender, e) => {
				this.zoomTextBlock.Visibility = Visibility.Hidden;
			};
		}

		void UpdateScrollPosition()
		{
			ScreenSubView viewModel = this.DataContext as ScreenSubView;
			if (viewModel == null) {
				return;
			}

			var location = viewModel.ScrollPosition;
			// ScrollPosition is in unscaled screen units, so it is multiplied by Zoom; for X = 40
			// at zoom 4 the horizontal offset is 160.
			this.scrollViewer.ScrollToHorizontalOffset(location.X * viewModel.Zoom);
			this.scrollViewer.ScrollToVerticalOffset(location.Y * viewModel.Zoom);
		}

		void UpdateCanvas()
		{
			ScreenSubView viewModel = this.DataContext as ScreenSubView;
			if (viewModel == null) {
				return;
			}

			double halfWidth = scrollViewer.ActualWidth / 2;
			double halfHeight = scrollViewer.ActualHeight / 2;
			// Half-viewport padding on each side means an offset equal to the scaled position puts
			// that position at the viewport centre, and the screen's edges can reach the centre
			// too.
			this.screenItemsControl.Margin = new Thickness(halfWidth, halfHeight, halfWidth, halfHeight);
			this.screenItemsControl.LayoutTransform = new ScaleTransform(viewModel.Zoom, viewModel.Zoom);

			// The offset depends on Zoom, so it must be reapplied after the scale changes.
			UpdateScrollPosition();
		}

		private void ViewModel_ScrollPositionChanged(object sender, EventArgs e)
		{
			UpdateScrollPosition();
		}

		private void ViewModel_ZoomChanged(object sender, EventArgs e)
		{
			UpdateCanvas();
		}


		private void scrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateCanvas();
		}

		/// <summary>マウスホイールが回ったとき</summary>
		private void scrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			try {
				ScreenSubView viewModel = this.DataContext as ScreenSubView;
				if (viewModel == null) {
					return;
				}

				// Both operands are integers, so one 120-unit notch moves the zoom by one step,
				// and a smaller delta adds nothing.
				viewModel.Zoom += e.Delta / Mouse.MouseWheelDeltaForOneLine;
			} finally {
				// Marked handled even without a view model, so the wheel never scrolls the viewer.
				e.Handled = true;
			}
		}
	}
}
