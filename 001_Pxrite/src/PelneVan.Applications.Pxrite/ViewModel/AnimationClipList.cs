/*
 * Keeps a view-model list of the animation clips on every screen of the current project, and opens
 * one tool window per clip. When the current project changes, the list is rebuilt from scratch.
 * After each history change it is compared with the model: new clips get view models, and removed
 * clips lose their view model and any open window. The clipVMs cache is shared by CreateViewModel,
 * GetViewModel and UpdateClips, and clipWindowsByModel lets a second ShowClipWindow call reuse its
 * window. After each update, the textures of every listed clip are invalidated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    /// <summary>
    /// Tool-pane view model; it subscribes to workspace project and history events in its
    /// constructor.
    /// </summary>
    public class AnimationClipList
    {
        /// <summary>
        /// Mutable backing list, changed only by this class; outside code sees it through
        /// clipsReadOnly.
        /// </summary>
        readonly ObservableCollection<AnimationClip> clips = new ObservableCollection<AnimationClip>();
        readonly ReadOnlyObservableCollection<AnimationClip> clipsReadOnly;
        /// <summary>
        /// Cache from model clip to view model; an entry can exist while its view model is not in
        /// clips, e.g. after GetViewModel is called for a clip that is not listed.
        /// </summary>
        readonly Dictionary<PelneVan.Applications.Pxrite.Model.AnimationClip, AnimationClip> clipVMs = new Dictionary<PelneVan.Applications.Pxrite.Model.AnimationClip, AnimationClip>();
        /// <summary>
        /// Holds at most one window per model clip; an entry is removed when its window closes.
        /// </summary>
        readonly Dictionary<PelneVan.Applications.Pxrite.Model.AnimationClip, AnimationClipWindow> clipWindowsByModel = new Dictionary<PelneVan.Applications.Pxrite.Model.AnimationClip, AnimationClipWindow>();

        readonly Observer observer = new Observer();

        //========================================================
        public string ContentId { get { return "fe2255e9-3070-47c0-9acd-916854eb418a"; } }
        public string DocumentTitle { get { return UITexts.AnimationClipList; } }

        public ReadOnlyObservableCollection<AnimationClip> Clips { get { return clipsReadOnly; } }

        #region - Constructor -
        //--------------------------------------------------------
        //  コンストラクタ。
        //--------------------------------------------------------
        public AnimationClipList()
        {
            // Wraps the same collection, so adds and removals on clips show through Clips and
            // raise its change notifications.
            this.clipsReadOnly = new ReadOnlyObservableCollection<AnimationClip>(this.clips);

            // The order matters on a project switch: windows are closed while clipWindowsByModel
            // still holds them, then both caches are emptied, so UpdateClips sees an empty old
            // list and builds a view model for every clip of the new project.
            this.observer.Attach(Workspace.Instance.CurrentProjectChanged,
                (sender, e) =>
                {
                    this.CloseAllClipWindows();
                    this.clipVMs.Clear();
                    this.clips.Clear();
                    this.UpdateClips();
                    this.InvalidateClipTextures();
                });

            // Undo, redo and new operations can add or remove clips on any screen, so the list is
            // compared again and all textures are marked stale.
            Workspace.Instance.History.HistoryChanged +=
                (sender, e) =>
                {
                    this.UpdateClips();
                    this.InvalidateClipTextures();
                };

            // First fill for the project current at construction; with no project the list stays
            // empty.
            this.UpdateClips();
            this.InvalidateClipTextures();
        }
        #endregion

        #region - Methods -
        //--------------------------------------------------------
        //  指定されたアニメーションクリップ情報からビューモデルを生成、
        // 取得する。
        //--------------------------------------------------------
        public AnimationClip CreateViewModel(PelneVan.Applications.Pxrite.Model.AnimationClip model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Returns the cached view model if there is one, so the same model always yields the
            // same instance; otherwise it creates and caches one without adding it to clips.
            var vm = default(AnimationClip);
            if (!this.clipVMs.TryGetValue(model, out vm))
            {
                vm = new AnimationClip(model);
                this.clipVMs.Add(model, vm);
            }
            return vm;
        }

        //--------------------------------------------------------
        //  指定されたアニメーションクリップフレーム情報からビューモデル
        // を取得する。
        //--------------------------------------------------------
        public AnimationClipFrame GetViewModel(PelneVan.Applications.Pxrite.Model.AnimationClipFrame model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Gets or creates the owning clip's view model, then looks for the frame view model
            // whose Source is this exact frame; the result is null if none matches.
            var clipVM = this.CreateViewModel(model.Owner);
            var frameVM = clipVM.Frames.FirstOrDefault(x => x.Source == model);
            return frameVM;
        }

        //--------------------------------------------------------
        //  指定されたアニメーションクリップ情報に対応するウィンドウを表示する。
        // 情報がまだ一覧にない場合、一覧へ追加する。
        //--------------------------------------------------------
        public void ShowClipWindow(PelneVan.Applications.Pxrite.Model.AnimationClip model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Only a clip that already has a cached view model can be shown; for an unknown model
            // the method returns without opening anything.
            var vm = default(AnimationClip);
            this.clipVMs.TryGetValue(model, out vm);
            if (vm == null)
            {
                return;	// cannot open
            }

            var window = default(AnimationClipWindow);
            // An existing window for the clip is reused, so showing the same clip twice brings up
            // one window, not two.
            if (!this.clipWindowsByModel.TryGetValue(model, out window))
            {
                window = new AnimationClipWindow();
                window.DataContext = vm;
                // As an owned WPF window it stays above the main window and closes with it.
                window.Owner = System.Windows.Application.Current.MainWindow;
                // Removing the entry on Closed keeps the dictionary in step when the user closes
                // the window, so the next call builds a fresh window.
                window.Closed +=
                    (sender, e) =>
                    {
                        this.clipWindowsByModel.Remove(model);
                    };

                this.clipWindowsByModel.Add(model, window);
            }

            MainWindow.ShowToolWindow(window);
        }

        //--------------------------------------------------------
        //  アニメーションクリップに対応するウィンドウを全て閉じる。
        //--------------------------------------------------------
        void CloseAllClipWindows()
        {
            // Loops over a snapshot because each Close raises Closed, whose handler removes the
            // entry from clipWindowsByModel during the loop.
            foreach (var kv in this.clipWindowsByModel.ToArray())
            {
                kv.Value.Close();
            }
            this.clipWindowsByModel.Clear();
        }

        //--------------------------------------------------------
        //  アニメーションクリップに対応するウィンドウを閉じる。
        //--------------------------------------------------------
        void CloseClipWindow(PelneVan.Applications.Pxrite.Model.AnimationClip model)
        {
            var w = default(AnimationClipWindow);
            if (this.clipWindowsByModel.TryGetValue(model, out w))
            {
                // Close runs the Closed handler first; Dictionary.Remove returns false without
                // throwing if the entry is already gone.
                w.Close();
                this.clipWindowsByModel.Remove(model);
            }
        }

        //--------------------------------------------------------
        //  アニメーションクリップの一覧を更新する。
        // 現在のプロジェクトの全画面から全情報を取得し、それと比較して適切
        // な位置へ追加・消去する。
        //--------------------------------------------------------
        void UpdateClips()
        {
            // The old state is the model clips behind the current view models, in list order.
            var oldList = this.clips.Select(x => x.Source).ToArray();
            // With no project the new set is empty, so every listed clip is removed.
            var newList = Workspace.Instance.CurrentProject != null
                ? Workspace.Instance.CurrentProject.Screens.SelectMany(x => x.Clips).ToArray()
                : Enumerable.Empty<PelneVan.Applications.Pxrite.Model.AnimationClip>();
            // Set difference: old {A,B,C} and new {A,C,D} give B to remove and D to add; A and C
            // keep their view models and places.
            foreach (var clip in oldList.Except(newList).ToArray())
            {
                this.CloseClipWindow(clip);
                var clipVM = default(AnimationClip);
                if (this.clipVMs.TryGetValue(clip, out clipVM))
                {
                    this.clips.Remove(clipVM);
                    this.clipVMs.Remove(clip);
                }
            }
            // New clips are appended at the end, so their list order follows when they were found,
            // not their place on the screens.
            foreach (var clip in newList.Except(oldList).ToArray())
            {
                var clipVM = this.CreateViewModel(clip);
                this.clips.Add(clipVM);
            }
		}

		//--------------------------------------------------------
		//  テクスチャを無効にする。
		//--------------------------------------------------------
		void InvalidateClipTextures()
		{
			// Every listed clip drops its textures, the unchanged ones included.
			foreach (var item in this.clips)
			{
				item.InvalidateTextures();
			}
		}
		#endregion
	}
}
