/*
 * Prepares screen objects for undoable edits. ToArray drops nulls and duplicates, and MoveLocation
 * builds an operation that shifts every object by a delta and shifts it back on undo.
 */
using System.Collections.Generic;
using System.Linq;

using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
	public static class ScreenObjectOperations
	{
		#region Operations

		public static T[] ToArray<T>(IEnumerable<T> objects)
			where T : class
		{
			if (objects == null)
			{
				return null;
			}

			return objects.Where(x => x != null).Distinct().ToArray();
		}

		/// <summary>
		/// Returns null when there are no objects or the delta is zero, so callers must handle a
		/// missing operation.
		/// </summary>
		public static UndoableOperation MoveLocation(IScreenObject[] objects, Vector2I delta)
		{
			if (objects == null || objects.Length == 0)
			{
				return null;
			}
			if (delta.IsZero)
			{
				return null;
			}

			return new UndoableOperation
			{
				ExecuteMethod = () =>
				{
					foreach (var x in objects)
					{
						x.Location += delta;
					}
				},
				UndoMethod = () =>
				{
					foreach (var x in objects)
					{
						x.Location -= delta;
					}
				},
			};
		}

		#endregion
	}
}
