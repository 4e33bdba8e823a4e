/*
 * Callback signature taking the sender and an argument of type TArgs.
 */
namespace PelneVan.Core
{
	public delegate void NotifyHandler<TArgs>(object sender, TArgs args);
}
