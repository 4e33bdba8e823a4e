/*
 * Names the three kinds of item a size preset can target: image, screen and clip.
 */
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// サイズプリセットの対象です。
  ///=======================================================================
  public enum SizePresetTarget
  {
    Image,
    Screen,
    Clip,
  }
}
