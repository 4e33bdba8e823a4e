/*
 * Wraps one undoable operation for the history list, exposing its label, its time as text and a
 * background that tells whether it is on the undo or the redo side. The history view model sets
 * IsUndo and reuses instances across rebuilds.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// UNDO操作の画面モデル
  ///=======================================================================
  public class UndoableOperationViewModel : ViewModelBase
  {
    #region 構築/消滅
    //======================================================================
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public UndoableOperationViewModel(UndoableOperation source)
    {
      #region 引数の検証
      // A null source is rejected, so TimeText and Text read it without checks.
      if (source == null)
        throw new ArgumentNullException("source");
      #endregion
 
      this.source = source;
    }
    #endregion
 
    #region プロパティ
    //======================================================================
    /// <summary>
    /// 元UNDO操作を取得します。
    /// </summary>
    public UndoableOperation Source
    {
      get { return this.source; }
    }
    //------------------------------------------------------------
    public bool IsUndo
    {
      get { return this.isUndo; }
      set
      {
        if (value == this.isUndo)
          return;
        this.isUndo = value;
        // Background is the only property derived from isUndo, so it is the only one notified.
        OnPropertyChanged(new PropertyChangedEventArgs("Background"));
      }
    }
    //------------------------------------------------------------
    public Brush Background
    {
      // Undo entries have a transparent background and redo entries are silver. An instance also
      // shows silver until IsUndo is first set to true, because isUndo starts false.
      get { return this.isUndo ? Brushes.Transparent : Brushes.Silver; }
    }
    //------------------------------------------------------------
    public string TimeText
    {
      // Formatted again on each read; nothing is cached.
      get { return Serializer.Encode(this.source.Time, "[HH:mm:ss]"); }
    }
    //------------------------------------------------------------
    public string Text
    {
      get { return this.source.Label; }
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private readonly UndoableOperation source;
    private bool isUndo;
    #endregion
  }
}
