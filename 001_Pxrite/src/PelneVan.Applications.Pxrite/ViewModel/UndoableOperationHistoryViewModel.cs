/*
 * Shows the undo history in pages. Update recomputes the page labels and then the current page's
 * items; a PageIndex change rebuilds the items only. Update runs its work inside uiLock.Up, and
 * the PageIndex setter ignores writes while uiLock.IsUp, so a view writing PageIndex back in
 * response to the notifications raised during Update does not start a second rebuild. View models
 * are cached per operation and reused across item rebuilds until the page changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PelneVan.Core;
using PelneVan.Operations;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// UNDO操作履歴の画面モデルです。
  ///=======================================================================
  public class UndoableOperationHistoryViewModel : ViewModelBase
  {
    #region 構築/消滅
    //======================================================================
    public UndoableOperationHistoryViewModel()
    {
      this.uiLock = new Counter();
      this.vms = new Dictionary<UndoableOperation, UndoableOperationViewModel>();
      // Each page holds 20 operations until PageItemCount is changed.
      this.pageItemCount = 20;
    }
    #endregion
 
    #region プロパティ
    //======================================================================
    public int PageItemCount
    {
      get { return this.pageItemCount; }
      set
      {
        #region 引数の検証
        // Zero or negative page sizes throw; any accepted change reruns the full Update.
        if (value <= 0)
          throw new ArgumentOutOfRangeException("value");
        #endregion
 
        if (value == this.pageItemCount)
          return;
        this.pageItemCount = value;
        Update();
      }
    }
    //------------------------------------------------------------
    public int OperationCount
    {
      get { return Workspace.Instance.History.OperationCount; }
    }
    //------------------------------------------------------------
    public string[] Pages
    {
      get { return this.pages; }
    }
    //------------------------------------------------------------
    public int PageIndex
    {
      get { return this.pageIndex; }
      set
      {
        var count = PageCount;
        // Before the first Update there are no pages, so writes are ignored.
        if (count <= 0)
          return;
        // Out-of-range values are clamped: with 3 pages, setting 5 gives index 2.
        var index = MathHelper.Clamp(value, 0, count - 1);
        if (index == this.pageIndex)
          return;
        if (this.uiLock.IsUp)
          return;
        this.pageIndex = index;
        OnPropertyChanged(new PropertyChangedEventArgs("PageIndex"));
        // Clearing the cache on a page change keeps view models only for operations shown on the
        // current page.
        this.vms.Clear();
        UpdateItems();
      }
    }
    //------------------------------------------------------------
    public IList<UndoableOperationViewModel> Items
    {
      get { return this.items; }
    }
    //------------------------------------------------------------
    private int PageCount
    {
      get { return this.pages == null ? 0 : this.pages.Length; }
    }
    #endregion
 
    #region 公開メソッド
    //======================================================================
    public void Update()
    {
      this.uiLock.Up(() =>
      {
        UpdatePages();
        UpdateItems();
      });
    }
    #endregion
 
    #region 非公開メソッド
    //======================================================================
    private void UpdatePages()
    {
      var oldPageCount = PageCount;
      var isLastPage = this.pageIndex == oldPageCount - 1;
      var operationCount = OperationCount;
      // 45 operations at 20 per page gives ceil(2.25) = 3 pages; with no operations there is still
      // one empty page.
      var newPageCount = operationCount > 0 ? (int)Math.Ceiling(operationCount / (double)this.pageItemCount) : 1;
      this.pages = new string[newPageCount];
      for (int i = 0; i < newPageCount; i++)
        this.pages[i] = Serializer.Encode(i + 1);
      // A view on the last page stays on the last page as pages are added, and an index past the
      // new end is pulled back. Example: on index 2 of 3, growing to 61 operations gives 4 pages
      // and index 3.
      if (isLastPage || operationCount == 0 || this.pageIndex >= newPageCount)
        this.pageIndex = newPageCount - 1;
      OnPropertyChanged(new PropertyChangedEventArgs("PageIndex"));
      OnPropertyChanged(new PropertyChangedEventArgs("Pages"));
    }
    //------------------------------------------------------------
    private void UpdateItems()
    {
      Func<UndoableOperation, UndoableOperationViewModel> convert = x =>
      {
        UndoableOperationViewModel view;
        if (!this.vms.TryGetValue(x, out view))
        {
          view = new UndoableOperationViewModel(x);
          this.vms.Add(x, view);
        }
        return view;
      };
      var undos = Workspace.Instance.History.Undos.Select(x =>
      {
        var view = convert(x);
        // IsUndo is set on every conversion, since a cached view model can move between the undo
        // and redo sides.
        view.IsUndo = true;
        return view;
      });
      var redos = Workspace.Instance.History.Redos.Select(x =>
      {
        var view = convert(x);
        view.IsUndo = false;
        return view;
      });
      // The undo-then-redo sequence is reversed, and the last page skips nothing. With 45
      // operations in 3 pages, index 2 takes reversed items 1 to 20 and index 0 skips 40 and takes
      // the last 5.
      this.items = undos.Concat(redos).Reverse()
        .Skip(Math.Max(0, (PageCount - 1 - this.pageIndex) * this.pageItemCount)).Take(this.pageItemCount)
        .ToArray();
      OnPropertyChanged(new PropertyChangedEventArgs("OperationCount"));
      OnPropertyChanged(new PropertyChangedEventArgs("Items"));
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private readonly Counter uiLock;
    private readonly Dictionary<UndoableOperation, UndoableOperationViewModel> vms;
    private int pageItemCount;
    private int pageIndex;
    private string[] pages;
    private UndoableOperationViewModel[] items;
    #endregion
  }
}
