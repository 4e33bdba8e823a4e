/*
 * Wraps a model tool for binding, passing through its name and image path.
 */
using System;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// ツールです。
  ///=======================================================================
  public class Tool
  {
    #region 構築/消滅
    //======================================================================
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public Tool(PelneVan.Applications.Pxrite.Model.Tool source)
    {
      #region 引数の検証
      // A null source is rejected, so Name and ImagePath read it without checks.
      if (source == null)
        throw new ArgumentNullException("source");
      #endregion
 
      this.Source = source;
    }
    #endregion
 
    #region プロパティ
    //======================================================================
    public PelneVan.Applications.Pxrite.Model.Tool Source { get; private set; }
    //------------------------------------------------------------
    public string Name
    {
      get { return this.Source.Name; }
    }
    //------------------------------------------------------------
    public string ImagePath
    {
      get { return this.Source.ImagePath; }
    }
    #endregion
  }
}
