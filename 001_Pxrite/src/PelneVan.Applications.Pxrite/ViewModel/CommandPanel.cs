namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// コマンドパネルです。
  ///=======================================================================
  public class CommandPanel : ViewModelBase
  {
  }
}
