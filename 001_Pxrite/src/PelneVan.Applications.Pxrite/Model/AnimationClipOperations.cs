/*
 * Builds animation clips from the project's focused screen and produces undoable edits on them.
 * Both CreateClip overloads return null when the project or its focused screen is missing; the
 * sprite overload also returns null for null or empty sprite input, and it groups sprites into
 * frames through GetFrames. SetSize and AddFrame return operation objects that change the clip
 * when executed. Each of those operations also updates the clip metadata's modification time,
 * stamped with the same time value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model {
public static class AnimationClipOperations {
	/// <summary>
	/// The operation code with which the operation object was created. Changes to this field do not affect the <seealso cref="UndoableOperation.Apply"/> method.
	/// </summary>
	///	<seealso cref="AnimationClip.Size"/>
	public static readonly string SetSizeOperationCode = "SetSize";

	/// <summary>
	/// Holds the running union rectangle of one group of overlapping sprites while GetFrames runs.
	/// </summary>
	private sealed class Frame {
		public Rect2I Bounds;
	}

	public static AnimationClip CreateClip(Project project, Rect2I bounds) {
		if (project == null) {
			return null;
		}
		var screen = project.FocusedScreen;
		if (screen == null) {
			return null;
		}
		var clip = new AnimationClip(screen, bounds.Size);
		// A single frame at the rectangle's top-left with a default duration of 100 ms, while the
		// rectangle's size becomes the clip size.
		clip.Frames.Add(new AnimationClipFrame(clip) { Location = bounds.Location, Duration = TimeSpan.FromMilliseconds(100) });
		return clip;
	}

	public static AnimationClip CreateClip(Project project, IEnumerable<Sprite> sprites) {
		if (project == null) {
			return null;
		}
		if (sprites == null) {
			return null;
		}
		var screen = project.FocusedScreen;
		if (screen == null) {
			return null;
		}
		// The second OrderBy replaces the first as the primary key, so sprites end up sorted by X
		// and, because OrderBy is stable, by Y among equal X.
		var targetSprites = sprites.Where((x) => (x != null)).OrderBy((x) => (x.Location.Y)).OrderBy((x) => (x.Location.X)).ToArray();
		if (targetSprites.Length == 0) {
			return null;
		}
		var frames = GetFrames(targetSprites);
		// The clip takes the widest and the tallest group, so every frame rectangle fits; e.g.
		// groups of 16x8 and 8x24 give a 16x24 clip.
		var clipWidth = frames.Max((x) => (x.Bounds.SizeX));
		var clipHeight = frames.Max((x) => (x.Bounds.SizeY));
		var clipSize = new Vector2I(clipWidth, clipHeight);
		var clip = new AnimationClip(screen, clipSize);
		foreach (var source in frames) {
			var frame = new AnimationClipFrame(clip) {
				Location = source.Bounds.Location,
				Duration = TimeSpan.FromMilliseconds(100),
			};
			clip.Frames.Add(frame);
		}
		return clip;
	}

	public static UndoableOperation SetSize(AnimationClip clip, Vector2I newValue, DateTime now) {
		if (clip == null) {
			return null;
		}
		// Captured when the operation is built, so undo restores this size, not the size at
		// execution time.
		var oldValue = clip.Size;
		// An unchanged size yields null rather than an empty operation.
		if (newValue == oldValue) {
			return null;
		}
		var result = new EntityOperation<AnimationClip>(new[] { clip }, SetSizeOperationCode) { Time = now };
		result.Append(new UndoableOperation() {
			ExecuteMethod = () => {
				clip.Size = newValue;
			},
			UndoMethod = () => {
				clip.Size = oldValue;
			},
		});
		result.Append(MetadataOperations.SetModificationTime(clip.Info, now));
		return result;
	}

	public static UndoableOperation AddFrame(AnimationClip clip, DateTime now) {
		if (clip == null) {
			return null;
		}
		var lastFrame = clip.Frames.LastOrDefault();
		// Places the new frame one clip width to the right of the last frame and copies its
		// duration; an empty clip gets the origin and 100 ms.
		var newFrame = new AnimationClipFrame(clip) {
			Location = (lastFrame != null) ? new Vector2I(lastFrame.Location.X + clip.Size.X, lastFrame.Location.Y) : Vector2I.Zero,
			Duration = (lastFrame != null) ? lastFrame.Duration : TimeSpan.FromMilliseconds(100),
		};
		var result = new MacroOperation() { Time =  now };
		result.Append(ProjectOperations.InsertItem(clip.Frames, clip.Frames.Count, newFrame));
		result.Append(MetadataOperations.SetModificationTime(clip.Info, now));
		return result;
	}

	/// <summary>
	/// Merges a sprite into the current group only if it intersects that group's running union, and
	/// otherwise starts a new group. Only the latest group is checked, so input order matters: with
	/// sprites at X 0 and 4 (width 8) and X 20, the first two form one group spanning X 0 to 12 and
	/// the third starts another.
	/// </summary>
	private static IList<Frame> GetFrames(IEnumerable<Sprite> sprites) {
		var result = new List<Frame>();
		Frame frame = null;
		foreach (var sprite in sprites) {
			var bounds = new Rect2I(sprite.Location, sprite.Size);
			if (frame != null && frame.Bounds.Intersects(bounds)) {
				frame.Bounds = Rect2I.CreateUnion(bounds, frame.Bounds);
			}
			else {
				frame = new Frame() { Bounds = bounds };
				result.Add(frame);
			}
		}
		return result;
	}
}
}
