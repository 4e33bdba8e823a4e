/*
 * Builds undoable operations that change a Metadata property, with the old and new values captured
 * in closures. Each builder returns null when data is null or when the value would not change, so
 * callers must check for null before using the result. The three-argument SetTitle wraps the plain
 * title operation in an EntityOperation tagged with SetTitleOperationCode and the given time.
 */
using System;
using PelneVan.Core;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
	public static class MetadataOperations
	{
		public static readonly String SetTitleOperationCode = "SetTitle";

		public static UndoableOperation SetModificationTime(Metadata data, DateTime newValue)
		{
			if (data == null)
				return null;

			var oldValue = data.ModificationTime;

			if (newValue == oldValue)
				return null;

			// oldValue is read when the operation is built, so undo restores that value even if
			// the property changed before execute.
			return new UndoableOperation
			{
				ExecuteMethod = () => data.ModificationTime = newValue,
				UndoMethod = () => data.ModificationTime = oldValue
			};
		}

		public static UndoableOperation SetTitle(Metadata data, String newValue)
		{
			if (data == null)
				return null;

			var oldValue = data.Title;

			if (String.Equals(newValue, oldValue, StringComparison.Ordinal))
				return null;

			return new UndoableOperation
			{
				ExecuteMethod = () => data.Title = newValue,
				UndoMethod = () => data.Title = oldValue
			};
		}

		public static UndoableOperation SetTitle(Metadata data, String newValue, DateTime now)
		{
			var op = SetTitle(data, newValue);

			if (op == null)
				return null;

			// The returned object is the entity wrapper, with the title change appended as its
			// content.
			var entityOp = new EntityOperation<Metadata>(new[] { data }, SetTitleOperationCode) { Time = now };
			entityOp.Append(op);

			return entityOp;
		}
	}
}
