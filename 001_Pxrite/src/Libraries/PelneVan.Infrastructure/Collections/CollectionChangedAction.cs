/*
 * Names the four kinds of change a collection can report.
 */
namespace PelneVan.Collections
{
	public enum CollectionChangedAction
	{
		Add,
		Remove,
		Replace,
		Clear,
	}
}
