using System;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// Defines a drawing tool.
	/// </summary>
	public abstract class Tool {
		public event EventHandler StateChanged;
		public event EventHandler OperationStarted;
		public event EventHandler Drawing;

		private bool isDrawing;
		private bool isCanceled;
		private Vector2I lastPoint;

		protected Tool(Toolbox toolbox) {
			if (toolbox == null) {
				throw new ArgumentNullException("toolbox");
			}
			Toolbox = toolbox;
			Done = new Subject<NotifyArgs>();
			Canceled = new Subject<NotifyArgs>();
		}

		/// <summary>
		/// Gets the code of the tool.
		/// </summary>
		public abstract ToolCode ToolCode { get; }
		/// <summary>
		/// Gets a value which indicates what targets can be using this tool.
		/// </summary>
		public abstract ToolTargets ToolTargets { get; }
		/// <summary>
		/// Gets a subject which notifies about completion of drawing progress.
		/// </summary>
		/// <remarks>
		/// This event is not triggered when a drawing operation has been canceled.
		/// </remarks>
		public Subject<NotifyArgs> Done { get; private set; }
		/// <summary>
		/// Gets a subject which notifies about cancellation of a drawing operation.
		/// </summary>
		public Subject<NotifyArgs> Canceled { get; private set; }
		/// <summary>
		/// Gets a <see cref="Toolbox"/> this tool belongs to.
		/// </summary>
		public Toolbox Toolbox { get; private set; }
		/// <summary>
		/// Gets or sets a name.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Gets or sets an image path.
		/// </summary>
		public string ImagePath { get; set; }
		/// <summary>
		/// Gets a value indicating whether a drawing operation is in progress.
		/// </summary>
		public bool IsDrawing {
			get { return isDrawing; }
			// Only derived tools set this, and the base never does. DownImpl must set it to true,
			// or Move, Up and Cancel stay no-ops.
			protected set {
				if (value != isDrawing) {
					isDrawing = value;
					// Starting a new operation clears a previous cancellation, and one
					// StateChanged covers both flags.
					if (isDrawing) {
						isCanceled = false;
					}
					OnStateChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Gets a value indicating whether a drawing operation is canceled.
		/// </summary>
		public bool IsCanceled {
			get { return isCanceled; }
			protected set {
				if (value != isCanceled) {
					isCanceled = value;
					OnStateChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Gets a point of the last draw operation.
		/// </summary>
		public Vector2I LastPoint {
			get { return lastPoint; }
		}
		/// <summary>
		/// Starts a new drawing operation at a specified point.
		/// </summary>
		/// <param name="point">
		/// A point to start drawing from.
		/// </param>
		public void Down(Vector2I point) {
			// A second Down while drawing is ignored. LastPoint is set before DownImpl, so the
			// implementation can read the start point.
			if (isDrawing) {
				return;
			}
			lastPoint = point;
			DownImpl(point);
		}
		/// <summary>
		/// Continues a drawing operation towards a specified point.
		/// </summary>
		/// <param name="point">
		/// A point to continue drawing to.
		/// </param>
		public void Move(Vector2I point) {
			if (!isDrawing) {
				return;
			}
			// Repeated points are dropped, so MoveImpl only receives real movement.
			if (point == lastPoint) {
				return;
			}
			lastPoint = point;
			MoveImpl(point);
		}
		/// <summary>
		/// Finalizes a drawing operation.
		/// </summary>
		public void Up() {
			if (!isDrawing) {
				return;
			}
			// The base neither clears IsDrawing nor notifies Done; UpImpl has to.
			UpImpl();
		}
		/// <summary>
		/// Executes a sub-operation, for example, picking a color from a bitmap.
		/// </summary>
		public void SubDown() {
			// While drawing, the secondary action cancels the current operation instead of running
			// the sub-operation.
			if (isDrawing) {
				Cancel();
			}
			else {
				IsCanceled = false;
				SubDownImpl();
			}
		}
		public void Cancel() {
			if (!isDrawing) {
				return;
			}
			// IsDrawing is left as it is here. CancelImpl runs before IsCanceled is set and
			// Canceled is notified.
			CancelImpl();
			IsCanceled = true;
			Canceled.Notify(this, NotifyArgs.Empty);
		}

		protected abstract void DownImpl(Vector2I point);
		protected abstract void MoveImpl(Vector2I point);
		protected abstract void UpImpl();

		protected virtual void CancelImpl() {
		}
		protected virtual void SubDownImpl() {
			Toolbox.PickColor();
		}

		protected virtual void OnStateChanged(EventArgs e) {
			// Copying the delegate first keeps a concurrent unsubscribe from nulling it between
			// the check and the call.
			var handler = StateChanged;
			if (handler != null) {
				handler(this, e);
			}
		}
		protected virtual void OnOperationStarted(EventArgs e) {
			var handler = OperationStarted;
			if (handler != null) {
				handler(this, e);
			}
		}
		protected virtual void OnDrawing(EventArgs e) {
			var handler = Drawing;
			if (handler != null) {
				handler(this, e);
			}
		}
	}
}
