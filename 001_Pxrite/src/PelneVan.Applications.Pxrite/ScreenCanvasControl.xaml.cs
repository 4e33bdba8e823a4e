/*
 * Shows the focused screen's sprites in a scroll viewer and turns mouse input on it into pixel
 * positions for the toolbox's selected tool. It also handles middle-button panning, wheel zoom
 * that keeps the pixel under the cursor fixed, and drag-and-drop of files, project images and
 * animation frames. Layout relies on one coordinate rule: the items control has a half-viewport
 * margin on every side and is scaled by the screen's zoom, so a scroll offset maps to a screen
 * pixel as (offset - half viewport + mouse) / zoom. Shared state lives in Workspace.Instance
 * (Toolbox, ScreenList, CurrentProject, History), and every drop that changes the project goes
 * through History.Execute. Loaded hooks the screen and lays out the canvas, the next SizeChanged
 * restores the saved scroll position, and ScrollChanged publishes the centre pixel.
 */
namespace PelneVan.Applications.Pxrite
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using PelneVan.Applications.Pxrite.Model;
    using PelneVan.Applications.Pxrite.ViewModel;
    using PelneVan.Core;
    using PelneVan.Media;
    using PelneVan.Media.Wpf;

    /// <summary>
    /// ScreenCanvasControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ScreenCanvasControl : UserControl
    {
        /// <summary>
        /// Shared by tool strokes (left and right buttons) and middle-button panning, so mouse
        /// events keep arriving while the pointer is outside the viewport; each Capture here has a
        /// Release on a matching button-up.
        /// </summary>
        private readonly MouseCaptureManager captureManager;

        /// <summary>
        /// Created once here; UpdateScreenCanvas adds it to the adorner layer only while the items
        /// control has no adorners.
        /// </summary>
        private readonly SelectionRectAdorner selectionRectAdorner;

        /// <summary>
        /// Holds the subscriptions made in HookToolboxEvents and HookScreenEvents.
        /// </summary>
        private readonly Observer observer = new Observer();

        /// <summary>
        /// Set once the current Screen's events are attached, so later Loaded events do not attach
        /// the FocusedSpriteChanged handler a second time.
        /// </summary>
        private bool isEventHooked;

        /// <summary>
        /// Cleared on every Loaded so that the next SizeChanged, when the viewer has a real size,
        /// restores the saved scroll position exactly once.
        /// </summary>
        private bool isViewStateRestored;

        /// <summary>
        /// Initializes a new instance of the ScreenCanvasControl class.
        /// </summary>
        public ScreenCanvasControl()
        {
            // Must run first, because the fields below wrap screenScrollViewer and
            // screenItemsControl, which exist only after the XAML is loaded.
            InitializeComponent();

            this.captureManager = new MouseCaptureManager(this.screenScrollViewer);
            this.selectionRectAdorner = new SelectionRectAdorner(this.screenItemsControl);

            this.HookToolboxEvents();
            this.HookToolbox(this.screenScrollViewer);
            this.HookMouseWheel(this.screenScrollViewer);
            this.UpdateSpriteContextMenu();
        }

        /// <summary>
        /// 表示領域の中央位置を取得します。
        /// </summary>
        public Point ScrollPosition
        {
            get
            {
                var screen = this.DataContext as ViewModel.Screen;
                if (screen == null)
                {
                    return new Point();
                }

                var offsetX = this.screenScrollViewer.HorizontalOffset;
                var offsetY = this.screenScrollViewer.VerticalOffset;
                var zoom = screen.Zoom;
                var width = this.screenScrollViewer.ActualWidth;
                var height = this.screenScrollViewer.ActualHeight;
                var halfWidth = width / 2.0;
                var halfHeight = height / 2.0;
                // Subtracting half the viewport removes the margin that UpdateScreenCanvas puts
                // before the items, so the result is the screen pixel under the viewport's
                // top-left corner. Example: width 800, zoom 4, offset 1000 gives (1000 - 400) / 4
                // = 150. RestoreScrollPosition applies the inverse.
                var x = (offsetX - halfWidth) / zoom;
                var y = (offsetY - halfHeight) / zoom;

                return new Point(Math.Round(x), Math.Round(y));
            }
        }

        public Vector2I CenterLocation
        {
            get
            {
                var screen = this.DataContext as ViewModel.Screen;
                if (screen == null)
                {
                    return Vector2I.Zero;
                }

                var offsetX = this.screenScrollViewer.HorizontalOffset;
                var offsetY = this.screenScrollViewer.VerticalOffset;
                var zoom = screen.Zoom;
                // The viewport centre lies at offset plus half the width, and the margin is also
                // half the width, so they cancel and offset / zoom is the pixel at the centre;
                // offset 1000 at zoom 4 gives 250.
                var x = offsetX / zoom;
                var y = offsetY / zoom;

                return new Vector2I((int)Math.Round(x), (int)Math.Round(y));
            }
        }

        /// <summary>
        /// 表示位置を保存します。
        /// </summary>
        public void SaveScrollPosition()
        {
            var screen = this.DataContext as ViewModel.Screen;
            if (screen == null)
            {
                return;
            }

            // Kept on the view model so RestoreScrollPosition can read it back after the control
            // is loaded again.
            screen.ScrollPosition = this.ScrollPosition;
        }

        /// <summary>
        /// 表示位置を復元します。
        /// </summary>
        public void RestoreScrollPosition()
        {
            var screen = this.DataContext as ViewModel.Screen;
            if (screen == null)
            {
                return;
            }

            // Inverse of ScrollPosition: pixel 150 at zoom 4 in an 800-wide viewer gives 400 + 600
            // = 1000. It needs ActualWidth and ActualHeight, so it only makes sense once the
            // viewer has been sized, which is why SizeChanged calls it.
            var width = this.screenScrollViewer.ActualWidth;
            var height = this.screenScrollViewer.ActualHeight;
            var halfWidth = width / 2.0;
            var halfHeight = height / 2.0;
            var scroll = screen.ScrollPosition;
            var zoom = screen.Zoom;

            this.screenScrollViewer.ScrollToHorizontalOffset(halfWidth + scroll.X * zoom);
            this.screenScrollViewer.ScrollToVerticalOffset(halfHeight + scroll.Y * zoom);
        }

        private void HookToolboxEvents()
        {
            // ツールが切り替わったときにスプライトのコンテキストメニューの操作可能状態を更新します。
            this.observer.Attach<NotifyArgs>(Workspace.Instance.Toolbox.SelectedToolIndexChanged, (sender, args) => this.UpdateSpriteContextMenu());

            // 操作が変わったときにスプライトのコンテキストメニューの操作可能状態を更新します。
            this.observer.Attach<NotifyArgs>(Workspace.Instance.Toolbox.StateChanged, (sender, args) => this.UpdateSpriteContextMenu());

            // 操作が開始したときにドラッグを無効にし、スプライトのコンテキストメニューの操作可能状態を更新します。
            this.observer.Attach<NotifyArgs>(Workspace.Instance.Toolbox.OperationStarted, (sender, args) =>
            {
                this.AllowDrop = false;
                this.UpdateSpriteContextMenu();
            });

            // 操作が終了したときにドラッグを有効にし、スプライトのコンテキストメニューの操作可能状態を更新します。
            this.observer.Attach<NotifyArgs>(Workspace.Instance.Toolbox.OperationCompleted, (sender, args) =>
            {
                this.AllowDrop = true;
                this.UpdateSpriteContextMenu();
            });

            // 操作が中止されたときにドラッグを有効にし、スプライトのコンテキストメニューの操作可能状態を更新します。
            this.observer.Attach<NotifyArgs>(Workspace.Instance.Toolbox.OperationCanceled, (sender, args) =>
            {
                this.AllowDrop = true;
                this.UpdateSpriteContextMenu();
            });
        }

        private void HookScreenEvents()
        {
            // Called from every Loaded; this guard keeps handlers from piling up on the same
            // screen.
            if (this.isEventHooked)
            {
                return;
            }

            var screen = this.DataContext as ViewModel.Screen;
            // If DataContext is not yet a Screen, the flag stays false and the next Loaded tries
            // again.
            if (screen == null)
            {
                return;
            }

            // 現在表示しているスクリーンのイベントに対応付けます
            this.screenItemsControl.DataContext = screen;
            // The scroll viewer binds to the whole screen list, while the items control binds to
            // the single screen.
            this.screenScrollViewer.DataContext = Workspace.Instance.ScreenList;

            this.observer.Attach<NotifyArgs>(screen.Source.FocusedSpriteChanged, (sender, args) => this.UpdateSpriteContextMenu());

            this.isEventHooked = true;
        }

        /// <summary>
        /// ツールボックスイベントを登録します。
        /// </summary>
        private void HookToolbox(ScrollViewer target)
        {
            // Ctrl キー押下時の色を取得
            bool colorChanged = false;
            // colorChanged and lastColor are captured by the closures below and persist between
            // key events; lastColor holds the colour to put back when Ctrl is released.
            Rgba32Color lastColor = new Rgba32Color();

            // Ctrl, Shift キー状態を取得
            Action updateKeyStates = () =>
            {
                // Reads the live modifier state on each key and focus event instead of tracking
                // single keys, so a Ctrl press or release made while focus was elsewhere is picked
                // up at the next focus change.
                Workspace.Instance.Toolbox.IsCtrlDown = (Keyboard.Modifiers & ModifierKeys.Control) > 0;
                Workspace.Instance.Toolbox.IsShiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) > 0;
            };

            // Ctrl キー状態によるカラー変更
            Action updateToolboxColorState = () =>
            {
                // Swaps only once per Ctrl press, never mid-stroke, and only for tools whose
                // targets include palettes; the palette is the focused sprite's own one, else its
                // image's palette.
                if (!colorChanged && Workspace.Instance.Toolbox.IsCtrlDown && !Workspace.Instance.Toolbox.IsDrawing && (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Palette) > 0)
                {
                    var project = Workspace.Instance.CurrentProject;
                    var screen = project != null ? project.FocusedScreen : null;
                    var sprite = screen != null ? screen.FocusedSprite : null;
                    var pal = sprite != null ? sprite.Palette ?? sprite.Image.Palette : null;

                    if (pal != null)
                    {
                        // The current colour is saved before the background colour replaces it,
                        // and picking is turned off while the substitute colour is active.
                        lastColor = Workspace.Instance.Toolbox.Color;
                        Workspace.Instance.Toolbox.Color = pal.GetColor(pal.BackgroundColorIndex);
                        Workspace.Instance.Toolbox.IsColorPickingEnabled = false;
                        colorChanged = true;
                    }
                }

                // Runs after the swap block, so releasing Ctrl restores the saved colour and
                // re-enables picking; if no palette was found no swap happened and nothing is
                // restored.
                if (colorChanged && !Workspace.Instance.Toolbox.IsCtrlDown)
                {
                    Workspace.Instance.Toolbox.Color = lastColor;
                    Workspace.Instance.Toolbox.IsColorPickingEnabled = true;
                    colorChanged = false;
                }
            };

            this.PreviewGotKeyboardFocus += (sender, e) =>
            {
                updateKeyStates();
                updateToolboxColorState();
            };

            this.PreviewLostKeyboardFocus += (sender, e) =>
            {
                updateKeyStates();
                updateToolboxColorState();
            };

            this.PreviewKeyDown += (sender, e) =>
            {
                updateKeyStates();
                updateToolboxColorState();
            };

            this.PreviewKeyUp += (sender, e) =>
            {
                updateKeyStates();
                updateToolboxColorState();
            };
            target.PreviewMouseDown += (sender, e) =>
            {
                // The cursor pixel is refreshed before the viewport test, so even a click outside
                // the content area updates CursorPosition.
                var targetPoint = e.GetPosition(target);
                this.UpdateCursorPosition(targetPoint);
                // Points past ViewportWidth or ViewportHeight lie over the scroll bars; returning
                // keeps a scroll-bar click from starting a tool operation.
                var targetArea = new Rect(0, 0, target.ViewportWidth, target.ViewportHeight);
                if (!targetArea.Contains(targetPoint))
                {
                    // ViewportWidth がスクロール領域の分も含めた値になることがあるので補正
                    return;
                }

                if (Workspace.Instance.Toolbox.IsDrawing)
                {
                    // 描画中はブラシインスタンスを巻き戻すので操作できない
                    return;
                }

                // Only the left button starts an operation here; the right button acts on release
                // through SubDown, and the middle button belongs to HookMouseWheel.
                if (e.ChangedButton == MouseButton.Left)
                {
                    Workspace.Instance.Toolbox.SelectedTool.Down(Workspace.Instance.Toolbox.CursorPosition);
                    this.captureManager.Capture();
                }
            };

            target.PreviewMouseMove += (sender, e) =>
            {
                var lastPixelPosition = Workspace.Instance.Toolbox.CursorPosition;
                this.UpdateCursorPosition(e.GetPosition(target));
                // Move is sent only when the pixel changes, so a tool gets one call per pixel
                // crossed rather than one per mouse event; with the pencil at high zoom
                // GetCursorPixelPosition may also hold the old pixel.
                if (Workspace.Instance.Toolbox.CursorPosition != lastPixelPosition)
                {
                    Workspace.Instance.Toolbox.SelectedTool.Move(Workspace.Instance.Toolbox.CursorPosition);
                }
            };

            target.PreviewMouseUp += (sender, e) =>
            {
                switch (e.ChangedButton)
                {
                    case MouseButton.Left:
                        Workspace.Instance.Toolbox.SelectedTool.Up();
                        break;

                    case MouseButton.Right:
                        Workspace.Instance.Toolbox.SelectedTool.SubDown();
                        break;
                }

                // Release covers left and right button-ups; the middle button's capture is
                // released in HookMouseWheel.
                switch (e.ChangedButton)
                {
                    case MouseButton.Left:
                    case MouseButton.Right:
                        this.captureManager.Release();
                        break;
                }
            };
        }

        private void HookMouseWheel(ScrollViewer target)
        {
            Point anchor = new Point();
            // captured marks an active middle-button pan and is shared only by these four
            // handlers.
            bool captured = false;

            target.PreviewMouseDown += (sender, e) =>
            {
                if (!captured && e.ChangedButton == MouseButton.Middle)
                {
                    var mousePosition = e.GetPosition(target);
                    // The anchor is the content point under the mouse (scroll offset plus mouse
                    // position), which the drag keeps fixed.
                    anchor.X = target.HorizontalOffset + mousePosition.X;
                    anchor.Y = target.VerticalOffset + mousePosition.Y;
                    captured = true;
                    this.captureManager.Capture();
                }
            };

            target.PreviewMouseMove += (sender, e) =>
            {
                if (captured)
                {
                    var mousePosition = e.GetPosition(target);
                    // Keeps the anchor under the cursor: offset 100 with the mouse at 50 gives
                    // anchor 150; moving the mouse to 80 scrolls to 70, so the content follows the
                    // mouse.
                    target.ScrollToHorizontalOffset(anchor.X - mousePosition.X);
                    target.ScrollToVerticalOffset(anchor.Y - mousePosition.Y);
                }
            };

            target.PreviewMouseUp += (sender, e) =>
            {
                if (captured && e.ChangedButton == MouseButton.Middle)
                {
                    captured = false;
                    this.captureManager.Release();
                }
            };

            target.PreviewMouseWheel += (sender, e) =>
            {
                // Always handled, so the wheel never scrolls the viewer; it only zooms, and does
                // nothing during a pan.
                e.Handled = true;

                if (captured)
                {
                    return;
                }

                var screen = Workspace.Instance.ScreenList.SelectedScreen;
                if (screen == null)
                {
                    return;
                }

                // Integer division by the 120-unit notch delta: one notch gives plus or minus 1,
                // two coalesced notches give 2, and a smaller delta from a fine-grained wheel
                // gives 0. An unchanged index skips all work below.
                var nextZoomDiff = e.Delta / Mouse.MouseWheelDeltaForOneLine;
                var nextZoomIndex = screen.GetNextZoomIndex(nextZoomDiff);

                if (nextZoomIndex != screen.ZoomIndex)
                {
                    var mousePosition = e.GetPosition(target);
                    var width = target.ActualWidth;
                    var height = target.ActualHeight;
                    var halfWidth = width / 2.0;
                    var halfHeight = height / 2.0;

                    var currentZoom = screen.Zoom;
                    // Screen pixel under the mouse before zooming, using the same margin-aware
                    // formula as UpdateCursorPosition.
                    var currentX = (target.HorizontalOffset - halfWidth + mousePosition.X) / currentZoom;
                    var currentY = (target.VerticalOffset - halfHeight + mousePosition.Y) / currentZoom;

                    screen.ZoomIndex = nextZoomIndex;
                    // Applies the new scaling and margins to the items control before the new
                    // offsets are requested.
                    this.UpdateScreenCanvas();

                    var nextZoom = screen.Zoom;
                    // Puts that pixel back under the mouse. Example: width 800, zoom 2, offset
                    // 500, mouse x 100 gives pixel 100; at zoom 4 the offset becomes 400 + 400 -
                    // 100 = 700, and (700 - 400 + 100) / 4 is again 100.
                    target.ScrollToHorizontalOffset(halfWidth + currentX * nextZoom - mousePosition.X);
                    target.ScrollToVerticalOffset(halfHeight + currentY * nextZoom - mousePosition.Y);
                }
            };
        }

        private bool DropData(bool run, DragEventArgs e)
        {
            // Probes in fixed priority (files, then a project image, then animation frames) with
            // run false, sets Effects for the first match, and only then runs that handler when
            // run is true. Effects is set before the run because DropFrame reads it to choose copy
            // or move. If AllowedEffects lacks the needed flag, Effects stays None and false is
            // returned even for recognised data.
            e.Effects = DragDropEffects.None;

            if (this.DropFiles(false, e))
            {
                e.Effects = e.AllowedEffects & DragDropEffects.Link;
                if (run)
                {
                    this.DropFiles(true, e);
                }
            }
            else if (this.DropImage(false, e))
            {
                e.Effects = e.AllowedEffects & DragDropEffects.Copy;
                if (run)
                {
                    this.DropImage(true, e);
                }
            }
            else if (this.DropFrame(false, e))
            {
                // Shift held means move; otherwise copy.
                e.Effects = e.AllowedEffects & ((Keyboard.Modifiers & ModifierKeys.Shift) > 0 ? DragDropEffects.Move : DragDropEffects.Copy);
                if (run)
                {
                    this.DropFrame(true, e);
                }
            }

            return e.Effects != DragDropEffects.None;
        }

        private bool DropFiles(bool run, DragEventArgs e)
        {
            if (Workspace.Instance.CurrentProject == null)
            {
                return false;
            }

            // ファイルのドラッグドロップ
            var paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (paths == null)
            {
                return false;
            }

            // Only paths that exist as files remain; FileInfo.Exists is false for directories, so
            // a drop of folders alone is refused.
            var filesInfo = paths.Select(x => new FileInfo(x)).Where(x => x.Exists).ToArray();
            if (filesInfo.Length == 0)
            {
                return false;
            }

            if (run)
            {
                // The drop point, taken relative to the items control, is stored in
                // NewSpriteLocation before the import is executed.
                Workspace.Instance.CurrentProject.NewSpriteLocation = VectorHelper.ToVector2I(e.GetPosition(this.screenItemsControl));
                this.ImportImages(filesInfo);
            }

            return true;
        }

        private bool DropImage(bool run, DragEventArgs e)
        {
            if (Workspace.Instance.CurrentProject == null)
            {
                return false;
            }

            var image = e.Data.GetData(typeof(ViewModel.Image)) as ViewModel.Image;
            if (image == null)
            {
                return false;
            }

            // An image object that is not in CurrentProject.Images is refused.
            if (!Workspace.Instance.CurrentProject.Images.Contains(image.Source))
            {
                return false;
            }

            if (run)
            {
                Workspace.Instance.CurrentProject.NewSpriteLocation = VectorHelper.ToVector2I(e.GetPosition(this.screenItemsControl));
                // Recorded as one history entry, titled with UITexts.CreateSprite, that inserts
                // the image on the focused screen.
                Workspace.Instance.History.Execute(UITexts.CreateSprite, ProjectOperations.InsertSprite(Workspace.Instance.CurrentProject, DateTime.Now, Workspace.Instance.CurrentProject.FocusedScreen, image.Source));
            }

            return true;
        }

        private bool DropFrame(bool run, DragEventArgs e)
        {
            if (Workspace.Instance.CurrentProject == null)
            {
                return false;
            }

            var frames = e.Data.GetData(typeof(ViewModel.AnimationClipFrame[])) as ViewModel.AnimationClipFrame[];
            if (frames == null)
            {
                return false;
            }

            if (run)
            {
                Workspace.Instance.CurrentProject.NewSpriteLocation = VectorHelper.ToVector2I(e.GetPosition(this.screenItemsControl));

                string message = null;
                // e.Effects here is what DropData set: Copy, Move, or None when not allowed; None
                // leaves message null and nothing is executed.
                switch (e.Effects)
                {
                    case DragDropEffects.Copy: message = UITexts.CopyFrames; break;
                    case DragDropEffects.Move: message = UITexts.MoveFrames; break;
                }

                if (string.IsNullOrEmpty(message))
                {
                    return false;
                }

                // The last argument is true only for a move, so the operation moves rather than
                // copies the frames.
                Workspace.Instance.History.Execute(message, ProjectOperations.CopyAnimationClipFramesToScreen(Workspace.Instance.CurrentProject, DateTime.Now, frames.Select(x => x.Source), e.Effects == DragDropEffects.Move));
            }

            return true;
        }

        private void ImportImages(System.Collections.Generic.IEnumerable<FileInfo> fileInfos)
        {
            if (Workspace.Instance.CurrentProject == null)
            {
                return;
            }

            // ファイル群を読み込む
            var images = new System.Collections.Generic.List<Model.Image>();
            // Files are decoded one at a time; a null from BitmapHelper.FromFile marks that file
            // as unreadable instead of stopping the loop.
            var failedFiles = new System.Collections.Generic.List<FileInfo>();
            foreach (var fileInfo in fileInfos)
            {
                var image = BitmapHelper.FromFile(fileInfo);
                if (image != null)
                {
                    images.Add(image);
                }
                else
                {
                    failedFiles.Add(fileInfo);
                }
            }

            // The modal notice lists each unreadable file's full path; the readable images are
            // still imported afterwards as one history step.
            if (failedFiles.Count > 0)
            {
                // 読み込めなかったファイルがある
                StringBuilder message = new StringBuilder();
                message.AppendLine(MessageTexts.CanNotImport);
                foreach (var fileInfo in failedFiles)
                {
                    message.AppendLine(fileInfo.FullName);
                }
                MessageBox.Show(Application.Current.MainWindow, message.ToString(), AppInfo.Caption, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // 操作履歴に登録します
            Workspace.Instance.History.Execute(UITexts.ImportImageFiles, ProjectOperations.ImportImages(Workspace.Instance.CurrentProject, DateTime.Now, images));
        }

        /// <summary>
        /// マウスカーソルに対応するピクセル位置を取得します。
        /// </summary>
        private bool GetCursorPixelPosition(Vector2I zoomedPoint, out Vector2I value)
        {
            // Takes a point in zoomed screen coordinates, as built by UpdateCursorPosition, and
            // outputs the pixel it falls in; false means the caller keeps its previous pixel.
            var screen = Workspace.Instance.ScreenList.SelectedScreen;
            if (screen == null)
            {
                value = new Vector2I();
                return false;
            }

            var zoom = screen.Zoom;
            var isPencilSelected = Workspace.Instance.Toolbox.SelectedTool == Workspace.Instance.Toolbox.Toolset.Pencil;
            // Floor rather than truncation, so points left of or above the origin give negative
            // pixels: at zoom 4, -1 maps to -1 rather than 0.
            var x = (int)Math.Floor(zoomedPoint.X / (double)zoom);
            var y = (int)Math.Floor(zoomedPoint.Y / (double)zoom);
            value = new Vector2I(x, y);

            if (zoom >= 8)
            {
                // While drawing with the pencil at zoom 8 or more, a pixel is accepted only if the
                // point lies in a 2-unit cross through the pixel's centre or within radius zoom /
                // 3 of it, which steadies strokes passing near pixel corners. Example: zoom 8 puts
                // p3 at the pixel corner plus 3 and gives radius 2.
                if (isPencilSelected && Workspace.Instance.Toolbox.IsDrawing)
                {
                    // 描画中はピクセル中央付近の十字または円の内側にあるときだけ位置を更新する
                    var p1 = zoomedPoint;
                    var p2 = value * zoom;
                    var p3 = p2 + zoom / 2 - 1;

                    var l1 = new Rect2I(p2.X, p3.Y, zoom, 2);
                    var l2 = new Rect2I(p3.X, p2.Y, 2, zoom);

                    var p4 = p1 - p3;
                    var r = zoom / 3;
                    // Squared distance is compared with the squared radius, avoiding a square
                    // root.
                    return l1.Contains(p1) || l2.Contains(p1) || p4.X * p4.X + p4.Y * p4.Y <= r * r;
                }
            }

            return true;
        }

        /// <summary>
        /// マウスカーソルのスクリーン座標系における位置を更新し、内部的に保持しているピクセル位置を更新します。
        /// </summary>
        private void UpdateCursorPosition(Point point)
        {
            var width = this.screenScrollViewer.ActualWidth;
            var height = this.screenScrollViewer.ActualHeight;
            var halfWidth = width / 2.0;
            var halfHeight = height / 2.0;

            // Converts viewport coordinates to zoomed screen coordinates by adding the scroll
            // offset and removing the half-viewport margin: width 800, offset 500, mouse x 100
            // gives 200, which at zoom 2 is pixel 100.
            point.X += -halfWidth + this.screenScrollViewer.HorizontalOffset;
            point.Y += -halfHeight + this.screenScrollViewer.VerticalOffset;

            Vector2I value;
            if (this.GetCursorPixelPosition(VectorHelper.ToVector2I(point), out value))
            {
                // When GetCursorPixelPosition returns false, the previous CursorPosition stays.
                Workspace.Instance.Toolbox.CursorPosition = value;
            }
        }

        /// <summary>
        /// ワークスペース、スクリーン上に配置する要素の大きさを設定します。
        /// </summary>
        private void UpdateScreenCanvas()
        {
            // Hidden first so that each early return below leaves the canvas hidden when there is
            // no project, focused screen or selected screen.
            this.screenItemsControl.Visibility = Visibility.Hidden;

            if (Workspace.Instance.CurrentProject == null)
            {
                return;
            }

            var screen = Workspace.Instance.CurrentProject.FocusedScreen;
            if (screen == null)
            {
                return;
            }

            var screenWrapper = Workspace.Instance.ScreenList.SelectedScreen;
            if (screenWrapper == null)
            {
                return;
            }

            this.screenItemsControl.Visibility = Visibility.Visible;

            var width = this.screenScrollViewer.ActualWidth;
            var height = this.screenScrollViewer.ActualHeight;
            // Half-viewport margins on every side let even the screen's corners scroll to the
            // viewport centre; ScrollPosition, CenterLocation and the cursor mapping all remove
            // this margin again.
            this.screenItemsControl.Margin = new Thickness(width / 2.0, height / 2.0, width / 2.0, height / 2.0);
            this.screenItemsControl.LayoutTransform = screenWrapper.Scaling;

            // 選択枠を表示する
            var layer = AdornerLayer.GetAdornerLayer(this.screenItemsControl);
            // GetAdorners returns null when the element has none, so repeated calls add the
            // selection adorner only once.
            if (layer != null && layer.GetAdorners(this.screenItemsControl) == null)
            {
                layer.Add(this.selectionRectAdorner);
            }

            // 中央位置を更新
            Workspace.Instance.CanvasCenter = this.CenterLocation;
        }

        /// <summary>
        /// マウスが右クリックされたときに表示するスプライトのコンテキストメニュー操作可能状態を更新します。
        /// </summary>
        private void UpdateSpriteContextMenu()
        {
            // The menu is attached only when no stroke is running, nothing was canceled and the
            // tool targets sprites; otherwise it is null, so a right-click opens no menu.
            this.screenScrollViewer.ContextMenu = !Workspace.Instance.Toolbox.IsDrawing && !Workspace.Instance.Toolbox.IsCanceled && (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Sprite) > 0 ? this.spriteContextMenu : null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hook first, then lay out; clearing the flag makes the next size change restore the
            // saved scroll position.
            this.HookScreenEvents();
            this.UpdateScreenCanvas();
            this.isViewStateRestored = false;
        }

        private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            e.Handled = this.DropData(false, e);
        }

        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            e.Handled = this.DropData(true, e);
        }

        private void SpriteView_Loaded(object sender, RoutedEventArgs e)
        {
            var view = (FrameworkElement)sender;

            // Each sprite view gets its adorners when it loads; they are not hit-test visible, so
            // mouse input still reaches the scroll viewer handlers. They receive the screen
            // selected at load time.
            var sprite = view.DataContext as ViewModel.Sprite;
            if (sprite == null)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(view);
            if (layer != null)
            {
                layer.Add(new SpriteAdorner(view, sprite.Source, Workspace.Instance.ScreenList.SelectedScreen) { IsHitTestVisible = false });
                layer.Add(new SpriteGhostAdorner(view, Workspace.Instance.ScreenList.SelectedScreen, sprite.Source) { IsHitTestVisible = false });
            }
        }

        private void FrameView_Loaded(object sender, RoutedEventArgs e)
        {
            var view = (FrameworkElement)sender;

            // Same as for sprites: a ghost adorner for each loaded frame view, invisible to hit
            // testing.
            var frame = view.DataContext as ViewModel.AnimationClipFrame;
            if (frame == null)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(view);
            if (layer != null)
            {
                layer.Add(new FrameGhostAdorner(view, Workspace.Instance.ScreenList.SelectedScreen, frame.Source) { IsHitTestVisible = false });
            }
        }

        private void screenScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The margins depend on the viewer's size, so the canvas is laid out again on every
            // size change.
            this.UpdateScreenCanvas();

            if (!this.isViewStateRestored)
            {
                this.RestoreScrollPosition();
                this.isViewStateRestored = true;
            }
        }

        private void screenScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Runs for every scroll, including those from wheel zoom and middle-button panning, so
            // the sub view and CanvasCenter follow the centre pixel.
            var center = this.CenterLocation;
            Workspace.Instance.ScreenSubView.ScrollPosition = VectorHelper.ToPoint(center);
            Workspace.Instance.CanvasCenter = center;
        }

        private void spriteContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Stores the cursor pixel at the moment the menu opens, separately from
            // CursorPosition, which keeps changing afterwards.
            Workspace.Instance.ContextMenuOpenedLocation = Workspace.Instance.Toolbox.CursorPosition;
        }
    }
}
