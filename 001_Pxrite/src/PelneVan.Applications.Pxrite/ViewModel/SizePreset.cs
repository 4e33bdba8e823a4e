/*
 * Supplies the sizes offered for one target kind. Items merges preset sizes loaded from a text
 * reader with the sizes already used in the current project, drops duplicate sizes and sorts by
 * width, then height. The list is rebuilt on every read of Items, so InvalidateItems only has to
 * raise a notification for the view to pick up project changes; Load replaces the presets and
 * calls it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Media;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// サイズプリセットです。
  ///=======================================================================
  public class SizePreset : ViewModelBase
  {
    #region 構築/消滅
    //======================================================================
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public SizePreset(SizePresetTarget target)
    {
      this.target = target;
      this.defaultItems = new List<SizeItem>();
    }
    #endregion
 
    #region プロパティ
    //======================================================================
    /// <summary>
    /// 適用対象を取得します。
    /// </summary>
    public SizePresetTarget Target
    {
      get { return this.target; }
    }
    //------------------------------------------------------------
    /// <summary>
    /// サイズ項目列を取得します。
    /// </summary>
    public IEnumerable<SizeItem> Items
    {
      get
      {
        // A new list is built on each read, so it reflects the project as it is at that moment.
        var items = new List<SizeItem>();
        // Preset items go in first, so on a duplicate size the labelled preset entry is kept and
        // the project size is dropped.
        foreach (var x in this.defaultItems)
          items.Add(x);
        foreach (var x in GetSizes(this.target).Distinct())
        {
          var item = new SizeItem(x.X, x.Y);
          // The comparer matches width and height only: a project size of 32x32 is not added when
          // a preset "32 x 32 (icon)" already exists.
          if (!items.Contains(item, SizeItemComparer.Default)) items.Add(item);
        }
        items.Sort(SizeItem.Compare);
 
        return items;
      }
    }
    #endregion
 
    #region 公開メソッド
    //======================================================================
    /// <summary>
    /// デフォルトサイズ項目列を読み込みます。
    /// </summary>
    public void Load(TextReader reader)
    {
      #region 引数の検証
      if (reader == null)
        throw new ArgumentNullException("reader");
      #endregion
 
      // Loading replaces the previous presets instead of appending to them.
      this.defaultItems.Clear();
      this.defaultItems.AddRange(SizeItem.ReadPreset(reader));
      InvalidateItems();
    }
    //------------------------------------------------------------
    public void InvalidateItems()
    {
      OnPropertyChanged(new PropertyChangedEventArgs("Items"));
    }
    #endregion
 
    #region 静的メソッド
    //======================================================================
    /// <summary>
    /// 対象に対応するサイズ列を生成します。
    /// </summary>
    private static IEnumerable<Vector2I> GetSizes(SizePresetTarget target)
    {
      #region プロジェクト
      // With no current project, Items holds only the preset entries.
      if (Workspace.Instance.CurrentProject == null)
        return Enumerable.Empty<Vector2I>();
      var imageSizes = Workspace.Instance.CurrentProject.Images.Select(x => x.Size);
      var screenSizes = Workspace.Instance.CurrentProject.Screens.Select(x => x.Size);
      var clips = Workspace.Instance.CurrentProject.Screens.SelectMany(x => x.Clips);
      var clipSizes = clips.Select(x => x.Size);
      #endregion
 
      switch (target)
      {
        #region 画像
        case SizePresetTarget.Image: return imageSizes;
        #endregion
 
        #region 画面
        case SizePresetTarget.Screen: return screenSizes;
        #endregion
 
        #region アニメーションクリップ
        // Clip targets are offered both image sizes and the clip sizes from every screen in the
        // project.
        case SizePresetTarget.Clip: return imageSizes.Concat(clipSizes);
        #endregion
 
        #region それ以外
        default: return Enumerable.Empty<Vector2I>();
        #endregion
      }
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private readonly SizePresetTarget target;
    private readonly List<SizeItem> defaultItems;
    #endregion
  }
}
