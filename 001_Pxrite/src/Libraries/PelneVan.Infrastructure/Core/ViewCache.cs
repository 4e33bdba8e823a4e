/*
 * Caches one view per model object. Get builds a view through the CreateView delegate on the first
 * request for a model and returns the same instance afterwards, keyed by the model in a
 * dictionary. Attach subscribes one shared handler to observable collections, so their Remove,
 * Replace and Clear notifications drop and dispose the affected cached views. Clear, also reached
 * through Dispose, unsubscribes from every attached collection and then disposes and forgets every
 * cached view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Collections;

namespace PelneVan.Core
{
    /// <summary>
    /// View のキャッシュ機能を提供します。
    /// キャッシュは各要素に対して、最初に View の生成が発生した時に生成され、あらたに生成は行われません。
    /// </summary>
    /// <typeparam name="TModel">View の Model 。</typeparam>
    /// <typeparam name="TView">キャッシュする View 。</typeparam>
    public class ViewCache<TModel, TView> : IDisposable
        where TModel : class
        where TView : class
    {
        /// <summary>
        /// Keyed by the model instance itself, so lookups follow TModel's equality and hashing.
        /// </summary>
        private Dictionary<TModel, TView> views;
        /// <summary>
        /// Collections currently subscribed to; being a set, it makes a second Attach of the same
        /// collection a no-op.
        /// </summary>
        private HashSet<ObservableCollection<TModel>> sources;
        /// <summary>
        /// One delegate instance is created per cache and reused for every Attach and Detach, so
        /// Detach hands back the very delegate that was attached.
        /// </summary>
        private NotifyHandler<CollectionChangedNotifyArgs<TModel>> sourceCollectionChanged;

        /// <summary>
        /// ViewCache{TModel, TView} クラスの新しいインスタンスを生成します。
        /// </summary>
        public ViewCache()
        {
            this.views = new Dictionary<TModel, TView>();
            this.sources = new HashSet<ObservableCollection<TModel>>();
            this.sourceCollectionChanged = (sender, args) =>
                {
                    var collection = sender as ObservableCollection<TModel>;

                    switch (args.Action)
                    {
                        case CollectionChangedAction.Clear:
                            // Removes and disposes the cached view of every non-null item the
                            // sender collection holds when this runs; items with no cached view
                            // are ignored by Remove.
                            foreach (var item in collection.Where(x => x != null))
                            {
                                this.Remove(item);
                            }
                            break;

                        case CollectionChangedAction.Remove:
                        case CollectionChangedAction.Replace:
                            // Only the old item's view is dropped; a replacing item gets its view
                            // lazily on its next Get. Null is skipped because Remove throws on
                            // null.
                            if (args.OldItem != null)
                            {
                                this.Remove(args.OldItem);
                            }
                            break;
                    }
                };
        }

        /// <summary>
        /// View を生成する処理を取得または設定します。
        /// </summary>
        public Func<TModel, TView> CreateView { get; set; }

        /// <summary>
        /// キャッシュして回収します。
        /// </summary>
        public void Dispose()
        {
            // Dispose only runs Clear, so the cache stays usable afterwards and Get will build
            // fresh views.
            this.Clear();
        }

        /// <summary>
        /// 指定した登録されていれば登録した View を、されていなければ生成した View を取得します。
        /// CreateView で生成された ViewModel は同じ View を参照するようになるので注意してください。
        /// </summary>
        /// <param name="model">キャッシュ対象。</param>
        /// <returns>キャッシュされた View。</returns>
        public TView Get(TModel model)
        {
            if (model == null)
            {
                return null;
            }

            TView view;
            // On a miss with no CreateView set, or when it returns null, nothing is stored and
            // null is returned, so the next Get for that model tries again.
            if (!this.views.TryGetValue(model, out view))
            {
                var createView = this.CreateView;
                if (createView != null)
                {
                    view = createView(model);
                    if (view != null)
                    {
                        this.views.Add(model, view);
                    }
                }
            }

            return view;
        }

        /// <summary>
        /// すべての View を解放して、データを破棄します。
        /// </summary>
        public void Clear()
        {
            // Detach removes from sources, so iterating a snapshot avoids changing the set while
            // enumerating it.
            foreach (var source in this.sources.ToArray())
            {
                this.Detach(source);
            }
            this.sources.Clear();

            // Views are disposed before the dictionary is emptied, and only views implementing
            // IDisposable are disposed.
            foreach (var pair in this.views)
            {
                var disposable = pair.Value as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            this.views.Clear();
        }

        /// <summary>
        /// 該当する Model が含まれた View を解放して、削除します。
        /// </summary>
        /// <param name="model">破棄対象。</param>
        public void Remove(TModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            TView view;
            // A model with no cached view is a silent no-op; a cached view is disposed before its
            // entry is removed.
            if (this.views.TryGetValue(model, out view))
            {
                var disposable = view as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                this.views.Remove(model);
            }
        }

        /// <summary>
        /// ObservableCollection が保持する要素を追跡し、CollectionChanged 発行時のキャッシュ更新を有効にします。
        /// Remove/Clear/Replace の場合、以前のキャッシュを破棄します。
        /// </summary>
        /// <param name="source">追跡するコレクション。</param>
        public void Attach(ObservableCollection<TModel> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Add returns false for a collection already attached, so the handler is never
            // subscribed twice to one collection.
            if (this.sources.Add(source))
            {
                source.CollectionChanged.AttachWeakHandler(this.sourceCollectionChanged);
            }
        }

        /// <summary>
        /// ObservableCollection を追跡対象から外します。
        /// </summary>
        /// <param name="source">追跡を終了するコレクション。</param>
        public void Detach(ObservableCollection<TModel> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Unsubscribes only collections that were attached; detaching an unknown collection
            // does nothing.
            if (this.sources.Remove(source))
            {
                source.CollectionChanged.Detach(this.sourceCollectionChanged);
            }
        }
    }
}
