/*
 * Runs the main Pxrite window. The constructor loads user data, size and palette presets and key
 * bindings, then wires commands and starts a new project. Opening, creating, saving and closing
 * projects moves the image, screen and clip serial numbers between the project and user data
 * through SetProject and TakeBackNumbers. Most commands go through the two Bind overloads, which
 * call one delegate for both the CanExecute query and the execution and record operations in the
 * workspace history. Canvases are cached per screen and swapped into canvasHost when the selected
 * screen or the project changes, and plain key presses select tools through the user's key
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.IO;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// Pxrite のメインウィンドウを表現します。ペインを並べ、コマンドを結び付け、ツールの操作を履歴に記録します。
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Both the open and save dialogs use this filter, so only .pxrite files are offered.
        /// </summary>
        private const string ProjectFileFilter = "Pxrite project (*.pxrite)|*.pxrite";

        /// <summary>
        /// observer holds subscriptions for the window's whole life. projectObserver holds only
        /// those tied to the current project and is emptied on every project change.
        /// </summary>
        private readonly Observer observer = new Observer();
        private readonly Observer projectObserver = new Observer();
        /// <summary>
        /// The drawing picker and the palette-edit picker are both handed to the color picker
        /// window. Only the palette one follows the project's focused palette.
        /// </summary>
        private readonly ViewModel.ColorPicker drawingColorPicker;
        private readonly ViewModel.ColorPicker paletteColorPicker;
        private readonly ViewModel.PalettePreset palettePreset;
        /// <summary>
        /// defaultKeyBindings is loaded from its own file and merged into keyBindings. It is also
        /// handed to the key bindings window, while only keyBindings is written back on close.
        /// </summary>
        private readonly KeyBindings defaultKeyBindings = new KeyBindings();
        private readonly KeyBindings keyBindings = new KeyBindings();
        private readonly Model.ImageExportProps exportProps = new Model.ImageExportProps();
        /// <summary>
        /// Keeps one canvas per screen so scroll positions survive switching screens. ShowCanvas
        /// drops entries for screens that left the project, and a project change clears the cache.
        /// </summary>
        private readonly Dictionary<ViewModel.Screen, ScreenCanvasControl> canvases = new Dictionary<ViewModel.Screen, ScreenCanvasControl>();
        /// <summary>
        /// Refreshed on every HistoryChanged event. The history window binds to it as its
        /// DataContext.
        /// </summary>
        private readonly ViewModel.UndoableOperationHistoryViewModel history = new ViewModel.UndoableOperationHistoryViewModel();
        /// <summary>
        /// Snapshot taken by the Copy command and handed to PasteSprites. It stays null until the
        /// first copy.
        /// </summary>
        private Sprite[] copiedSprites;
        /// <summary>
        /// Both tool window fields are null while their window is closed. Their Closed handlers
        /// reset them, so the menu creates a fresh window next time.
        /// </summary>
        private Window colorPickerWindow;
        private Window historyWindow;
        /// <summary>
        /// Null for a project never saved. Save then shows a dialog, and ShowProjectFolder is
        /// disabled.
        /// </summary>
        private string projectPath;

        public MainWindow()
        {
            var workspace = Workspace.Instance;
            var userData = workspace.UserData;

            // ツール名は設定されていないので、キー割り当てと同じ表示名を付ける
            foreach (var tool in workspace.Toolbox.Toolset.Tools)
            {
                // Asks KeyBinding for the command text of the tool code with no key, so the tool's
                // display name matches the name shown in the key bindings.
                tool.Name = new KeyBinding(tool.ToolCode, KeyBindingKey.None).Command;
            }

            // 利用者データとリソースを読み込む
            userData.Load();
            FileHelper.LoadText(userData.ImageSizePresetFileName, reader => workspace.ImageSizePreset.Load(reader));
            FileHelper.LoadText(userData.ScreenSizePresetFileName, reader => workspace.ScreenSizePreset.Load(reader));
            this.palettePreset = new ViewModel.PalettePreset();
            FileHelper.LoadText(userData.PalettePresetFileName, reader => this.palettePreset.Load(reader));
            FileHelper.LoadText(userData.DefaultKeyBindingsFileName, reader => this.defaultKeyBindings.Load(reader));
            FileHelper.LoadText(userData.KeyBindingsFileName, reader => this.keyBindings.Load(reader));
            // The defaults are merged in only after the user's own bindings are loaded.
            this.keyBindings.Append(this.defaultKeyBindings);
            // LastOrDefault leaves the export directory null when the output directory list is
            // empty.
            this.exportProps.OutputDirectory = userData.OutputDirectoryList.Paths.LastOrDefault();

            this.drawingColorPicker = new ViewModel.ColorPicker();
            this.paletteColorPicker = new ViewModel.ColorPicker { IsPaletteEditMode = true };

            // This has to come before Restore, BindCommands and NewProject, because those touch
            // the window, its CommandBindings and canvasHost.
            InitializeComponent();
            userData.MainWindowSettings.Restore(this);
            this.BindCommands();

            // ツールの操作を履歴に記録する
            this.observer.Attach(workspace.Toolbox.OperationCompleted, (sender, e) =>
                workspace.History.Execute(GetLabel(workspace.Toolbox.OperationCode), workspace.Toolbox.Operation));

            // パレット編集の色ピッカーはプロジェクトの焦点パレットを編集する
            this.observer.Attach(workspace.CurrentProjectChanged, (sender, e) =>
            {
                // Clearing first keeps at most one FocusedPaletteChanged subscription, so a
                // replaced project can no longer change the palette picker.
                this.projectObserver.DetachAll();
                var project = workspace.CurrentProject;
                if (project != null)
                {
                    this.projectObserver.Attach(project.FocusedPaletteChanged, (a, b) => this.paletteColorPicker.Palette = project.FocusedPalette);
                }
                // The palette is set here as well, because the subscription above only reacts to
                // later focus changes. It is null when there is no project.
                this.paletteColorPicker.Palette = project != null ? project.FocusedPalette : null;
                // The old project's canvases are dropped before ShowCanvas builds one for the new
                // selection.
                this.canvases.Clear();
                this.ShowCanvas();
            });

            // 画面は 1 つずつのキャンバスに描き、焦点スクリーンのキャンバスを表示する
            workspace.ScreenList.PropertyChanged += (sender, e) =>
            {
                // Only a change of the selected screen swaps the canvas. Other property changes on
                // the screen list are ignored.
                if (e.PropertyName == "SelectedScreen")
                {
                    this.ShowCanvas();
                }
            };

            // 履歴ウィンドウの画面モデルは空の履歴から最後のページを追う
            this.history.Update();
            workspace.History.HistoryChanged += (sender, e) => this.history.Update();

            // This comes last so the CurrentProjectChanged and history handlers above are already
            // attached when the first project is set.
            this.NewProject();
        }

        /// <summary>
        /// メインウィンドウが所有するツールウィンドウを表示します。
        /// </summary>
        public static void ShowToolWindow(Window window)
        {
            // In WPF an owned window stays in front of its owner and is closed along with it.
            window.Owner = Application.Current.MainWindow;
            window.Show();
            // Activate brings a window that is already open to the front when its menu item is
            // clicked again.
            window.Activate();
        }

        #region プロジェクト

        /// <summary>開いているプロジェクトを差し替えます。連番は利用者データと受け渡します。</summary>
        private void SetProject(Project project, string path)
        {
            var userData = Workspace.Instance.UserData;
            // The outgoing project's counters go back to user data first, and the new project then
            // continues from them. For example, if the old project ended at LastImageNumber 5,
            // user data gets 5 and the new project starts at 5.
            this.TakeBackNumbers();
            project.LastImageNumber = userData.LastImageNumber;
            project.LastScreenNumber = userData.LastScreenNumber;
            project.LastClipNumber = userData.LastClipNumber;

            // Setting CurrentProject raises CurrentProjectChanged, which rebuilds the canvas and
            // retargets the palette picker.
            Workspace.Instance.CurrentProject = project;
            this.SetProjectPath(path);
        }

        /// <summary>プロジェクトのファイルの位置を覚え、ウィンドウの題名に示します。</summary>
        private void SetProjectPath(string path)
        {
            this.projectPath = path;
            // For a path ending in cat.pxrite the title becomes "cat.pxrite - Pxrite". With no
            // path it is just "Pxrite".
            this.Title = path == null ? "Pxrite" : Path.GetFileName(path) + " - Pxrite";
        }

        /// <summary>プロジェクトの連番を利用者データへ戻します。</summary>
        private void TakeBackNumbers()
        {
            var project = Workspace.Instance.CurrentProject;
            if (project == null)
            {
                // The first call, from the constructor, has no project yet, so there is nothing to
                // hand back.
                return;
            }

            var userData = Workspace.Instance.UserData;
            userData.LastImageNumber = project.LastImageNumber;
            userData.LastScreenNumber = project.LastScreenNumber;
            userData.LastClipNumber = project.LastClipNumber;
        }

        private void NewProject()
        {
            var project = new Project();
            this.SetProject(project, null);
            // The default screen is created through the history. The unsaved count is then reset,
            // so a fresh project counts as unchanged and ConfirmDiscard does not prompt.
            Workspace.Instance.History.Execute(UITexts.NewProject, project.NewDefaultScreen(DateTime.Now));
            Workspace.Instance.History.ResetUnsavedOperationCount();
        }

        private void OpenProject(string path)
        {
            var document = new XmlProjectDocument();
            try
            {
                // A false result from LoadText returns quietly and leaves the current project in
                // place.
                if (!FileHelper.LoadText(path, reader => document.Load(reader)))
                {
                    return;
                }
            }
            catch (Exception exception)
            {
                // Load errors are shown to the user, and the current project is kept.
                MessageBox.Show(this, exception.Message, AppInfo.Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.SetProject(document.Project, path);
            // The first screen gets focus, or none if the file has no screens.
            document.Project.FocusedScreen = document.Project.Screens.FirstOrDefault();
            // Resetting after the load makes the opened project count as unchanged.
            Workspace.Instance.History.ResetUnsavedOperationCount();
        }

        private bool SaveProject(string path)
        {
            // A null path means Save As or a project never saved. Cancelling the dialog returns
            // false and changes nothing.
            if (path == null)
            {
                var dialog = new SaveFileDialog { Filter = ProjectFileFilter };
                if (dialog.ShowDialog(this) != true)
                {
                    return false;
                }
                path = dialog.FileName;
            }

            var document = new XmlProjectDocument { Project = Workspace.Instance.CurrentProject };
            try
            {
                // An exception from the backup cleanup or the write shows a message and returns
                // false, leaving projectPath and the unsaved count as they were.
                FileHelper.DeleteBackups(path, 2);
                if (!FileHelper.SaveText(path, writer => document.Save(writer)))
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, AppInfo.Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // The path and the unsaved count are updated only after a successful write, so a
            // failed Save As keeps the previous file name.
            Workspace.Instance.History.ResetUnsavedOperationCount();
            this.SetProjectPath(path);
            return true;
        }

        /// <summary>保存していない変更を捨ててよいかを尋ねます。</summary>
        private bool ConfirmDiscard()
        {
            // The dialog appears only when the history counts unsaved operations. Otherwise the
            // method returns true right away.
            return Workspace.Instance.History.UnsavedOperationCount == 0 ||
                MessageBox.Show(this, "The project has unsaved changes. Discard them?", AppInfo.Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Calling base first lets other Closing handlers cancel, and this method then respects
            // that.
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            // Answering No cancels the close, and no settings are saved.
            if (!this.ConfirmDiscard())
            {
                e.Cancel = true;
                return;
            }

            var userData = Workspace.Instance.UserData;
            userData.MainWindowSettings.Save(this);
            // Tool windows still open save their placement here. Windows closed earlier already
            // saved theirs in their own Closing handlers.
            if (this.colorPickerWindow != null)
            {
                userData.ColorPickerWindowSettings.Save(this.colorPickerWindow);
            }
            if (this.historyWindow != null)
            {
                userData.HistoryWindowSettings.Save(this.historyWindow);
            }
            // The counters go back into user data before userData.Save, so numbering continues
            // next session.
            this.TakeBackNumbers();
            userData.Save();

            // The user's key bindings file is rewritten only when the bindings changed.
            if (this.keyBindings.Modified)
            {
                FileHelper.DeleteBackups(userData.KeyBindingsFileName, 2);
                FileHelper.SaveText(userData.KeyBindingsFileName, writer => this.keyBindings.Save(writer));
            }
        }
        #endregion

        #region コマンド

        private void BindCommands()
        {
            // Commands that return true are always enabled. The action runs only when execute is
            // true, never during the CanExecute query.
            this.Bind(Commands.NewProject, execute =>
            {
                if (execute && this.ConfirmDiscard())
                {
                    this.NewProject();
                }
                return true;
            });
            this.Bind(ApplicationCommands.Open, execute =>
            {
                if (execute && this.ConfirmDiscard())
                {
                    var dialog = new OpenFileDialog { Filter = ProjectFileFilter };
                    if (dialog.ShowDialog(this) == true)
                    {
                        this.OpenProject(dialog.FileName);
                    }
                }
                return true;
            });
            this.Bind(ApplicationCommands.Save, execute =>
            {
                if (execute)
                {
                    // When projectPath is still null, SaveProject shows the Save As dialog.
                    this.SaveProject(this.projectPath);
                }
                return true;
            });
            this.Bind(ApplicationCommands.SaveAs, execute =>
            {
                if (execute)
                {
                    this.SaveProject(null);
                }
                return true;
            });
            this.Bind(ApplicationCommands.Undo, execute =>
            {
                if (execute)
                {
                    Workspace.Instance.History.Undo();
                }
                // The result also serves as CanExecute, so Undo is enabled exactly when the
                // history can undo.
                return Workspace.Instance.History.CanUndo;
            });
            this.Bind(ApplicationCommands.Redo, execute =>
            {
                if (execute)
                {
                    Workspace.Instance.History.Redo();
                }
                return Workspace.Instance.History.CanRedo;
            });
            this.Bind(Commands.ShowProjectFolder, execute =>
            {
                if (execute)
                {
                    // This runs only when projectPath is set, as the return value below enables
                    // the command only then.
                    Shell.Execute(Path.GetDirectoryName(this.projectPath));
                }
                return this.projectPath != null;
            });
            this.Bind(Commands.ShowUserDataFolder, execute =>
            {
                if (execute)
                {
                    // CreateDirectory makes sure the folder exists and returns its full path
                    // whether or not it existed before.
                    Shell.Execute(Directory.CreateDirectory(Workspace.Instance.UserData.DataDirectory).FullName);
                }
                return true;
            });

            // These handlers already have the bool(bool) shape the first Bind overload expects.
            this.Bind(Commands.DeselectRegion, RegionCommands.Deselect);
            this.Bind(Commands.InvertRegion, RegionCommands.Invert);
            this.Bind(Commands.CropRegion, RegionCommands.Crop);
            this.Bind(Commands.FlipImagesHorizontal, ScreenCommands.FlipImagesHorizontal);
            this.Bind(Commands.FlipImagesVertical, ScreenCommands.FlipImagesVertical);
            this.Bind(Commands.RotateImagesClockwise, ScreenCommands.RotateImagesClockwise);
            this.Bind(Commands.RotateImagesCounterclockwise, ScreenCommands.RotateImagesCounterclockwise);
            this.Bind(Commands.CombineImages, ScreenCommands.CombineImages);

            // With the label overload, a command is disabled whenever its delegate returns a null
            // operation, for example when nothing is focused or selected.
            this.Bind(Commands.DeleteScreen, UITexts.DeleteScreen, p => p.DeleteScreen(DateTime.Now, p.FocusedScreen));
            this.Bind(Commands.DeleteImage, UITexts.DeleteImage, p => p.DeleteImage(DateTime.Now, p.FocusedImage));
            this.Bind(Commands.DeletePalette, UITexts.DeletePalette, p => p.DeletePalette(DateTime.Now, p.FocusedPalette));
            this.Bind(Commands.DuplicateSprite, UITexts.DuplicateSprite, p => p.DuplicateSelectedSprites(DateTime.Now));
            this.Bind(Commands.DuplicateImage, UITexts.DuplicateImage, p => p.DuplicateSelectedImages(DateTime.Now));
            this.Bind(Commands.DeleteSprite, UITexts.DeleteSprite, p => p.DeleteSelectedSprites(DateTime.Now));
            this.Bind(Commands.SpriteSetBackgroundToTransparent, UITexts.SetTransparentBackground, p => p.SetTransparentBackground(DateTime.Now, true));
            this.Bind(Commands.SpriteSetBackgroundToOpaque, UITexts.SetOpaqueBackground, p => p.SetTransparentBackground(DateTime.Now, false));
            // The +1 and -1 arguments move the selected or focused sprites one step up or down.
            // Without a focused screen the delegate returns null, so the command is disabled.
            this.Bind(Commands.BringForward, UITexts.BringForward, p => p.FocusedScreen == null ? null : ScreenOperations.MoveZOrder(p.FocusedScreen, p.FocusedScreen.SelectedOrFocusedSprites, 1, DateTime.Now));
            this.Bind(Commands.SendBackward, UITexts.SendBackward, p => p.FocusedScreen == null ? null : ScreenOperations.MoveZOrder(p.FocusedScreen, p.FocusedScreen.SelectedOrFocusedSprites, -1, DateTime.Now));
            this.Bind(Commands.RemoveUnusedColors, UITexts.RemoveUnusedColors, p => ColorPaletteOperations.RemoveUnusedColors(p, p.FocusedPalette, DateTime.Now));
            // Builds a clip covering the focused sprite's rectangle, its location plus its size.
            this.Bind(Commands.CreateClip, execute => this.CreateClip(execute, p =>
            {
                var sprite = this.FocusedSprite;
                return sprite == null ? null : AnimationClipOperations.CreateClip(p, new Rect2I(sprite.Location, sprite.Size));
            }));
            // Builds a clip from the selected or focused sprites of the focused screen.
            this.Bind(Commands.CreateClipFromSprites, execute => this.CreateClip(execute, p =>
                p.FocusedScreen == null ? null : AnimationClipOperations.CreateClip(p, p.FocusedScreen.SelectedOrFocusedSprites)));
            this.Bind(Commands.PasteBmp, execute =>
            {
                if (execute)
                {
                    try
                    {
                        // Clipboard failures that surface as COMException are ignored, so a failed
                        // paste simply does nothing.
                        var source = Clipboard.GetImage();
                        var image = source == null ? null : BitmapHelper.Convert(source);
                        if (image != null)
                        {
                            // False places the pasted image at the canvas center.
                            SetNewSpriteLocation(Workspace.Instance.CurrentProject, false);
                            Workspace.Instance.History.Execute(UITexts.PasteImage, Workspace.Instance.CurrentProject.ImportImages(DateTime.Now, new[] { image }));
                        }
                    }
                    catch (COMException)
                    {
                    }
                }
                // Paste is enabled only with an open project and an image on the clipboard.
                return Workspace.Instance.CurrentProject != null && Clipboard.ContainsImage();
            });
            this.Bind(Commands.CopySpriteBmp, execute =>
            {
                var sprite = this.FocusedSprite;
                // The bitmap is built only when executing, so the CanExecute query does no
                // conversion.
                var bitmap = execute && sprite != null ? BitmapHelper.ToBmp(sprite) : null;
                if (bitmap != null)
                {
                    try
                    {
                        Clipboard.SetImage(bitmap);
                    }
                    catch (COMException)
                    {
                    }
                }
                return sprite != null;
            });

            this.Bind(ApplicationCommands.Copy, execute =>
            {
                if (execute)
                {
                    // ToArray takes a snapshot, so later selection changes do not alter what gets
                    // pasted.
                    this.copiedSprites = this.FocusedScreen.SelectedOrFocusedSprites.ToArray();
                }
                return this.FocusedScreen != null && this.FocusedScreen.SelectedOrFocusedSprites.Any();
            });
            // Paste is bound directly instead of through Bind, because it reads e.Parameter. The
            // value "ContextMenu" places the sprites where the menu opened.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,
                (sender, e) =>
                {
                    var project = Workspace.Instance.CurrentProject;
                    SetNewSpriteLocation(project, "ContextMenu".Equals(e.Parameter));
                    Workspace.Instance.History.Execute(UITexts.PasteSprites, project.PasteSprites(DateTime.Now, this.copiedSprites));
                },
                (sender, e) => e.CanExecute = Workspace.Instance.CurrentProject.PasteSprites(DateTime.Now, this.copiedSprites) != null));

            this.Bind(Commands.ShowNewScreenProps, execute =>
            {
                if (execute)
                {
                    // False opens the screen window to create a new screen rather than edit the
                    // focused one.
                    this.ShowScreenWindow(false);
                }
                return true;
            });
            this.Bind(Commands.ShowScreenProps, execute =>
            {
                if (execute)
                {
                    this.ShowScreenWindow(true);
                }
                return this.FocusedScreen != null;
            });
            this.Bind(Commands.ShowColorPaletteProps, execute =>
            {
                var palette = Workspace.Instance.CurrentProject == null ? null : Workspace.Instance.CurrentProject.FocusedPalette;
                if (execute && palette != null)
                {
                    var props = new ViewModel.ColorPaletteProps();
                    props.Source.Palette = palette;
                    // The dialog is modal, so the palette stays bound to props until the window
                    // closes.
                    new ColorPalettePropsWindow { DataContext = props, Owner = this }.ShowDialog();
                }
                return palette != null;
            });
            // Also bound directly to read e.Parameter, so a new image started from the context
            // menu is placed at the cursor.
            this.CommandBindings.Add(new CommandBinding(Commands.ShowNewImageProps,
                (sender, e) => this.ShowImageWindow(null, "ContextMenu".Equals(e.Parameter)),
                (sender, e) => e.CanExecute = this.FocusedScreen != null));
            this.Bind(Commands.ShowImageProps, execute =>
            {
                var image = Workspace.Instance.CurrentProject == null ? null : Workspace.Instance.CurrentProject.FocusedImage;
                if (execute && image != null)
                {
                    this.ShowImageWindow(image, false);
                }
                return image != null;
            });
            this.Bind(Commands.ShowSpriteImageProps, execute =>
            {
                var sprite = this.FocusedSprite;
                if (execute && sprite != null)
                {
                    this.ShowImageWindow(sprite.Image, false);
                }
                return sprite != null;
            });
            this.Bind(Commands.ShowImageExportWindow, execute =>
            {
                if (execute)
                {
                    // The export view model starts from the shared exportProps and offers the
                    // remembered output directories.
                    var props = new ViewModel.ImageExportProps(this.exportProps) { OutputDirectoryList = Workspace.Instance.UserData.OutputDirectoryList.Paths };
                    new ImageExportWindow { DataContext = props, Owner = this }.ShowDialog();
                }
                return this.FocusedScreen != null;
            });
        }

        /// <summary>bool X(bool execute) の形の処理をコマンドに結び付けます。</summary>
        private void Bind(ICommand command, Func<bool, bool> action)
        {
            // One delegate serves both handlers: false during the CanExecute query and true on
            // execution. Any side effect must therefore sit behind the execute flag.
            this.CommandBindings.Add(new CommandBinding(command,
                (sender, e) => action(true),
                (sender, e) => e.CanExecute = action(false)));
        }

        /// <summary>プロジェクトの操作を作ってコマンドに結び付け、実行時には履歴に記録します。</summary>
        private void Bind(ICommand command, string label, Func<Project, UndoableOperation> operation)
        {
            // The operation is built on every CanExecute query too, and it is discarded unless the
            // command is executing.
            this.Bind(command, execute =>
            {
                var project = Workspace.Instance.CurrentProject;
                // Without a project the operation is null, so the command is disabled.
                var op = project == null ? null : operation(project);
                if (op == null)
                {
                    return false;
                }
                if (execute)
                {
                    Workspace.Instance.History.Execute(label, op);
                }
                return true;
            });
        }

        /// <summary>クリップを作って焦点スクリーンに加えます。</summary>
        private bool CreateClip(bool execute, Func<Project, AnimationClip> create)
        {
            var project = Workspace.Instance.CurrentProject;
            var clip = project == null ? null : create(project);
            // InsertClip returning null disables the command just like a failed create.
            var op = clip == null ? null : project.InsertClip(DateTime.Now, clip);
            if (op == null)
            {
                return false;
            }
            if (execute)
            {
                // The title uses the counter before the increment below. With LastClipNumber 3 the
                // clip is titled "Clip 3" and the counter becomes 4.
                clip.Info.Title = "Clip " + project.LastClipNumber;
                Workspace.Instance.History.Execute(UITexts.CreateClip, op);
                ++project.LastClipNumber;//作成成功時だけクリップ名連番を更新する
            }
            return true;
        }

        private Screen FocusedScreen
        {
            get { return Workspace.Instance.CurrentProject == null ? null : Workspace.Instance.CurrentProject.FocusedScreen; }
        }

        private Sprite FocusedSprite
        {
            get { return this.FocusedScreen == null ? null : this.FocusedScreen.FocusedSprite; }
        }

        /// <summary>
        /// Maps a tool operation code to its history label.
        /// </summary>
        private static string GetLabel(ToolOperationCode code)
        {
            switch (code)
            {
            case ToolOperationCode.Pencil: return UITexts.Pencil;
            case ToolOperationCode.Line: return UITexts.Line;
            case ToolOperationCode.Rectangle: return UITexts.Rectangle;
            case ToolOperationCode.Fill: return UITexts.Fill;
            case ToolOperationCode.MovePixels: return UITexts.MovePixels;
            case ToolOperationCode.AddRegion: return UITexts.AddRegion;
            case ToolOperationCode.RemoveRegion: return UITexts.RemoveRegion;
            case ToolOperationCode.IntersectRegion: return UITexts.IntersectRegion;
            case ToolOperationCode.MoveSprites: return UITexts.MoveSprites;
            case ToolOperationCode.MoveFrames: return UITexts.MoveFrames;
            default: return UITexts.None;
            }
        }
        #endregion

        #region ウィンドウ

        /// <summary>焦点スクリーンのキャンバスを表示します。キャンバスはスクリーンごとに作って表示位置を保ちます。</summary>
        private void ShowCanvas()
        {
            // The outgoing canvas saves its scroll position so that switching back restores it.
            var current = this.canvasHost.Content as ScreenCanvasControl;
            if (current != null)
            {
                current.SaveScrollPosition();
            }

            var project = Workspace.Instance.CurrentProject;
            // ToArray copies the keys first, because the dictionary can't change while it is
            // enumerated. With no project every entry is removed.
            foreach (var removed in this.canvases.Keys.Where(x => project == null || !project.Screens.Contains(x.Source)).ToArray())
            {
                this.canvases.Remove(removed);
            }

            var screen = Workspace.Instance.ScreenList.SelectedScreen;
            ScreenCanvasControl canvas = null;
            // Canvases are created on first selection. With no selected screen, canvasHost is left
            // empty.
            if (screen != null && !this.canvases.TryGetValue(screen, out canvas))
            {
                canvas = new ScreenCanvasControl { DataContext = screen };
                this.canvases.Add(screen, canvas);
            }
            this.canvasHost.Content = canvas;
        }

        /// <summary>
        /// Edit mode binds the focused screen itself. New mode copies the focused screen's settings
        /// as defaults and proposes a title from LastScreenNumber, for example "Screen 2" when the
        /// counter is 2.
        /// </summary>
        private void ShowScreenWindow(bool isEditMode)
        {
            var project = Workspace.Instance.CurrentProject;
            var props = new ViewModel.ScreenProps { IsEditMode = isEditMode };
            if (isEditMode)
            {
                props.Source.Screen = this.FocusedScreen;
            }
            else
            {
                if (this.FocusedScreen != null)
                {
                    props.Source.GetFrom(this.FocusedScreen);
                }
                props.Title = "Screen " + project.LastScreenNumber;
            }
            new ScreenWindow { DataContext = props, Owner = this }.ShowDialog();
        }

        /// <summary>
        /// A null image opens the window in create mode: settings are copied from the focused
        /// image, the title comes from LastImageNumber, and the placement of the new sprite is
        /// decided here.
        /// </summary>
        private void ShowImageWindow(Model.Image image, bool atCursor)
        {
            var project = Workspace.Instance.CurrentProject;
            var props = new ViewModel.ImageProps { IsEditMode = image != null, PalettePreset = this.palettePreset };
            if (image != null)
            {
                props.Source.Image = image;
            }
            else
            {
                if (project.FocusedImage != null)
                {
                    props.Source.GetFrom(project.FocusedImage);
                }
                props.Title = "Image " + project.LastImageNumber;
                SetNewSpriteLocation(project, atCursor);
            }
            new ImageWindow { DataContext = props, Owner = this }.ShowDialog();
        }

        /// <summary>新しいスプライトを置く位置を、コンテキストメニューから始めたときはメニューを開いた位置に、それ以外はキャンバスの中心にします。</summary>
        private static void SetNewSpriteLocation(Project project, bool atCursor)
        {
            // The menu position is used only when atCursor is true and a position was recorded.
            // Otherwise the canvas center is used.
            project.NewSpriteLocation = atCursor && Workspace.Instance.ContextMenuOpenedLocation != null
                ? Workspace.Instance.ContextMenuOpenedLocation.Value
                : Workspace.Instance.CanvasCenter;
        }

        private void colorPickerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.colorPickerWindow == null)
            {
                // Only one color picker window exists at a time. Both pickers are shared with it,
                // so its edits reach this window's state.
                this.colorPickerWindow = new ColorPickerWindow(this.drawingColorPicker, this.paletteColorPicker);
                Workspace.Instance.UserData.ColorPickerWindowSettings.Restore(this.colorPickerWindow);
                // Placement is saved on Closing while the window still exists. Closed then clears
                // the field so the next click creates a new window.
                this.colorPickerWindow.Closing += (a, b) => Workspace.Instance.UserData.ColorPickerWindowSettings.Save(this.colorPickerWindow);
                this.colorPickerWindow.Closed += (a, b) => this.colorPickerWindow = null;
            }
            ShowToolWindow(this.colorPickerWindow);
        }

        private void historyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.historyWindow == null)
            {
                this.historyWindow = new HistoryWindow { DataContext = this.history };
                Workspace.Instance.UserData.HistoryWindowSettings.Restore(this.historyWindow);
                this.historyWindow.Closing += (a, b) => Workspace.Instance.UserData.HistoryWindowSettings.Save(this.historyWindow);
                this.historyWindow.Closed += (a, b) => this.historyWindow = null;
            }
            ShowToolWindow(this.historyWindow);
        }

        private void keyBindingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The modal window edits keyBindings in place, which is what OnClosing later checks
            // through Modified.
            new KeyBindingsWindow { DataContext = this.keyBindings, DefaultKeyBindings = this.defaultKeyBindings, Owner = this }.ShowDialog();
        }

        /// <summary>割り当てられたキーでツールを切り替えます。文字の入力中と修飾キーとの組み合わせは除きます。</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Tool switching is skipped when the key was already handled, while text is being
            // typed, when Ctrl or Alt is held, or while a drawing is in progress.
            if (e.Handled || Keyboard.FocusedElement is TextBoxBase || (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) != 0 ||
                Workspace.Instance.Toolbox.IsDrawing)
            {
                return;
            }

            // Keys with no KeyBindingKey equivalent convert to None and are ignored.
            var key = KeyBindings.Convert(e.Key);
            if (key == KeyBindingKey.None)
            {
                return;
            }

            var toolCode = this.keyBindings.GetToolCode(key);
            // If no tool has the bound code, the selected tool stays as it is and the key is left
            // unhandled.
            var tool = Workspace.Instance.Toolbox.Toolset.Tools.FirstOrDefault(x => x.ToolCode == toolCode);
            if (tool != null)
            {
                Workspace.Instance.Toolbox.SelectedTool = tool;
                // Marking the key handled only after a switch lets every other key continue
                // through normal routing.
                e.Handled = true;
            }
        }
        #endregion
    }
}
