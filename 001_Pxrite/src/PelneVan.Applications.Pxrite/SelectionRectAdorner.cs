using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite
{
	public class SelectionRectAdorner : Adorner
	{
		private readonly Observer observer;

		public SelectionRectAdorner(UIElement adornedElement) : base(adornedElement)
		{
			observer = new Observer();
			observer.Attach(Workspace.Instance.Toolbox.CursorPositionChanged, (sender, e) => {
				this.InvalidateVisual();
			});
			observer.Attach(Workspace.Instance.Toolbox.OperationStarted, (sender, e) => {
				this.InvalidateVisual();
			});
			observer.Attach(Workspace.Instance.Toolbox.OperationCompleted, (sender, e) => {
				this.InvalidateVisual();
			});
			observer.Attach(Workspace.Instance.Toolbox.OperationCanceled, (sender, e) => {
				this.InvalidateVisual();
			});
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (!Workspace.Instance.Toolbox.IsDrawing || !Workspace.Instance.Toolbox.SpritePicker.SelectionRect.HasSelection) {
				return;
			}
			Rect2I selectionRect = Workspace.Instance.Toolbox.SpritePicker.SelectionRect.Bounds;

			Color color1 = Colors.Black;
			Color color2 = Colors.White;
			Color color3 = Colors.CornflowerBlue;
			Pen pen1 = new Pen(new SolidColorBrush(Color.FromArgb(200, color1.R, color1.G, color1.B)), 1);
			Pen pen2 = new Pen(new SolidColorBrush(Color.FromArgb(200, color2.R, color2.G, color2.B)), 1);
			SolidColorBrush fillBrush = new SolidColorBrush(Color.FromArgb(127, color3.R, color3.G, color3.B));

			DrawingHelper.DrawRectangleWithGuideline(drawingContext, null, pen1, new Rect(selectionRect.X1, selectionRect.Y1, selectionRect.SizeX, selectionRect.SizeY));
			if (selectionRect.SizeX <= 2 || selectionRect.SizeY <= 2) {
				return;
			}

			DrawingHelper.DrawRectangleWithGuideline(drawingContext, null, pen2, new Rect(selectionRect.X1 + 1, selectionRect.Y1 + 1, selectionRect.SizeX - 2, selectionRect.SizeY - 2));
			if (selectionRect.SizeX <= 3 || selectionRect.SizeY <= 3) {
				return;
			}

			DrawingHelper.DrawRectangleWithGuideline(drawingContext, fillBrush, null, new Rect(selectionRect.X1 + 1.5, selectionRect.Y1 + 1.5, selectionRect.SizeX - 3, selectionRect.SizeY - 3));
		}
	}
}
