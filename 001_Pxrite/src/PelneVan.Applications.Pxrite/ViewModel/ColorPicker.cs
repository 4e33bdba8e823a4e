/*
 * Connects a color picker view to the shared toolbox color, either as a free color or as the
 * palette entry at the toolbox's current color index. The getters read from the toolbox, and any
 * toolbox color or index change announces Color, ColorIndex and ColorIndexText again. In palette
 * edit mode, setting Color also writes the color straight into the palette. DoSetColor then
 * records the change as an undoable operation, merged with the previous one when that one edited
 * the same entry.
 */
using System;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Media.Wpf;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    public class ColorPicker : ViewModelBase
    {
        readonly Observer observer = new Observer();
        PelneVan.Applications.Pxrite.Model.ColorPalette palette;

        //========================================================
        //  コンストラクタ。
        //--------------------------------------------------------
        public ColorPicker()
        {
            // Color and index changes can come from elsewhere in the app, so both refresh this
            // view.
            this.observer.Attach(Workspace.Instance.Toolbox.ColorChanged, (sender, e) => this.NotifyColorChanged());
            this.observer.Attach(Workspace.Instance.Toolbox.ColorIndexChanged, (sender, e) => this.NotifyColorChanged());
            this.BarWidth = 160;
        }

        //--------------------------------------------------------
        //  スライダーバーの描画サイズを取得する。
        //--------------------------------------------------------
        public int BarWidth { get; private set; }

        //--------------------------------------------------------
        //  パレット編集モードかどうかを取得、設定する。
        //--------------------------------------------------------
        public bool IsPaletteEditMode { get; set; }

        //--------------------------------------------------------
        //  現在の編集単位となっているパレットを取得、設定する。
        //--------------------------------------------------------
        public PelneVan.Applications.Pxrite.Model.ColorPalette Palette
        {
            // The palette is written by UpdatePaletteColor and recorded by DoSetColor.
            get { return this.palette; }
            set
            {
                if (value != this.palette)
                {
                    this.palette = value;
                    this.NotifyColorChanged();
                }
            }
        }

        //--------------------------------------------------------
        //  色を取得、設定する。
        //--------------------------------------------------------
        public System.Windows.Media.Color Color
        {
            get
            {
                // Outside edit mode this is the free color; in edit mode it is the toolbox's
                // indexed color.
                if (!this.IsPaletteEditMode)
                {
                    return Workspace.Instance.Toolbox.Color.ToWpfColor();
                }
                return Workspace.Instance.Toolbox.IndexColor.ToWpfColor();
            }
            set
            {
                // Alpha is set to 255 before the comparison and the write, so picked colors are
                // opaque.
                value.A = 255;
                if (value != this.Color)
                {
                    Workspace.Instance.Toolbox.Color = value.ToRgba32();
                    if (this.IsPaletteEditMode)
                    {
                        // The palette entry changes at once, with no history entry; DoSetColor
                        // records it afterward.
                        this.UpdatePaletteColor();
                    }
                    this.NotifyColorChanged();
                }
            }
        }

        //--------------------------------------------------------
        //  色番号を取得、設定する。
        //--------------------------------------------------------
        public byte ColorIndex
        {
            get { return Workspace.Instance.Toolbox.ColorIndex; }
            set { Workspace.Instance.Toolbox.ColorIndex = value; }
        }

        //--------------------------------------------------------
        //  現在の色番号を表現したテキストを取得する。
        //--------------------------------------------------------
        public string ColorIndexText
        {
            get
            {
                if (!this.IsPaletteEditMode)
                {
                    return null;
                }
                // Hex form of the index after "#", using the "X2" format string.
                return "#" + Serializer.Encode(this.ColorIndex, "X2");
            }
        }

        //--------------------------------------------------------
        //  設定すべき色情報を直接指定する。
        //--------------------------------------------------------
        public void DoSetColor(Rgba32Color oldValue)
        {
            // oldValue is the entry's color before the edit; UpdatePaletteColor has already
            // written the new color into the palette.
            if (Workspace.Instance.CurrentProject == null)
            {
                return;
            }

            if (!this.IsPaletteEditMode)
            {
                return;
            }

            if (this.palette == null)
            {
                return;
            }

            // A null result means there is nothing to record.
            var op = PelneVan.Applications.Pxrite.Model.ColorPaletteOperations.SetColor(this.palette, this.ColorIndex, oldValue, Workspace.Instance.Toolbox.Color, DateTime.Now);
            if (op == null)
            {
                return;
            }

            //  タイトルのためだけの処理。
            var prevOp = Workspace.Instance.History.PreviousVisibleOperation as PelneVan.Applications.Pxrite.Model.ColorOperation;
            // If the last visible operation edited the same entry of the same palette, it is
            // undone and its old value carried over, so red→orange then orange→yellow become one
            // step, red→yellow.
            if ((prevOp != null) && (prevOp.Palette == this.palette) && (prevOp.Index == this.ColorIndex))
            {
                Workspace.Instance.History.Undo();
                op.OldValue = prevOp.OldValue;
            }

            Workspace.Instance.History.Execute(UITexts.EditColor, op);
        }

        //========================================================
        //  色に関する通知を行う。
        //--------------------------------------------------------
        void NotifyColorChanged()
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Color"));
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ColorIndex"));
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ColorIndexText"));
        }

        //--------------------------------------------------------
        //  現在設定されているパレット色情報に対して現在設定されている
        //  色情報を複製する。
        //--------------------------------------------------------
        void UpdatePaletteColor()
        {
            var project = Workspace.Instance.CurrentProject;
            if (project == null)
            {
                return;
            }

            // The palette is written only when a project, a focused screen and a focused sprite
            // all exist.
            var screen = project.FocusedScreen;
            if (screen == null)
            {
                return;
            }

            var element = screen.FocusedSprite;
            if (element == null)
            {
                return;
            }

            var target = this.palette;
            if (target == null)
            {
                return;
            }

            // Copies the toolbox color into the palette at the current index.
            target.SetColor(this.ColorIndex, Workspace.Instance.Toolbox.Color);
        }
    }
}
