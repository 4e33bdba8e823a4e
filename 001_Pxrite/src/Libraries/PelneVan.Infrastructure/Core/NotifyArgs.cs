/*
 * Base notification payload; Empty is one shared instance carrying no data.
 */
namespace PelneVan.Core
{
	public class NotifyArgs
	{
		public static readonly NotifyArgs Empty = new NotifyArgs();
	}
}
