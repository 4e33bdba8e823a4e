/*
 * Supplies bindable state for a window that creates a new image or edits an existing one, around a
 * model ImageProps it creates itself. IsEditMode chooses between the new-image and edit texts for
 * the window title and the apply button. Title, Size, Palette and CopyPalette read and write the
 * model, converting between WPF Size and Vector2I. LastSize is held here and reset from the
 * model's size whenever the model raises Updated. That handler also re-announces every
 * model-backed property. Palette reads null until PalettePreset is assigned from outside.
 */
namespace PelneVan.Applications.Pxrite.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using PelneVan.Core;
    using PelneVan.Media.Wpf;
    using Model = PelneVan.Applications.Pxrite.Model;

    public class ImageProps : ViewModelBase
    {
        private bool isEditMode;
        /// <summary>
        /// Written only by the Updated handler and the LastSize setter; setting Size leaves it
        /// unchanged.
        /// </summary>
        private Size lastSize;

        private Observer sourceObserver;

        public ImageProps()
        {
            this.Source = new Model.ImageProps();

            this.sourceObserver = new Observer();
            this.sourceObserver.Attach(
                this.Source.Updated,
                (sender, args) =>
                {
                    // lastSize is set before the notifications, so LastSize listeners read the
                    // updated value.
                    this.lastSize = this.Source.Size.ToSize();

                    this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Size"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("LastSize"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Palette"));
                    this.OnPropertyChanged(new PropertyChangedEventArgs("CopyPalette"));
                });
        }

        public bool IsEditMode
        {
            get { return this.isEditMode; }
            set
            {
                if (value == this.isEditMode)
                    return;

                this.isEditMode = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("IsEditMode"));
                // Both texts are computed from isEditMode, so they must be raised together with
                // it.
                this.OnPropertyChanged(new PropertyChangedEventArgs("WindowTitle"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ApplyButtonName"));
            }
        }

        public string WindowTitle
        {
            get { return this.isEditMode ? UITexts.ImageProperties : UITexts.NewImage; }
        }

        public string ApplyButtonName
        {
            get { return this.isEditMode ? UITexts.Apply : UITexts.Create; }
        }

        public Model.ImageProps Source { get; private set; }

        public string Title
        {
            get { return this.Source.Title; }
            set
            {
                // The ordinal comparison is case-sensitive, so "Tree" to "tree" is written and
                // announced.
                if (string.Equals(value, this.Title, StringComparison.Ordinal))
                    return;

                this.Source.Title = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
            }
        }

        public Size Size
        {
            get { return this.Source.Size.ToSize(); }
            set
            {
                // Size compares Width and Height, so only a real change is converted and stored.
                if (value == this.Size)
                    return;

                this.Source.Size = value.ToVector2I();
                this.OnPropertyChanged(new PropertyChangedEventArgs("Size"));
            }
        }

        public Size LastSize
        {
            get
            {
                return this.lastSize;
            }
            set
            {
                if (value == this.lastSize)
                    return;

                this.lastSize = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("LastSize"));
            }
        }

        public ColorPalette Palette
        {
            get
            {
                // Without a preset the model's palette cannot be mapped to a view model, so null
                // is shown.
                if (this.PalettePreset == null)
                    return null;

                return this.PalettePreset.Get(this.Source.Palette);
            }
            set
            {
                if (value == this.Palette)
                    return;

                // A null palette clears the model's palette.
                this.Source.Palette = value != null ? value.Source : null;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Palette"));
            }
        }

        public bool CopyPalette
        {
            get { return this.Source.CopyPalette; }
            set
            {
                if (value == this.CopyPalette)
                    return;

                this.Source.CopyPalette = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("CopyPalette"));
            }
        }

        /// <summary>
        /// This is read from the workspace on each access and never announced by this class.
        /// </summary>
        public SizePreset SizePreset
        {
            get { return Workspace.Instance.ImageSizePreset; }
        }

        /// <summary>
        /// Assigning this raises no change, so Palette bindings do not refresh until something else
        /// announces Palette.
        /// </summary>
        public PalettePreset PalettePreset { get; set; }
    }
}
