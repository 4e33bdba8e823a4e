/*
 * Backs the new-screen and screen-properties dialog. Each editable property reads and writes
 * straight through to one Model.ScreenProps created in the constructor, converting between WPF and
 * model types on the way. When the model raises Updated, LastSize takes the model's current size
 * and every bound property is announced again. IsEditMode switches the window title and the apply
 * button text between creating a screen and editing one.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Media.Wpf;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    // Holds screen property values to edit.
    public class ScreenProps : ViewModelBase
    {
        // Is edit mode?
        private bool isEditMode;

        // Last size.
        private Size lastSize;

        // Observer for the source.
        private Observer sourceObserver;

        // Constructor.
        public ScreenProps()
        {
            // The model is created only here; its setter is private, so this instance stays for
            // the object's whole life.
            this.Source = new Model.ScreenProps();

            // Observers.
            this.sourceObserver = new Observer();
            // This handler is the only place where LastSize follows the model, so edits made
            // through Size leave LastSize unchanged.
            this.sourceObserver.Attach(this.Source.Updated, (sender, args) =>
            {
                // Update the last size.
                this.lastSize = this.Source.Size.ToSize();

                this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("Size"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("LastSize"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("BackgroundColor"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("TransparentBackground"));
            });
        }

        // Gets or sets is edit mode.
        public bool IsEditMode
        {
            get { return this.isEditMode; }
            set
            {
                // An equal value returns early, so the three notifications below fire only on a
                // real switch.
                if (value == this.isEditMode)
                    return;

                this.isEditMode = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("IsEditMode"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("WindowTitle"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ApplyButtonName"));
            }
        }

        // Gets window title.
        public string WindowTitle
        {
            get
            {
                // Not in edit mode gives the new-screen title; edit mode gives the properties
                // title.
                if (!this.isEditMode)
                    return UITexts.NewScreen;

                return UITexts.ScreenProperties;
            }
        }

        // Gets the apply button name.
        public string ApplyButtonName
        {
            get
            {
                // Not in edit mode gives the Create label; edit mode gives the Apply label.
                if (!this.isEditMode)
                    return UITexts.Create;

                return UITexts.Apply;
            }
        }

        // Gets the source.
        public Model.ScreenProps Source
        {
            get; private set;
        }

        // Gets or sets title.
        public string Title
        {
            get { return this.Source.Title; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone still updates the
                // model.
                if (string.Equals(value, this.Title, System.StringComparison.Ordinal))
                    return;

                this.Source.Title = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
            }
        }

        // Gets or sets size.
        public Size Size
        {
            get { return this.Source.Size.ToSize(); }
            set
            {
                // Compares against the model size converted to a WPF Size; the new value is stored
                // back as a Vector2I.
                if (value == this.Size)
                    return;

                // Update source.
                this.Source.Size = value.ToVector2I();

                this.OnPropertyChanged(new PropertyChangedEventArgs("Size"));
            }
        }

        // Gets or sets last size.
        public Size LastSize
        {
            get { return this.lastSize; }
            set
            {
                if (value == this.lastSize)
                    return;

                this.lastSize = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("LastSize"));
            }
        }

        // Gets the background color code.
        public Color BackgroundColor
        {
            get { return this.Source.BackgroundColor.ToWpfColor(); }
            set
            {
                // Compares against the model color converted to WPF, so a value equal to it after
                // conversion writes nothing.
                if (value == this.BackgroundColor)
                    return;

                // Make a 32-bit-RGBA color.
                this.Source.BackgroundColor = value.ToRgba32();

                this.OnPropertyChanged(new PropertyChangedEventArgs("BackgroundColor"));
            }
        }

        // Gets or sets whether to use transparent color in background.
        public bool TransparentBackground
        {
            get { return this.Source.TransparentBackground; }
            set
            {
                if (value == this.TransparentBackground)
                    return;

                this.Source.TransparentBackground = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("TransparentBackground"));
            }
        }

        public SizePreset SizePreset
        {
            // Returns the workspace's preset list, the same for every instance.
            get { return Workspace.Instance.ScreenSizePreset; }
        }
    }
}
