/*
 * Pairs one tool with the keyboard key that selects it and raises change notifications, so a bound
 * list can show and edit the pair. The tool is fixed at construction, while the key and an
 * optional display text can change. Setting the key discards the display text, so a caller that
 * wants a custom label must set KeyText after Key.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Input;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.IO;
using PelneVan.Core;

#endregion

namespace PelneVan.Applications.Pxrite
{
    public class KeyBinding : INotifyPropertyChanged
    {
        private readonly ToolCode toolCode;
        private KeyBindingKey key;
        private string keyText;

        public KeyBinding(ToolCode toolCode, KeyBindingKey key)
        {
            this.toolCode = toolCode;
            this.key = key;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ToolCode ToolCode
        {
            get { return this.toolCode; }
        }

        public string Command
        {
            get
            {
                // Maps each known tool to its localised UI label; any other tool code yields an
                // empty string.
                switch (toolCode)
                {
                case ToolCode.SpritePicker:
                    return UITexts.SpritePicker;
                case ToolCode.Pencil:
                    return UITexts.Pencil;
                case ToolCode.Line:
                    return UITexts.Line;
                case ToolCode.Rectangle:
                    return UITexts.Rectangle;
                case ToolCode.Fill:
                    return UITexts.Fill;
                case ToolCode.RegionRectangle:
                    return UITexts.RegionRectangle;
                case ToolCode.RegionFill:
                    return UITexts.RegionFill;
                case ToolCode.PixelMove:
                    return UITexts.PixelMove;
                default:
                    return string.Empty;
                }
            }
        }

        public KeyBindingKey Key
        {
            get { return this.key; }
            set
            {
                if (value != this.key)
                {
                    this.key = value;
                    // The old label described the previous key, so it is dropped, and KeyText is
                    // announced as changed as well.
                    this.keyText = null;
                    OnPropertyChanged(new PropertyChangedEventArgs("Key"));
                    OnPropertyChanged(new PropertyChangedEventArgs("KeyText"));
                }
            }
        }

        public string KeyText
        {
            get
            {
                if (this.key == KeyBindingKey.None) return null;
                // Digit keys always display as their digit, relying on D0..D9 being consecutive:
                // D3 gives '0' + 3, which is the text "3".
                if (KeyBindingKey.D0 <= this.key && this.key <= KeyBindingKey.D9) return ((char)('0' + ((int)this.key - (int)KeyBindingKey.D0))).ToString();
                // Other keys show the stored text when there is any, otherwise the enum name, such
                // as "Q".
                return string.IsNullOrEmpty(this.keyText) ? this.key.ToString() : this.keyText;
            }
            set
            {
                // The comparison is ordinal, so a change of case alone counts as a change and
                // notifies.
                if (!string.Equals(value, this.keyText, StringComparison.Ordinal))
                {
                    this.keyText = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("KeyText"));
                }
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, e);
        }
    }
}
