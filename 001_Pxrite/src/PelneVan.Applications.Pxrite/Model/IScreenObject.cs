/*
 * Declares a settable location and a read-only size for objects placed on a screen.
 */
using PelneVan.Media;
namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// スクリーンに配置されるオブジェクトを表現します。
    /// </summary>
    public interface IScreenObject
    {
        Vector2I Location { get; set; }
        Vector2I Size { get; }
    }
}
