/*
 * Holds the state of picking part of a frame: a selection rectangle, an offset and the picked
 * animation frame. Subjects notify observers only when the offset or the frame really changes, and
 * Clear resets all three.
 */
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	public class SpritePicker {
		private readonly SelectionRect selectionRect;
		private readonly Subject<NotifyArgs> deltaChanged;
		private readonly Subject<NotifyArgs> pickedFrameChanged;

		private Vector2I delta;
		private AnimationClipFrame pickedFrame;

		public SpritePicker() {
			selectionRect = new SelectionRect();
			deltaChanged = new Subject<NotifyArgs>();
			pickedFrameChanged = new Subject<NotifyArgs>();
		}

		public SelectionRect SelectionRect {
			get { return selectionRect; }
		}
		public Vector2I Delta {
			get { return delta; }
			set {
				if (value == delta) {
					return;
				}
				delta = value;
				deltaChanged.Notify(this, NotifyArgs.Empty);
			}
		}
		public Subject<NotifyArgs> DeltaChanged {
			get { return deltaChanged; }
		}
		public AnimationClipFrame PickedFrame {
			get { return pickedFrame; }
			set {
				if (value == pickedFrame) {
					return;
				}
				pickedFrame = value;
				pickedFrameChanged.Notify(this, NotifyArgs.Empty);
			}
		}
		public Subject<NotifyArgs> PickedFrameChanged {
			get { return pickedFrameChanged; }
		}

		public void Clear() {
			// The selection is ended at the origin first. The property setters below then raise
			// DeltaChanged and PickedFrameChanged only if the values were not already zero and
			// null.
			selectionRect.EndSelection(Vector2I.Zero);
			Delta = Vector2I.Zero;
			PickedFrame = null;
		}
	}
}
