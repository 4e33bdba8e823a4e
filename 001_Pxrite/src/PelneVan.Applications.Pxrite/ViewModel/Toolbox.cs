/*
 * Exposes the workspace toolbox's tools and selection to the view. Each model tool is wrapped
 * through a ViewCache, so SelectedTool returns the same wrapper instance that appears in Tools,
 * which keeps a bound selection consistent. The selection lives only in the workspace toolbox:
 * this class forwards writes to it and relays its change event as a SelectedTool notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Operations;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// ツールボックスです。
  ///=======================================================================
  public class Toolbox : ViewModelBase
  {
 
    #region 構築/消滅
    //======================================================================
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public Toolbox()
    {
      this.tools = new List<Tool>();
      // A read-only wrapper over the same list, so callers see its contents but cannot change
      // them.
      this.toolsReadOnly = new ReadOnlyCollection<Tool>(this.tools);
      this.toolVMs = new ViewCache<PelneVan.Applications.Pxrite.Model.Tool, Tool>
      {
        CreateView = x => new Tool(x),
      };
      this.observer = new Core.Observer();
      this.observer.Attach(Workspace.Instance.Toolbox.SelectedToolIndexChanged, (sender, e)
        => OnPropertyChanged(new PropertyChangedEventArgs("SelectedTool")));
      // The tool list is filled only here, from the toolset as it stands at construction.
      this.tools.AddRange(Workspace.Instance.Toolbox.Toolset.Tools.Select(x => this.toolVMs.Get(x)));
    }
    #endregion
 
    #region プロパティ
    //======================================================================
    /// <summary>
    /// 選択ツールを取得／設定します。
    /// </summary>
    public Tool SelectedTool
    {
      // Looks the selected model tool up through the same cache, so the result is the same
      // instance as its entry in Tools.
      get { return this.toolVMs.Get(Workspace.Instance.Toolbox.SelectedTool); }
      set
      {
        // Null writes are ignored. No notification is raised here; it comes back through the
        // observer once the workspace selection changes.
        if (value != SelectedTool && value != null)
          Workspace.Instance.Toolbox.SelectedTool = value.Source;
      }
    }
    //------------------------------------------------------------
    /// <summary>
    /// ツール列を取得します。
    /// </summary>
    public ReadOnlyCollection<Tool> Tools
    {
      get { return this.toolsReadOnly; }
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private readonly List<Tool> tools;
    private readonly ReadOnlyCollection<Tool> toolsReadOnly;
    private readonly ViewCache<PelneVan.Applications.Pxrite.Model.Tool, Tool> toolVMs;
    private readonly Core.Observer observer;
    #endregion
  }
}
