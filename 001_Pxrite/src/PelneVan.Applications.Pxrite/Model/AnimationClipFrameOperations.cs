using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model {
/// <summary>
/// These helpers build undoable operations without executing them. Each returns null when its input
/// cannot form a valid operation.
/// </summary>
public static class AnimationClipFrameOperations {
	/// <summary>
	/// The operation code with which the operation object was created. Changes to this field do not affect the <seealso cref="UndoableOperation.Apply"/> method.
	/// </summary>
	public static readonly string MoveOperationCode = "Move";
	/// <summary>
	/// Gets the owner <see cref="AnimationClip"/> object if the specified <see cref="AnimationClipFrame"/> objects belong to a single <see cref="AnimationClip"/> object.
	/// </summary>
	/// <param name="frames">An enumerable sequence of <see cref="AnimationClipFrame"/> objects that belong to an <see cref="AnimationClip"/> object.</param>
	/// <returns>The owner <see cref="AnimationClip"/> object if there is such one.</returns>
	public static AnimationClip GetClip(IEnumerable<AnimationClipFrame> frames) {
		if (frames == null) {
			return null;
		}
		// The owner is taken from the first non-null frame.
		var clip = frames.Where((x) => (x != null)).Select((x) => (x.Owner)).FirstOrDefault();
		// Empty input, or frames drawn from more than one clip, give null.
		if (clip == null || !frames.All((x) => (x.Owner == clip))) {
			return null;
		}
		return clip;
	}

	/// <summary>
	/// Sorts the <see cref="AnimationClipFrame"/> objects by its <see cref="AnimationClipFrame.Index"/> and removes duplications.
	/// </summary>
	/// <param name="frames">An enumerable sequence of <see cref="AnimationClipFrame"/> objects.</param>
	/// <returns>The sorted array that contains unique <see cref="AnimationClipFrame"/> objects.</returns>
	public static AnimationClipFrame[] SortByIndex(this IEnumerable<AnimationClipFrame> frames) {
		if (frames == null) {
			return null;
		}
		// Nulls are dropped, frames are ordered by Index, and repeated references are removed. For
		// example, frames with indices 3, 1, 3 (the same object twice) give [1, 3]. An empty
		// result is returned as null, so callers need only one check.
		var result = frames.Where((x) => (x != null)).OrderBy((x) => (x.Index)).Distinct().ToArray();
		if (result.Length == 0) {
			return null;
		}
		return result;
	}

	/// <summary>
	/// Moves the specified <see cref="AnimationClipFrame"/> objects to another position.
	/// </summary>
	/// <param name="now">The time at which the this operation is occurred.</param>
	/// <param name="frames">An enumerable sequence of <see cref="AnimationClipFrame"/> objects that belong to an <see cref="AnimationClip"/> object.</param>
	/// <param name="index">The zero-based index that specifies where the <paramref name="frames"/> is to be inserted.</param>
	/// <returns>An <see cref="UndoableOperation"/> object respresenting the operation.</returns>
	public static UndoableOperation Move(DateTime now, IEnumerable<AnimationClipFrame> frames, int index) {
		// Sorting first removes duplicates and nulls before the owner check.
		var sortedFrames = SortByIndex(frames);
		if (sortedFrames == null) {
			return null;
		}
		var clip = GetClip(sortedFrames);
		if (clip == null) {
			return null;
		}
		// A null from MoveItems cancels the whole move.
		var op = ProjectOperations.MoveItems(clip.Frames, sortedFrames, index);
		if (op == null) {
			return null;
		}
		// The result carries the moved frames and the Move code. The reorder is applied before the
		// clip's modification time is set.
		var result = new EntityOperation<AnimationClipFrame>(sortedFrames, MoveOperationCode) { Time = now };
		result.Append(op);
		result.Append(MetadataOperations.SetModificationTime(clip.Info, now));
		return result;
	}

	/// <summary>
	/// Moves the specified <see cref="AnimationClipFrame"/> object and its <see cref="Sprite"/> objects by the specified vector.
	/// </summary>
	/// <param name="now">The time at which the this operation is occurred.</param>
	/// <param name="frame">The target <see cref="AnimationClipFrame"/> object.</param>
	/// <param name="delta">The vector by which the target objects move.</param>
	/// <returns>An <see cref="UndoableOperation"/> object respresenting the operation.</returns>
	public static UndoableOperation MoveLocation(DateTime now, AnimationClipFrame frame, Vector2I delta) {
		// The frame itself must move. Its sprites are optional, and a null sprite operation does
		// not cancel the frame move.
		var op1 = ScreenObjectOperations.MoveLocation(new[] { frame }, delta);
		if (op1 == null) {
			return null;
		}
		var result = new MacroOperation() { Time = now };
		result.Append(op1);
		var op2 = ScreenObjectOperations.MoveLocation(ScreenObjectOperations.ToArray<Sprite>(frame.Sprites), delta);
		if (op2 != null) {
			result.Append(op2);
		}
		// The modification time is set on frame.Owner.Owner, not on the clip as in Move and
		// SetDuration.
		result.Append(MetadataOperations.SetModificationTime(frame.Owner.Owner.Info, now));
		return result;
	}

	/// <summary>
	/// Sets the value of the <see cref="AnimationClipFrame.Duration"/> property of the specified <see cref="AnimationClipFrame"/> objects.
	/// </summary>
	/// <remarks>
	/// This method creates special undoable operations instead of executes them.
	/// </remarks>
	/// <param name="now">The time at which the this operation is occurred.</param>
	/// <param name="frames">An enumerable sequence of <see cref="AnimationClipFrame"/> objects.</param>
	/// <param name="newValue">The new value of each <see cref="AnimationClipFrame.Duration"/> property of the specified <see cref="AnimationClipFrame"/> objects.</param>
	/// <returns>An <see cref="UndoableOperation"/> object respresenting the operation.</returns>
	public static UndoableOperation SetDuration(DateTime now, IEnumerable<AnimationClipFrame> frames, TimeSpan newValue) {
		var sortedFrames = SortByIndex(frames);
		if (sortedFrames == null) {
			return null;
		}
		var clip = GetClip(sortedFrames);
		if (clip == null) {
			return null;
		}
		Func<AnimationClipFrame, UndoableOperation> makeUpdateOp = (frame) => {
			// The old duration is captured when the operation is built, not when it runs. Undo
			// therefore restores the value from build time.
			var oldValue = frame.Duration;
			return new UndoableOperation() {
				ExecuteMethod = () => {
					frame.Duration = newValue;
				},
				UndoMethod = () => {
					frame.Duration = oldValue;
				},
			};
		};
		// SetDurationOperationCode is declared below, but static readonly fields are initialized
		// before any method of the class runs.
		var result = new EntityOperation<AnimationClipFrame>(sortedFrames, SetDurationOperationCode) { Time = now };
		foreach (var frame in sortedFrames) {
			result.Append(makeUpdateOp(frame));
		}
		// The duration changes come first, then the clip's modification time.
		result.Append(MetadataOperations.SetModificationTime(clip.Info, now));
		return result;
	}

	/// <summary>
	/// The operation code with which the operation object was created. Changes to this field do not affect the <seealso cref="UndoableOperation.Apply"/> method.
	/// </summary>
	///	<seealso cref="AnimationClipFrame.Duration"/>
	public static readonly string SetDurationOperationCode = "SetDuration";
}
}
