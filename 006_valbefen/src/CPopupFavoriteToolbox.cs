/*
 * Runs a single shared toolbox overlay for the favourites list and routes every action to the
 * CFavorites singleton. onDesignData reads the box layout, a title and five click-area
 * descriptions. run builds them into a box inside a full-display overlay. show asks CFavorites
 * whether up and down moves are possible and then attaches the overlay to the display canvas.
 * Presses come back through onKeyDown as the ids given to the areas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
  /// <summary>
  /// Toolbox over the favourites list for the device CFavorites.showToolbox marked: finish, edit
  /// the name, delete, move up and down. Up and down show their secondary state while the move is
  /// not possible and then do nothing.
  /// </summary>
  public class CPopupFavoriteToolbox : Canvas, IPopupBase
  {
    /// <summary>
    /// These ids are handed to CPopupClickArea.create in run and come back as _key in onKeyDown.
    /// They must stay distinct, or the switch cannot tell the areas apart.
    /// </summary>
    private const int kInputFinish = 1;
    private const int kInputEdit = 2;
    private const int kInputDelete = 3;
    private const int kInputUp = 4;
    private const int kInputDown = 5;

    /// <summary>
    /// There is one instance, created on the first read of _item. onDesignData, run and show all
    /// work on that instance, so the design must be read before run builds from it.
    /// </summary>
    private static CPopupFavoriteToolbox myItem;

    public static CPopupFavoriteToolbox _item
    {
      get
      {
        if (myItem == null)
        {
          myItem = new CPopupFavoriteToolbox();
        }
        return myItem;
      }
    }

    public int myTop;
    public int myLeft;
    public int myWidth;
    public int myHeight;
    public string myBgIcon = "";

    private Canvas displayCanvas;
    private Canvas baseCanvas;
    private CIconVector bgIcon;
    private CTextData titleData;
    private CText myTitle;

    /// <summary>
    /// Each area pairs the description read in onDesignData with the area built from it in run. A
    /// click element missing from the design leaves its data field null.
    /// </summary>
    private CPopupClickAreaData clickOkData;
    private CPopupClickArea clickOk;
    private CPopupClickAreaData clickEditData;
    private CPopupClickArea clickEdit;
    private CPopupClickAreaData clickDeleteData;
    private CPopupClickArea clickDelete;
    private CPopupClickAreaData clickUpData;
    private CPopupClickArea clickUp;
    private CPopupClickAreaData clickDownData;
    private CPopupClickArea clickDown;

    public void onDesignData(XmlReader _xml)
    {
      try
      {
        // A missing or non-numeric attribute throws here. The catch logs it, and no later
        // attribute or child element is read.
        this.myTop = Int32.Parse(_xml.GetAttribute("top"));
        this.myLeft = Int32.Parse(_xml.GetAttribute("left"));
        this.myWidth = Int32.Parse(_xml.GetAttribute("width"));
        this.myHeight = Int32.Parse(_xml.GetAttribute("height"));
        this.myBgIcon = _xml.GetAttribute("ico");

        if (!_xml.IsEmptyElement)
        {
          string myElement = _xml.Name;
          // Reads forward until the end tag of the element the reader started on, so the reader is
          // left there. Child elements with other names are passed over.
          while (_xml.Read())
          {
            if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myElement)
              break;

            if (_xml.NodeType == XmlNodeType.Element)
            {
              switch (_xml.Name)
              {
                case "title":
                  titleData = new CTextData(_xml);
                  break;
                case "click_ok":
                  clickOkData = new CPopupClickAreaData(_xml);
                  break;
                case "click_edit":
                  clickEditData = new CPopupClickAreaData(_xml);
                  break;
                case "click_delete":
                  clickDeleteData = new CPopupClickAreaData(_xml);
                  break;
                case "click_up":
                  clickUpData = new CPopupClickAreaData(_xml);
                  break;
                case "click_down":
                  clickDownData = new CPopupClickAreaData(_xml);
                  break;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
    {
      try
      {
        displayCanvas = _displayCanvas;
        Width = _baseWidth;
        Height = _baseHeight;
        SetValue(Canvas.TopProperty, (double)0);
        SetValue(Canvas.LeftProperty, (double)0);
        // The overlay covers the whole display. A transparent but non-null background still takes
        // hits, so presses outside the box do not reach the controls below.
        Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        baseCanvas = new Canvas();
        baseCanvas.Width = myWidth;
        baseCanvas.Height = myHeight;
        baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
        baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

        bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
        myTitle = CText.create(titleData, baseCanvas);
        clickOk = CPopupClickArea.create(this, clickOkData, baseCanvas, kInputFinish);
        clickEdit = CPopupClickArea.create(this, clickEditData, baseCanvas, kInputEdit);
        clickDelete = CPopupClickArea.create(this, clickDeleteData, baseCanvas, kInputDelete);
        clickUp = CPopupClickArea.create(this, clickUpData, baseCanvas, kInputUp);
        clickDown = CPopupClickArea.create(this, clickDownData, baseCanvas, kInputDown);

        // The box joins the overlay only after all its content exists. The overlay itself reaches
        // the screen only in show.
        Children.Add(baseCanvas);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void show()
    {
      try
      {
        // The up and down states are refreshed before the overlay is attached, so it never appears
        // with stale states. If run never set displayCanvas, the overlay is not attached.
        calcView();
        if (displayCanvas != null && !displayCanvas.Children.Contains(this))
        {
          displayCanvas.Children.Add(this);
        }
        Visibility = Visibility.Visible;
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void hide()
    {
      try
      {
        Visibility = Visibility.Hidden;
        // Because of the Contains check, hiding twice or before show does nothing.
        if (displayCanvas != null && displayCanvas.Children.Contains(this))
        {
          displayCanvas.Children.Remove(this);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    private void calcView()
    {
      // An area is null when run did not build it. Its secondary state is on while CFavorites
      // reports that the move is not possible.
      if (clickUp != null)
        clickUp._secState = !CFavorites._item.onToolboxCanMoveUp();
      if (clickDown != null)
        clickDown._secState = !CFavorites._item.onToolboxCanMoveDown();
    }

    /// <summary>
    /// Only primary presses act, so a greyed up or down area does nothing.
    /// </summary>
    public void onKeyDown(int _key, bool _isPrimary)
    {
      if (!_isPrimary)
        return;
      switch (_key)
      {
        case kInputFinish:
          CFavorites._item.onToolboxFinish();
          break;
        case kInputEdit:
          CFavorites._item.onToolboxEdit();
          break;
        case kInputDelete:
          CFavorites._item.onToolboxDelete();
          break;
        case kInputUp:
          CFavorites._item.onToolboxMoveUp();
          // A move changes the marked favourite's neighbours, so both states are fetched again.
          calcView();
          break;
        case kInputDown:
          CFavorites._item.onToolboxMoveDown();
          calcView();
          break;
      }
    }

    /// <summary>
    /// Releases are ignored; every action happens on the press.
    /// </summary>
    public void onKeyUp(int _key, bool _isPrimary)
    {
    }
  }
}
