/*
 * Wraps a model sprite for display, exposing its position, size, z-order, background brush and
 * texture. The constructor connects model, toolbox and texture-cache events through an observer
 * and turns them into property notifications. Background and Texture are built on first read and
 * cached; each invalidation clears the cache and then notifies, so the view reads a freshly built
 * value. While a bitmap or palette tool is drawing on the focused sprite's image, the texture
 * comes from the toolbox's in-progress bitmap and palette, so strokes appear before they are
 * applied to the model.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Media.Wpf;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// スプライトです。
  ///=======================================================================
  public class Sprite : ViewModelBase
  {
    #region 構築/消滅
    //======================================================================
    /// <summary>
    /// インスタンスを生成します。
    /// </summary>
    public Sprite(PelneVan.Applications.Pxrite.Model.Sprite source)
    {
      #region 引数の検証
      // A null source is rejected, because every property and handler reads it without a check.
      if (source == null)
        throw new ArgumentNullException("source");
      #endregion
 
      this.source = source;
      this.observer = new Observer();
      // Width and Height read the model size on each access, so a bitmap resize only needs to
      // notify them.
      this.observer.Attach(this.source.Image.Bitmap.SizeChanged, (x, y) =>
      {
        OnPropertyChanged(new PropertyChangedEventArgs("Width"));
        OnPropertyChanged(new PropertyChangedEventArgs("Height"));
      });
      // The background brush depends on the transparency flag, so a change to that flag discards
      // the cached brush.
      this.observer.Attach(this.source.TransparentBackgroundChanged, (x, y) => InvalidateBackground());
      this.observer.Attach(this.source.LocationChanged, (x, y) =>
      {
        OnPropertyChanged(new PropertyChangedEventArgs("Left"));
        OnPropertyChanged(new PropertyChangedEventArgs("Top"));
      });
      // Tool state and the selected tool decide whether the in-progress drawing bitmap is used, so
      // either change rebuilds the texture.
      this.observer.Attach(Workspace.Instance.Toolbox.StateChanged, (x, y) => InvalidateTexture());
      this.observer.Attach(Workspace.Instance.Toolbox.SelectedToolIndexChanged, (x, y) => InvalidateTexture());
      // A cache update can change palette colours as well as pixels, so both cached values are
      // dropped.
      this.observer.Attach(Workspace.Instance.TextureCache.TextureUpdated, (x, y) =>
      {
        InvalidateBackground();
        InvalidateTexture();
      });
    }
    #endregion
 
    #region プロパティ
    //======================================================================
    /// <summary>
    /// 元スプライトを取得します。
    /// </summary>
    public PelneVan.Applications.Pxrite.Model.Sprite Source
    {
      get { return this.source; }
    }
    //------------------------------------------------------------
    public int Left
    {
      // Read live from the model; the LocationChanged handler raises the Left and Top
      // notifications.
      get { return this.source.Location.X; }
    }
    //------------------------------------------------------------
    public int Top
    {
      get { return this.source.Location.Y; }
    }
    //------------------------------------------------------------
    public int Width
    {
      get { return this.source.Size.X; }
    }
    //------------------------------------------------------------
    public int Height
    {
      get { return this.source.Size.Y; }
    }
    //------------------------------------------------------------
    public int ZIndex
    {
      get { return this.zIndex; }
      set
      {
        // Setting the current value raises nothing.
        if (value != this.zIndex)
        {
          this.zIndex = value;
          OnPropertyChanged(new PropertyChangedEventArgs("ZIndex"));
        }
      }
    }
    //------------------------------------------------------------
    /// <summary>
    /// 背景ブラシを取得します。
    /// </summary>
    public Brush Background
    {
      // MakeBackground can return null (transparent, or no palette); in that case nothing is
      // cached and the brush is rebuilt on the next read.
      get { return this.background ?? (this.background = MakeBackground()); }
    }
    //------------------------------------------------------------
    public ImageSource Texture
    {
      get { return this.texture ?? (this.texture = MakeTexture()); }
    }
    #endregion
 
    #region 非公開メソッド
    //======================================================================
    private void InvalidateBackground()
    {
      // The cache is cleared before notifying so that the read triggered by the notification
      // builds a new brush.
      this.background = null;
      OnPropertyChanged(new PropertyChangedEventArgs("Background"));
    }
    //------------------------------------------------------------
    private void InvalidateTexture()
    {
      this.texture = null;
      OnPropertyChanged(new PropertyChangedEventArgs("Texture"));
    }
    //------------------------------------------------------------
    private Brush MakeBackground()
    {
      #region 透過の場合
      // A transparent background gets no brush at all.
      if (this.source.TransparentBackground)
        return null;
      #endregion
 
      #region パレットが存在しない場合
      // The sprite's own palette takes precedence; the image palette is used only when the sprite
      // has none.
      var p = this.source.Palette ?? this.source.Image.Palette;
      if (p == null)
        return null;
      #endregion
 
      // The brush uses the colour at the palette's background index.
      return new SolidColorBrush(p.GetColor(p.BackgroundColorIndex).ToWpfColor());
    }
    //------------------------------------------------------------
    private ImageSource MakeTexture()
    {
      var dp = GetDrawingBitmapAndPalette();
      // The preview bitmap and palette are used only when every check in
      // GetDrawingBitmapAndPalette passes; otherwise the cache supplies the texture for the model
      // sprite.
      if (dp != null)
        return Workspace.Instance.TextureCache.GetTexture(dp.Item1, dp.Item2);
      return Workspace.Instance.TextureCache.GetTexture(this.source);
    }
    //------------------------------------------------------------
    private Tuple<Bitmap, Model.ColorPalette> GetDrawingBitmapAndPalette()
    {
      #region 描画中でない場合
      // Each check below returns null to fall back to the model texture; the first failing
      // condition decides.
      if (!Workspace.Instance.Toolbox.IsDrawing)
        return null;
      #endregion
 
      #region 描画ツールでない場合
      // The selected tool must target the bitmap, the palette or both; a tool targeting neither
      // gives zero here and falls back.
      if ((Workspace.Instance.Toolbox.SelectedTool.ToolTargets & (ToolTargets.Bitmap | ToolTargets.Palette)) <= 0)
        return null;
      #endregion
 
      #region 描画ビットマップが存在しない場合
      var bitmap = Workspace.Instance.Toolbox.DrawingBitmap;
      if (bitmap == null)
        return null;
      #endregion
 
      #region 描画パレットが存在しない場合
      var palette = Workspace.Instance.Toolbox.DrawingPalette;
      if (palette == null)
        return null;
      #endregion
 
      #region 焦点プロジェクトが存在しない場合
      var project = Workspace.Instance.CurrentProject;
      if (project == null)
        return null;
      #endregion
 
      #region 焦点画面が存在しない場合
      var screen = project.FocusedScreen;
      if (screen == null)
        return null;
      #endregion
 
      #region 焦点スプライトが存在しない場合
      var sprite = screen.FocusedSprite;
      // The test compares images, not sprites, so every sprite that shares the focused sprite's
      // image shows the drawing preview.
      if (sprite == null || sprite.Image != this.source.Image)
        return null;
      #endregion
 
      return Tuple.Create(bitmap, palette);
    }
    #endregion
 
    #region フィールド
    //======================================================================
    private readonly PelneVan.Applications.Pxrite.Model.Sprite source;
    private readonly Observer observer;
    private int zIndex;
    private Brush background;
    private ImageSource texture;
    #endregion
  }
}
