/*
 * Treats two size items as equal when their integer width and height match, ignoring labels;
 * SizePreset uses it to keep duplicate sizes out of its list.
 */
using System.Collections.Generic;
using System.Windows;
using PelneVan.Core;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// サイズ項目比較子です。
  ///=======================================================================
  public class SizeItemComparer : IEqualityComparer<SizeItem>
  {
    #region 静的プロパティ
    //======================================================================
    public static SizeItemComparer Default
    {
      get { return comparer; }
    }
    #endregion
 
    #region IEqualityComparer(SizeItem)
    //====================================================
    public bool Equals(SizeItem x, SizeItem y)
    {
      #region 同一参照の場合
      int result;
      // For the identical-reference case, a helper result of zero means equal.
      if (ComparisonHelper.CompareReferences(x, y, out result))
        return result == 0;
      #endregion
 
      #region サイズが一致する場合に等価となります。
      var a = x.Value;
      var b = y.Value;
      // Compares truncated ints, the same values Text displays. Labels take no part, so "32 x 32
      // (icon)" equals an unlabelled 32x32.
      return (int)a.Width == (int)b.Width && (int)a.Height == (int)b.Height;
      #endregion
    }
    //------------------------------------------------------------
    public int GetHashCode(SizeItem obj)
    {
      if (obj == null)
        return 0;
      // XOR keeps equal items on equal hashes; 16x32 and 32x16 also share one, which Equals then
      // tells apart.
      return (int)obj.Value.Width ^ (int)obj.Value.Height;
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private readonly static SizeItemComparer comparer = new SizeItemComparer();
    #endregion
  }
}
