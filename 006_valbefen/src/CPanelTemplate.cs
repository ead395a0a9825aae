/*
 * Renders a device's template panel as stacked layers and turns presses on it into sector events.
 * CPanelTemplate is built once by run with a fixed size, a clip, a display canvas for the layers
 * and three transparent click areas: left half, right half and whole area. setTemplate tears down
 * the previous layers and then creates one CPanelTemplateCache for each CTemplateStack of the
 * template item; each cache draws its layer, keeps the object returned by the drawing and redraws
 * whenever the device reports a value or clock change. A press travels from a click area to every
 * cache and then to the template item, carrying sector 1 for the whole area, 2 for the left half
 * and 3 for the right half.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using hs_client_framework;

namespace valbefen
{
  //
  // Die einzelnen Canvas eines Templates
  //
  class CPanelTemplateCache : Canvas
  {
    /// <summary>
    /// Layer description that draws into this canvas and handles presses; it is null after clear,
    /// which the change handlers check.
    /// </summary>
    private CTemplateStack myBluePrint;
    /// <summary>
    /// Whatever the blueprint's draw returned; it is handed back on every press, release, update
    /// and clear.
    /// </summary>
    private Object myData;
    private CDeviceItem myDeviceItem;

    /// <summary>
    /// Cache zeichnen
    /// </summary>
    /// <param name="_bluePrint"></param>
    public void run(CTemplateStack _bluePrint, int _width, int _height, CDeviceItem _deviceItem)
    {
      // Each cache fills the whole template panel from its origin, so all layers overlap in the
      // order they were added.
      this.Width = _width;
      this.Height = _height;
      this.SetValue(Canvas.LeftProperty, (double)0);
      this.SetValue(Canvas.TopProperty, (double)0);

      myBluePrint = _bluePrint;
      myDeviceItem = _deviceItem;
      myData = myBluePrint.draw(this, myDeviceItem);

      // Each value or clock change of the device redraws this layer through update; clear must run
      // before the cache is discarded so that these subscriptions are removed.
      myDeviceItem.registerValueChanged(onValueChanged);
      myDeviceItem.registerUhrChanged(onUhrChanged);
    }

    public void onDown(int _sector)
    {
      // Passes the pressed sector together with the drawing state to the blueprint.
      myBluePrint.onDown(myData, _sector);
    }
    public void onUp()
    {
      myBluePrint.onUp(myData);
    }

    public void onValueChanged()
    {
      if (myBluePrint != null)
      {
        myBluePrint.update(this, myDeviceItem, myData);
      }
    }

    public void onUhrChanged()
    {
      if (myBluePrint != null)
      {
        myBluePrint.update(this, myDeviceItem, myData);
      }
    }

    public void clear()
    {
      try
      {
        // Unsubscribing comes first so no change callback arrives while the blueprint clears its
        // drawing; the fields are then nulled, which turns later onValueChanged or onUhrChanged
        // calls into no-ops.
        myDeviceItem.unregisterValueChanged(onValueChanged);
        myDeviceItem.unregisterUhrChanged(onUhrChanged);
        myBluePrint.clear(myData);
        myBluePrint = null;
        myDeviceItem = null;
        myData = null;
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
  }

  /// <summary>
  /// Container um alle Teile der Templates anzuzeigen
  /// </summary>
  class CPanelTemplate : Canvas
  {
    // Daten
    private CDeviceTemplateData myTemplateData;
    private CTemplatePanelItem myTemplateItem;
    private CDeviceItem myDeviceItem;
    /// <summary>
    /// One cache per layer of the current template item, in stacking order; deleteTemplate empties
    /// it.
    /// </summary>
    private List<CPanelTemplateCache> myTemplateCache;

    // Referenzen
    private Canvas displayCanvas;
    private Canvas leftClickCanvas;
    private Canvas rightClickCanvas;
    private Canvas fullClickCanvas;

    /// <summary>
    /// Shared by all three click areas: any press sets it and the first following release or leave
    /// consumes it, so each press leads to at most one release call.
    /// </summary>
    private bool myIsDown;
    /// <summary>
    /// Time of the latest press; it is passed to onClickUp together with the sector.
    /// </summary>
    private DateTime myDownTime = DateTime.Now;
    private CPanelDeviceLine myDeviceLine;
    public CPanelTemplate()
    {
      myTemplateCache = new List<CPanelTemplateCache>();
    }

    /// <summary>
    /// Template Layout erstellen
    /// </summary>
    /// <param name="_templateData"></param>
    public void run(CDeviceTemplateData _templateData)
    {
      try
      {
        myTemplateData = _templateData;

        this.Width = myTemplateData.myWidth;
        this.Height = myTemplateData.myHeight;
        this.SetValue(Canvas.LeftProperty, (double)myTemplateData.myLeft);
        this.SetValue(Canvas.TopProperty, (double)myTemplateData.myTop);

        // The clip keeps layers drawn larger than the panel from spilling onto neighbouring parts
        // of the row.
        RectangleGeometry clipCanvas = new RectangleGeometry();
        clipCanvas.Rect = new Rect(0, 0, myTemplateData.myWidth, myTemplateData.myHeight);
        this.Clip = clipCanvas;

        displayCanvas = new Canvas();
        displayCanvas.Width = myTemplateData.myWidth;
        displayCanvas.Height = myTemplateData.myHeight;
        displayCanvas.SetValue(Canvas.LeftProperty, (double)0);
        displayCanvas.SetValue(Canvas.TopProperty, (double)0);
        this.Children.Add(displayCanvas);

        leftClickCanvas = new Canvas();
        // Integer division: a width of 101 gives two halves of 50 starting at 0 and 50, so the
        // last pixel column lies only under the full-area canvas.
        leftClickCanvas.Width = myTemplateData.myWidth / 2;
        leftClickCanvas.Height = myTemplateData.myHeight;
        leftClickCanvas.SetValue(Canvas.LeftProperty, (double)0);
        leftClickCanvas.SetValue(Canvas.TopProperty, (double)0);
        // A fully transparent brush, unlike no background at all, keeps the area invisible but
        // hit-testable, so it receives mouse events.
        leftClickCanvas.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        this.Children.Add(leftClickCanvas);

        rightClickCanvas = new Canvas();
        rightClickCanvas.Width = myTemplateData.myWidth / 2;
        rightClickCanvas.Height = myTemplateData.myHeight;
        rightClickCanvas.SetValue(Canvas.LeftProperty, (double)(myTemplateData.myWidth / 2));
        rightClickCanvas.SetValue(Canvas.TopProperty, (double)0);
        rightClickCanvas.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        this.Children.Add(rightClickCanvas);

        fullClickCanvas = new Canvas();
        fullClickCanvas.Width = myTemplateData.myWidth;
        fullClickCanvas.Height = myTemplateData.myHeight;
        fullClickCanvas.SetValue(Canvas.LeftProperty, (double)0);
        fullClickCanvas.SetValue(Canvas.TopProperty, (double)0);
        fullClickCanvas.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        // Added last, the full-area canvas lies on top of both halves; fillTemplate never makes it
        // visible together with them.
        this.Children.Add(fullClickCanvas);

        leftClickCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(leftClickCanvas_MouseLeftButtonDown);
        leftClickCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(leftClickCanvas_MouseLeftButtonUp);
        leftClickCanvas.MouseLeave += new MouseEventHandler(leftClickCanvas_MouseLeave);

        rightClickCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(rightClickCanvas_MouseLeftButtonDown);
        rightClickCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(rightClickCanvas_MouseLeftButtonUp);
        rightClickCanvas.MouseLeave += new MouseEventHandler(rightClickCanvas_MouseLeave);

        fullClickCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(fullClickCanvas_MouseLeftButtonDown);
        fullClickCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(fullClickCanvas_MouseLeftButtonUp);
        fullClickCanvas.MouseLeave += new MouseEventHandler(fullClickCanvas_MouseLeave);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    #region Event Handler

    #region Down

    /// <summary>
    /// Sector 2 is the left half; the layers see the press before the template item does.
    /// </summary>
    public void leftClickCanvas_MouseLeftButtonDown(object sender, MouseEventArgs e)
    {
      try
      {
        myIsDown = true;
        myDownTime = DateTime.Now;
        onDown(2);
        myTemplateItem.onClickDown(myDeviceItem, 2, myDeviceLine);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    /// <summary>
    /// Sector 3 is the right half.
    /// </summary>
    public void rightClickCanvas_MouseLeftButtonDown(object sender, MouseEventArgs e)
    {
      try
      {
        myIsDown = true;
        myDownTime = DateTime.Now;
        onDown(3);
        myTemplateItem.onClickDown(myDeviceItem, 3, myDeviceLine);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    /// <summary>
    /// Sector 1 is the whole area.
    /// </summary>
    public void fullClickCanvas_MouseLeftButtonDown(object sender, MouseEventArgs e)
    {
      try
      {
        myIsDown = true;
        myDownTime = DateTime.Now;
        onDown(1);
        myTemplateItem.onClickDown(myDeviceItem, 1, myDeviceLine);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    #endregion

    #region Leave

    /// <summary>
    /// Leaving the area while pressed counts as a release, so dragging off the panel still ends the
    /// press; the myIsDown check stops a later leave or button-up from reporting a second release.
    /// </summary>
    public void leftClickCanvas_MouseLeave(object sender, EventArgs e)
    {
      try
      {
        if (myIsDown)
        {
          myIsDown = false;
          onUp();
          myTemplateItem.onClickUp(myDeviceItem, 2, myDownTime, myDeviceLine);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    public void rightClickCanvas_MouseLeave(object sender, EventArgs e)
    {
      try
      {
        if (myIsDown)
        {
          myIsDown = false;
          onUp();
          myTemplateItem.onClickUp(myDeviceItem, 3, myDownTime, myDeviceLine);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    public void fullClickCanvas_MouseLeave(object sender, EventArgs e)
    {
      try
      {
        if (myIsDown)
        {
          myIsDown = false;
          onUp();
          myTemplateItem.onClickUp(myDeviceItem, 1, myDownTime, myDeviceLine);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    #endregion

    #region Up

    /// <summary>
    /// Releases only count when a press on this panel came first.
    /// </summary>
    public void leftClickCanvas_MouseLeftButtonUp(object sender, MouseEventArgs e)
    {
      try
      {
        if (myIsDown)
        {
          myIsDown = false;
          onUp();
          myTemplateItem.onClickUp(myDeviceItem, 2, myDownTime, myDeviceLine);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    public void rightClickCanvas_MouseLeftButtonUp(object sender, MouseEventArgs e)
    {
      try
      {
        if (myIsDown)
        {
          myIsDown = false;
          onUp();
          myTemplateItem.onClickUp(myDeviceItem, 3, myDownTime, myDeviceLine);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    public void fullClickCanvas_MouseLeftButtonUp(object sender, MouseEventArgs e)
    {
      try
      {
        if (myIsDown)
        {
          myIsDown = false;
          onUp();
          myTemplateItem.onClickUp(myDeviceItem, 1, myDownTime, myDeviceLine);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    #endregion

    private void onDown(int _sector)
    {
      foreach (var curCache in myTemplateCache)
      {
        curCache.onDown(_sector);
      }
    }
    private void onUp()
    {
      foreach (var curCache in myTemplateCache)
      {
        curCache.onUp();
      }
    }

    #endregion

    #region Methoden

    /// <summary>
    /// Replaces any current content; the device line is kept so that the template item learns which
    /// row a click came from.
    /// </summary>
    public void setTemplate(CTemplatePanelItem _templateItem, CDeviceItem _deviceItem, CPanelDeviceLine _deviceLine)
    {
      this.deleteTemplate();
      myTemplateItem = _templateItem;
      myDeviceItem = _deviceItem;
      myDeviceLine = _deviceLine;
      this.fillTemplate(_deviceItem);
    }

    /// <summary>
    /// Leaves the panel with no layers and all click areas collapsed.
    /// </summary>
    public void clearTemplate()
    {
      this.deleteTemplate();
      myTemplateItem = null;
      myDeviceItem = null;
    }

    #endregion

    #region interne

    private void deleteTemplate()
    {
      try
      {
        // Click areas are collapsed first so an empty panel takes no presses; only fillTemplate
        // shows them again.
        this.rightClickCanvas.Visibility = Visibility.Collapsed;
        this.leftClickCanvas.Visibility = Visibility.Collapsed;
        this.fullClickCanvas.Visibility = Visibility.Collapsed;

        // Each cache unsubscribes from its device here before the list and the display canvas drop
        // it.
        foreach (CPanelTemplateCache item in myTemplateCache)
        {
          item.clear();
        }
        
        myTemplateCache.Clear();

        while (displayCanvas.Children.Count > 0)
        {
          displayCanvas.Children.RemoveAt(0);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    /// <summary>
    /// Werte einlesen und Template füllen
    /// </summary>
    /// <param name="_deviceItem"></param>
    private void fillTemplate(CDeviceItem _deviceItem)
    {
      try
      {
        if (myTemplateItem != null)
        {
          // In system state 2 the click areas stay collapsed from deleteTemplate, so presses go
          // through to the device line, which handles clicks only in that state.
          if (CSystem._item._systemState != 2)
          {
            // myClickType selects the active areas: 1 whole area, 2 left half, 3 right half, 4
            // both halves, any other value none.
            if (myTemplateItem.myClickType == 1)
            {
              rightClickCanvas.Visibility = Visibility.Collapsed;
              leftClickCanvas.Visibility = Visibility.Collapsed;
              fullClickCanvas.Visibility = Visibility.Visible;
            }
            else if (myTemplateItem.myClickType == 2)
            {
              fullClickCanvas.Visibility = Visibility.Collapsed;
              leftClickCanvas.Visibility = Visibility.Visible;
              rightClickCanvas.Visibility = Visibility.Collapsed;
            }
            else if (myTemplateItem.myClickType == 3)
            {
              fullClickCanvas.Visibility = Visibility.Collapsed;
              leftClickCanvas.Visibility = Visibility.Collapsed;
              rightClickCanvas.Visibility = Visibility.Visible;
            }
            else if (myTemplateItem.myClickType == 4)
            {
              fullClickCanvas.Visibility = Visibility.Collapsed;
              leftClickCanvas.Visibility = Visibility.Visible;
              rightClickCanvas.Visibility = Visibility.Visible;
            }
            else
            {
              rightClickCanvas.Visibility = Visibility.Collapsed;
              leftClickCanvas.Visibility = Visibility.Collapsed;
              fullClickCanvas.Visibility = Visibility.Collapsed;
            }
          }

          // Layers are added in myStack order, so later stacks draw over earlier ones; every layer
          // gets the same device item.
          foreach (CTemplateStack curPanel in myTemplateItem.myStack)
          {
            CPanelTemplateCache panelCache = new CPanelTemplateCache();
            displayCanvas.Children.Add(panelCache);
            panelCache.run(curPanel, myTemplateData.myWidth, myTemplateData.myHeight, _deviceItem);
            myTemplateCache.Add(panelCache);
          }
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    #endregion
  }
}
