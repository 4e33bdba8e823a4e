/*
 * Represents a width and height with an optional label, for size pickers. Text builds the display
 * string on first read and caches it; Compare orders items by width, then height; ReadPreset turns
 * CSV rows into items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using PelneVan.Core;
using PelneVan.IO;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// サイズ項目です。
  ///=======================================================================
  public class SizeItem
  {
    #region 構築/消滅
    //======================================================================
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public SizeItem(int w, int h)
    {
      // No label is given, so Text shows only the dimensions.
      this.value = new Size(w, h);
    }
    //------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public SizeItem(int w, int h, string label)
    {
      this.value = new Size(w, h);
      this.label = label;
    }
    //------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public SizeItem(Size size, string label)
    {
      this.value = size;
      this.label = label;
    }
    #endregion
 
    #region プロパティ
    //======================================================================
    /// <summary>
    /// サイズを取得します。
    /// </summary>
    public Size Value
    {
      get { return this.value; }
    }
    //------------------------------------------------------------
    /// <summary>
    /// 表示文字列を取得します。
    /// </summary>
    public string Label
    {
      get { return this.label; }
    }
    //------------------------------------------------------------
    /// <summary>
    /// 対応するテキストを取得します。
    /// </summary>
    public string Text
    {
      get
      {
        // Built once on first read; value and label are only set in the constructors, so the
        // cached string cannot go stale.
        if (text == null)
        {
          // Dimensions are cast to int; a 32 by 16 item labelled "tile" gives "32 x 16 (tile)".
          text = String.Format("{0} x {1}", (int)this.value.Width, (int)this.value.Height);
          if (!String.IsNullOrEmpty(label))
            text += String.Format(" ({0})", this.label);
        }
        return text;
      }
    }
    #endregion
 
    #region 静的メソッド
    //======================================================================
    public static int Compare(SizeItem a, SizeItem b)
    {
      #region 同一参照の場合
      int result;
      // When CompareReferences returns true, its result is returned directly and the size fields
      // are never read.
      if (ComparisonHelper.CompareReferences(a, b, out result))
        return result;
      #endregion
 
      #region 幅
      // Width is the primary key and height only breaks ties, so 16x64 sorts before 32x8.
      if (a.value.Width < b.value.Width) return -1;
      if (a.value.Width > b.value.Width) return +1;
      #endregion
 
      #region 高さ
      if (a.value.Height < b.value.Height) return -1;
      if (a.value.Height > b.value.Height) return +1;
      #endregion
 
      // Items with equal sizes compare as equal whatever their labels.
      return 0;
    }
    //------------------------------------------------------------
    /// <summary>
    /// 指定したストリームからサイズプリセットを読み込みます。
    /// </summary>
    public static IEnumerable<SizeItem> ReadPreset(TextReader reader)
    {
      #region 引数の検証
      if (reader == null)
        throw new ArgumentNullException("reader");
      #endregion
 
      var items = new List<SizeItem>();
      using (var csv = new CsvReader(reader))
      {
        // The first row is read and discarded, treating it as a header.
        csv.Read();
        while (csv.Read())
        {
          var row = csv.GetRow();
          // Rows with fewer than three columns are skipped; any columns after the third are
          // ignored.
          if (row.Length < 3)
            continue;
          var w = Serializer.DecodeInt32(row[0]);
          var h = Serializer.DecodeInt32(row[1]);
          // Rows with a zero or negative width or height are skipped.
          if (w <= 0 || h <= 0)
            continue;
          // The third column becomes the label shown in parentheses by Text.
          items.Add(new SizeItem(w, h, row[2]));
        }
      }
      return items;
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private Size value;
    private string label;
    private string text;
    #endregion
  }
}
