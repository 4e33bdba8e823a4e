/*
 * Generic interface over an argument type TArgs that declares no members.
 */
namespace PelneVan.Core
{
	public interface ISubject<TArgs>
	{
	}
}
