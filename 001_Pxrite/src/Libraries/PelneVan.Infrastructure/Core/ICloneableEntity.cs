/*
 * Lets an entity produce a copy of itself, typed as T.
 */
namespace PelneVan.Core
{
	public interface ICloneableEntity<T>
	{
		T CreateCopy();
	}
}
