/*
 * Holds the view state of one screen editor pane: the screen shown, the scroll offset and an
 * integer zoom factor. Each setter returns early when the new value equals the current one, so
 * notifications and events fire only on real changes. Scroll and zoom changes raise both a
 * property notification for bound views and a plain event (ScrollPositionChanged, ZoomChanged) for
 * code subscribers, in that order.
 */
using System;
using System.ComponentModel;
using System.Windows;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;
using PelneVan.Applications.Pxrite.Model;
 
namespace PelneVan.Applications.Pxrite.ViewModel
{
  ///=======================================================================
  /// Screen sub-view
  ///=======================================================================
  public class ScreenSubView : ViewModelBase
  {
    #region events
    //======================================================================
    public event EventHandler ScrollPositionChanged;
    public event EventHandler ZoomChanged;
    #endregion
 
    #region initialize
    //------------------------------------------------------------
    public ScreenSubView()
    {
      // The field is set directly so that construction raises no notification. Zoom starts at 1,
      // the lowest value the setter's clamp allows.
      this.zoom = 1;
    }
    #endregion
 
    #region properties
    //======================================================================
    public string ContentId
    {
      // Returns the same fixed string for every instance, so all instances share one content id.
      get { return "8e913001-458c-4b71-92cf-1842460b0c7d"; }
    }
    //------------------------------------------------------------
    public string DocumentTitle
    {
      get
      {
        return UITexts.ScreenSubView;
      }
    }
    //======================================================================
    public Screen Screen
    {
      get { return screen; }
      set
      {
        if (value == this.screen) return;
        this.screen = value;
        OnPropertyChanged(new PropertyChangedEventArgs("Screen"));
      }
    }
    //------------------------------------------------------------
    public Point ScrollPosition
    {
      get { return this.scrollPosition; }
      set
      {
        if (value == this.scrollPosition) return;
        this.scrollPosition = value;
        OnPropertyChanged(new PropertyChangedEventArgs("ScrollPosition"));
        OnScrollPositionChanged(EventArgs.Empty);
      }
    }
    //======================================================================
    public int Zoom
    {
      get { return this.zoom; }
      set
      {
        // Out-of-range values are clamped, not rejected: setting 0 gives 1 and setting 12 gives 8.
        // Because the equality check runs after clamping, setting 12 while already at 8 raises
        // nothing.
        var newValue = MathHelper.Clamp(value, 1, 8);
        if (newValue == this.zoom) return;
        this.zoom = newValue;
        OnPropertyChanged(new PropertyChangedEventArgs("Zoom"));
        // ZoomText is computed from zoom, so its notification has to accompany each zoom change or
        // bound labels go stale.
        OnPropertyChanged(new PropertyChangedEventArgs("ZoomText"));
        OnZoomChanged(EventArgs.Empty);
      }
    }
    //------------------------------------------------------------
    public string ZoomText
    {
      // For zoom 4 this yields "x 4".
      get { return "x " + zoom;}
    }
    #endregion
 
    #region methods
    //======================================================================
    /// <summary>
    /// Raises the ScrollPositionChanged event.
    /// </summary>
    protected virtual void OnScrollPositionChanged(EventArgs e)
    {
      // Copying the delegate to a local first means the null check and the call use the same
      // handler list even if a subscriber is removed in between.
      var eh = this.ScrollPositionChanged;
      if (eh != null)
        eh(this, e);
    }
    //------------------------------------------------------------
    /// <summary>
    /// Raises the ZoomChanged event.
    /// </summary>
    protected virtual void OnZoomChanged(EventArgs e)
    {
      var eh = this.ZoomChanged;
      if (eh != null)
        eh(this, e);
    }
    #endregion
 
    #region fields
    //======================================================================
    private Screen screen;
    private Point scrollPosition;
    private int zoom;
    #endregion
  }
}
