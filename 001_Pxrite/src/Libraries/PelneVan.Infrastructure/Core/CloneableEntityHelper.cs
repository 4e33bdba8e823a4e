/*
 * Lazily yields a copy of each element; a null sequence yields nothing and null elements stay
 * null.
 */
using System.Collections.Generic;

namespace PelneVan.Core
{
	public static class CloneableEntityHelper
	{
		public static IEnumerable<T> CreateCopies<T>(this IEnumerable<T> value) where T : class, ICloneableEntity<T>
		{
			if (value != null)
			{
				foreach (var item in value)
				{
					yield return item?.CreateCopy();
				}
			}
		}
	}
}
