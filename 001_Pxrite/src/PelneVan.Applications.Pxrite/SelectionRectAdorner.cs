/*
 * Adorner that draws the sprite picker's selection rectangle over the adorned element while the
 * toolbox is drawing. It redraws whenever the toolbox reports a cursor move or an operation
 * starting, completing or being canceled.
 */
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
		/// <summary>
		/// Holds the toolbox event subscriptions made in the constructor.
		/// </summary>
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

			Color outerColor = Colors.Black;
			Color innerColor = Colors.White;
			Color fillColor = Colors.CornflowerBlue;
			Pen outerPen = new Pen(new SolidColorBrush(Color.FromArgb(200, outerColor.R, outerColor.G, outerColor.B)), 1);
			Pen innerPen = new Pen(new SolidColorBrush(Color.FromArgb(200, innerColor.R, innerColor.G, innerColor.B)), 1);
			SolidColorBrush fillBrush = new SolidColorBrush(Color.FromArgb(127, fillColor.R, fillColor.G, fillColor.B));

			// Layers go from the outside in: a mostly opaque black outline on the bounds, a white
			// outline inset by one unit, then a half-transparent blue fill.
			DrawingHelper.DrawRectangleWithGuideline(drawingContext, null, outerPen, new Rect(selectionRect.X1, selectionRect.Y1, selectionRect.SizeX, selectionRect.SizeY));
			// At size 2 or less there is no room for an inset, so only the black outline is drawn.
			if (selectionRect.SizeX <= 2 || selectionRect.SizeY <= 2) {
				return;
			}

			DrawingHelper.DrawRectangleWithGuideline(drawingContext, null, innerPen, new Rect(selectionRect.X1 + 1, selectionRect.Y1 + 1, selectionRect.SizeX - 2, selectionRect.SizeY - 2));
			// At size 3 the white outline covers a 1 by 1 square and leaves no room for the fill.
			if (selectionRect.SizeX <= 3 || selectionRect.SizeY <= 3) {
				return;
			}

			// Offsetting by 1.5 and shrinking by 3 keeps the fill inside the white outline; a 10
			// by 10 selection gets a 7 by 7 fill.
			DrawingHelper.DrawRectangleWithGuideline(drawingContext, fillBrush, null, new Rect(selectionRect.X1 + 1.5, selectionRect.Y1 + 1.5, selectionRect.SizeX - 3, selectionRect.SizeY - 3));
		}
	}
}
