/*
 * Keeps one cell per palette index, created once, and refreshes their colors from the current
 * project's focused palette. Three observers form a chain. The fixed one follows project changes,
 * the project observer follows focused-palette changes, and the palette observer follows color
 * changes. Each level detaches the old subscription before attaching to the new object, then
 * refreshes the level below it. With no project or no palette, every cell becomes transparent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using PelneVan.Core;
using PelneVan.Media.Wpf;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    /// <summary>
    /// プロジェクトの焦点パレットの 256 色を並べた表です。
    /// </summary>
    public class ColorTable : ViewModelBase
    {
        readonly ColorTableCell[] cells;
        readonly Observer observer = new Observer();
        Observer projectObserver;
        Observer paletteObserver;
        PelneVan.Applications.Pxrite.Model.ColorPalette palette;

        public ColorTable()
        {
            // Indices are stored as bytes, so ColorCount must not exceed 256.
            this.cells = Enumerable.Range(0, PelneVan.Applications.Pxrite.Model.ColorPalette.ColorCount).Select(x => new ColorTableCell((byte)x)).ToArray();

            this.observer.Attach(Workspace.Instance.CurrentProjectChanged, (sender, e) => this.HookProjectEvents());
            // Called once directly so that the table is filled before any project change event
            // arrives.
            this.HookProjectEvents();
        }

        public PelneVan.Applications.Pxrite.Model.ColorPalette Palette { get { return this.palette; } }

        public IEnumerable<ColorTableCell> Cells { get { return this.cells; } }

        void HookProjectEvents()
        {
            if (this.projectObserver != null)
            {
                this.projectObserver.DetachAll();
                this.projectObserver = null;
            }

            if (Workspace.Instance.CurrentProject != null)
            {
                this.projectObserver = new Observer();
                this.projectObserver.Attach(Workspace.Instance.CurrentProject.FocusedPaletteChanged, (sender, e) => this.UpdatePalette());
            }

            // UpdatePalette runs even with no project, which clears the palette and the cells.
            this.UpdatePalette();
        }

        void UpdatePalette()
        {
            if (this.paletteObserver != null)
            {
                this.paletteObserver.DetachAll();
                this.paletteObserver = null;
            }

            this.palette = Workspace.Instance.CurrentProject != null ? Workspace.Instance.CurrentProject.FocusedPalette : null;

            if (this.palette != null)
            {
                this.paletteObserver = new Observer();
                this.paletteObserver.Attach(this.palette.ColorChanged, (sender, e) => this.UpdateColors());
            }

            this.UpdateColors();
            // Palette is announced only after the cells have been refreshed.
            this.OnPropertyChanged(new PropertyChangedEventArgs("Palette"));
        }

        void UpdateColors()
        {
            foreach (var cell in this.cells)
            {
                cell.Color = this.palette != null ? this.palette.GetColor(cell.Index).ToWpfColor() : Colors.Transparent;
            }
        }
    }

    /// <summary>
    /// 色表の 1 色です。
    /// </summary>
    public class ColorTableCell : ViewModelBase
    {
        Color color;

        public ColorTableCell(byte index)
        {
            this.Index = index;
        }

        public byte Index { get; private set; }

        public Color Color
        {
            get { return this.color; }
            set
            {
                // Setting an equal color raises no notification, so redrawing an unchanged palette
                // stays quiet.
                if (value != this.color)
                {
                    this.color = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Color"));
                }
            }
        }
    }
}
