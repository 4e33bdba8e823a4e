/*
 * Filters metadata by title against space-separated search text: SplitTerms turns the text into
 * terms, and IsMatch passes an item only when every term occurs in its title, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// 検索フィルタです。
  ///=======================================================================
  public static class SearchFilter
  {
    #region 静的メソッド
    //======================================================================
    /// <summary>
    /// ターム列を抽出します。
    /// </summary>
    public static string[] SplitTerms(string value)
    {
      // Null or empty text gives no terms, which IsMatch treats as matching everything.
      if (string.IsNullOrEmpty(value)) return new string[0];
      // Only the space character separates terms, and runs of spaces leave no empty terms: "a  b"
      // gives "a" and "b".
      return value.Split(separator, StringSplitOptions.RemoveEmptyEntries);
    }
    //------------------------------------------------------------
    /// <summary>
    /// 検索データが指定されたタームと一致するかどうかを判定します。
    /// </summary>
    public static bool IsMatch(Metadata data, IEnumerable<string> terms)
    {
      #region 引数の検証
      if (data == null)
        throw new ArgumentNullException("data");
      if (terms == null)
        throw new ArgumentNullException("terms");
      #endregion
 
      #region タームなしの場合
      // With no terms every item passes, even one whose title is null.
      if (terms.Any() == false)
        return true;
      #endregion
 
      #region それ以外の場合
      if (data.Title == null) return false;
      // Terms match as substrings in any order: title "Walk Cycle" matches "cyc" plus "walk", but
      // fails if "run" is also a term.
      return terms.All(term => data.Title.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0);
 
      #endregion
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private readonly static char[] separator = new[] { ' ' };
    #endregion
  }
}
