/*
 * Exposes a palette-properties model's title and background color index for editing, and raises
 * change notifications both when the view sets a value and when the model reports Updated. It
 * creates its own model in the constructor, and Source cannot be replaced from outside.
 */
using System;
using System.ComponentModel;
using PelneVan.Core;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    public class ColorPaletteProps : ViewModelBase
    {
        Observer sourceObserver;

        //========================================================
        //  コンストラクタ。
        //--------------------------------------------------------
        public ColorPaletteProps()
        {
            this.Source = new Model.ColorPaletteProps();
            this.sourceObserver = new Observer();
            // The event does not say which value changed, so both properties are announced again.
            this.sourceObserver.Attach(Source.Updated, (sender, e) =>
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("BackgroundColorIndex"));
            });
        }

        //========================================================
        //  表示対象とするパレット情報を取得、設定する。
        //--------------------------------------------------------
        public Model.ColorPaletteProps Source { get; private set; }

        //--------------------------------------------------------
        //  文書名を取得する。
        //--------------------------------------------------------
        public string Title
        {
            get { return Source.Title; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone counts and is
                // written through.
                if (!string.Equals(value, Title, StringComparison.Ordinal))
                {
                    Source.Title = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                }
            }
        }

        //--------------------------------------------------------
        //  背景色を取得、設定する。
        //--------------------------------------------------------
        public byte BackgroundColorIndex
        {
            get { return Source.BackgroundColorIndex; }
            set
            {
                // The index is a byte, limited to 0–255.
                if (value != Source.BackgroundColorIndex)
                {
                    Source.BackgroundColorIndex = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("BackgroundColorIndex"));
                }
            }
        }
    }
}
