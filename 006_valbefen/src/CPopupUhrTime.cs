/*
 * Shows a singleton popup for entering a time as four digits, HH:MM. onDesignData reads layout and
 * element data, run builds the visuals once, show opens the popup with a callback and a starting
 * value, and hide removes it. Click areas report key codes to onKeyDown. Digits are written at
 * cursor position myPos and move it forward; left and right move the cursor, clear resets
 * everything, and ok or esc hand the digits to the callback. After each digit change the digits
 * are parsed as HH:mm to set the OK area's secondary state, and calcView copies digits and cursor
 * into the display. The calls must come in order: onDesignData, then run, then show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using hs_client_framework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Globalization;

namespace valbefen
{
  public class CPopupUhrTime : Canvas, IPopupBase
  {
    public delegate void dlgOnFinish(Boolean _ok, int[] _val);

    private static CPopupUhrTime myItem = null;

    public static CPopupUhrTime _item
    {
      get
      {
        if (myItem == null)
        {
          myItem = new CPopupUhrTime();
        }
        return myItem;
      }
    }

    private int myTop;
    private int myLeft;
    private int myWidth;
    private int myHeight;
    private String myBgIcon = "";

    private Canvas baseCanvas;
    private CIconVector bgIcon;

    private CPopupClickAreaData clickOkData;
    private CPopupClickArea clickOk;
    private CPopupClickAreaData clickEscData;
    private CPopupClickArea clickEsc;

    private CTextData titleData;
    private CText myTitle;
    private String defaultTitle;

    private CPopupClickAreaData clickLeftData;
    private CPopupClickArea clickLeft;
    private CPopupClickAreaData clickRightData;
    private CPopupClickArea clickRight;

    private CIconVectorData icoDisplayData;
    private CIconVector icoDisplay;

    /// <summary>
    /// Indexed by the digit itself, 0 to 9; entries left null get no click area.
    /// </summary>
    private CPopupClickAreaData[] clickDigitData = new CPopupClickAreaData[10];
    private CPopupClickArea[] clickDigit = new CPopupClickArea[10];

    private CPopupClickAreaData clickClearData;
    private CPopupClickArea clickClear;

    /// <summary>
    /// Indexed by cursor position 0 to 3, one marker per digit.
    /// </summary>
    private CIconVectorData[] icoCursorData = new CIconVectorData[4];
    private CIconVector[] icoCursor = new CIconVector[4];

    /// <summary>
    /// Five text slots; calcView writes indices 0, 1, 3 and 4, so index 2 keeps its design text.
    /// </summary>
    private CTextData[] displayValueData = new CTextData[5];
    private CText[] displayValue = new CText[5];


    private Canvas displayCanvas;

    dlgOnFinish myOnFinish = null;

    /// <summary>
    /// Cursor position 0 to 3, used as an index into aktVal, maxDigit and icoCursor; onLeft,
    /// onRight and setDigit keep it in that range.
    /// </summary>
    int myPos;
    /// <summary>
    /// Hour tens, hour units, minute tens, minute units; show can replace this with the caller's
    /// own array, and then edits go straight into that array.
    /// </summary>
    int[] aktVal = new int[4];
    /// <summary>
    /// Highest digit allowed per position; units accept up to 9, so for example 2,9 passes here and
    /// checkTime has to reject hour 29.
    /// </summary>
    int[] maxDigit = new int[] { 2, 9, 5, 9 };
    /// <summary>
    /// Used only to parse the entered time in checkTime.
    /// </summary>
    IFormatProvider culture = new System.Globalization.CultureInfo("de-DE", true);
    
    public CPopupUhrTime()
    {
    }

    public void onDesignData(XmlReader _xml)
    {
      try
      {
        // A missing or non-numeric size attribute throws here; the catch logs it and the rest of
        // the design data is not read.
        myTop = int.Parse(_xml.GetAttribute("top"));
        myLeft = int.Parse(_xml.GetAttribute("left"));
        myWidth = int.Parse(_xml.GetAttribute("width"));
        myHeight = int.Parse(_xml.GetAttribute("height"));
        myBgIcon = _xml.GetAttribute("ico");

        int _nr = 0;

        if (!_xml.IsEmptyElement)
        {
          String aktElement = _xml.Name;
          while (_xml.Read())
          {
            if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == aktElement)
            {
              break;
            }
            else
            {
              if (_xml.NodeType == XmlNodeType.Element)
              {
                switch (_xml.Name)
                {
                  case "title":
                    defaultTitle = _xml.GetAttribute("text");
                    titleData = new CTextData(_xml);
                    break;
                  case "click_ok":
                    clickOkData = new CPopupClickAreaData(_xml);
                    break;
                  case "click_esc":
                    clickEscData = new CPopupClickAreaData(_xml);
                    break;
                  case "click_left":
                    clickLeftData = new CPopupClickAreaData(_xml);
                    break;
                  case "click_right":
                    clickRightData = new CPopupClickAreaData(_xml);
                    break;
                  case "click_clear":
                    clickClearData = new CPopupClickAreaData(_xml);
                    break;
                  case "ico_display":
                    icoDisplayData = new CIconVectorData(_xml);
                    break;
                  case "click_digit":
                    int _digit = -1;
                    // A digit attribute that is missing, not numeric or outside 0 to 9 is ignored.
                    if (!int.TryParse(_xml.GetAttribute("digit"), out _digit) || _digit < 0 || _digit > 9)
                    {
                      break;
                    }
                    clickDigitData[_digit] = new CPopupClickAreaData(_xml);
                    break;
                  case "ico_cursor":
                    // Positions are 1-based in the XML and stored at pos - 1.
                    if (!int.TryParse(_xml.GetAttribute("pos"), out _nr) || _nr < 1 || _nr > 4 )
                    {
                      break;
                    }
                    icoCursorData[_nr - 1] = new CIconVectorData(_xml);
                    break;
                  case "text_display":
                    if (int.TryParse(_xml.GetAttribute("pos"), out _nr) && _nr >= 1 && _nr <= 5)
                    {
                      displayValueData[_nr - 1] = new CTextData(_xml);
                    }
                    break;
                }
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

    /// <summary>
    /// The popup fills the whole base area with a fully transparent brush, not a null one, so WPF
    /// hit-tests the entire overlay and it catches clicks outside the dialog.
    /// </summary>
    public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
    {
      try
      {
        displayCanvas = _displayCanvas;
        this.Width = _baseWidth;
        this.Height = _baseHeight;

        this.SetValue(Canvas.TopProperty, 0.0);
        this.SetValue(Canvas.LeftProperty, 0.0);
        this.Background = new SolidColorBrush(Color.FromArgb(00, 00, 00, 00));

        baseCanvas = new Canvas();
        baseCanvas.Width = myWidth;
        baseCanvas.Height = myHeight;
        baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
        baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

        bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);

        myTitle = CText.create(titleData, baseCanvas);

        clickOk = CPopupClickArea.create(this, clickOkData, baseCanvas, CPopupClickArea.except_ok);
        clickEsc = CPopupClickArea.create(this, clickEscData, baseCanvas, CPopupClickArea.except_esc);
        for (Int32 i = 0; i <= 9; i++)
        {
          if (clickDigitData[i] != null)
          {
            // Each digit's key code is except_digit plus the digit; onKeyDown subtracts
            // except_digit to get the digit back.
            clickDigit[i] = CPopupClickArea.create(this, clickDigitData[i], baseCanvas, (CPopupClickArea.except_digit + i));
          }
        }

        clickLeft = CPopupClickArea.create(this, clickLeftData, baseCanvas, CPopupClickArea.except_left);
        clickRight = CPopupClickArea.create(this, clickRightData, baseCanvas, CPopupClickArea.except_right);
        clickClear = CPopupClickArea.create(this, clickClearData, baseCanvas, CPopupClickArea.except_clear);

        icoDisplay = CIconVector.create(icoDisplayData, baseCanvas);
        for (Int32 i = 0; i < 4; i++)
        {
          if (icoCursorData[i] != null)
          {
            icoCursor[i] = CIconVector.create(icoCursorData[i], baseCanvas);
          }
        }

        for (Int32 i = 0; i < 5; i++)
        {
          if (displayValueData[i] != null)
          {
            displayValue[i] = CText.create(displayValueData[i], baseCanvas);
          }
        }

        this.Children.Add(baseCanvas);
        this.MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
        this.MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
        this.MouseLeave += new System.Windows.Input.MouseEventHandler(this_MouseLeave);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    /// <summary>
    /// _value must not be null; an array whose length is not 4 keeps the previous digits. The
    /// cursor always starts at the first digit.
    /// </summary>
    public void show(dlgOnFinish _onFinish, int[] _value, String _title)
    {
      try
      {
        myPos = 0;
        myOnFinish = _onFinish;
        if (_value.Length == 4)
        {
          aktVal = _value;
        }

        if (_title != null)
        {
          myTitle._text = _title;
        }
        else
        {
          myTitle._text = defaultTitle;
        }

        checkTime();
        calcView();

        if (displayCanvas != null)
        {
          displayCanvas.Children.Add(this);
          this.Visibility = Visibility.Visible;
        }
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
        // Clearing the callback makes ok or esc presses after hiding do nothing.
        myOnFinish = null;

        this.Visibility = Visibility.Collapsed;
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
      try
      {
        displayValue[0]._text = aktVal[0].ToString();
        displayValue[1]._text = aktVal[1].ToString();
        displayValue[3]._text = aktVal[2].ToString();
        displayValue[4]._text = aktVal[3].ToString();
        for (Int32 i = 0; i < 4; i++)
        {
          // Only the marker at the current position is visible.
          icoCursor[i]._visible = myPos == i;
        }
        // Marks the left and right areas at the ends, where moving further has no effect.
        clickLeft._secState = myPos == 0;
        clickRight._secState = myPos == 3;

      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }
    /// <summary>
    /// Neither ok nor esc closes the popup; the callback has to call hide.
    /// </summary>
    private void onOk()
    {
      if (myOnFinish != null)
      {
        myOnFinish(true, aktVal);
      }
    }
    private void onAbort()
    {
      if (myOnFinish != null)
      {
        myOnFinish(false, aktVal);
      }
    }
    private void onClearAll()
    {
      aktVal[0] = 0;
      aktVal[1] = 0;
      aktVal[2] = 0;
      aktVal[3] = 0;
      myPos = 0;
      calcView();
    }
    private void onLeft()
    {
      if (myPos > 0)
      {
        myPos--;
      }
      calcView();
    }
    private void onRight()
    {
      if (myPos < 3)
      {
        myPos++;
      }
      calcView();
    }
    private void checkTime()
    {
      DateTime _tim = DateTime.MinValue;
      // Example: {1,7,0,5} gives "17:05", which parses, so the OK state is false; {2,5,0,0} gives
      // "25:00", which fails, so the state is true.
      String _str = aktVal[0].ToString() + aktVal[1].ToString() + ":" + aktVal[2].ToString() + aktVal[3].ToString();

      if (DateTime.TryParseExact(_str, "HH:mm", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out _tim))
      {
        clickOk._secState = false;
      }
      else
      {
        clickOk._secState = true;
      }
    }

    /// <summary>
    /// A digit above the bound for the cursor position is ignored and the cursor stays; for
    /// example, 3 at position 0 is ignored. At the last position the cursor does not move, so
    /// further digits overwrite the minute units.
    /// </summary>
    private void setDigit(int _value)
    {
      if (_value <= maxDigit[myPos])
      {
        aktVal[myPos] = _value;
        if (myPos < 3)
        {
          myPos++;
        }
        checkTime();
        calcView();
      }
    }

    /// <summary>
    /// Only primary events act; onKeyUp does nothing.
    /// </summary>
    public void onKeyDown(Int32 _key, Boolean _isPrimary)
    {
      if (_isPrimary)
      {
        switch (_key)
        {
          case CPopupClickArea.except_ok:
            onOk();
            break;
          case CPopupClickArea.except_esc:
            onAbort();
            break;
          case CPopupClickArea.except_left:
            onLeft();
            break;
          case CPopupClickArea.except_right:
            onRight();
            break;
          case CPopupClickArea.except_clear:
            onClearAll();
            break;
          case CPopupClickArea.except_digit:
          case CPopupClickArea.except_digit + 1:
          case CPopupClickArea.except_digit + 2:
          case CPopupClickArea.except_digit + 3:
          case CPopupClickArea.except_digit + 4:
          case CPopupClickArea.except_digit + 5:
          case CPopupClickArea.except_digit + 6:
          case CPopupClickArea.except_digit + 7:
          case CPopupClickArea.except_digit + 8:
          case CPopupClickArea.except_digit + 9:
            setDigit(_key - CPopupClickArea.except_digit);
            break;
        }
      }
    }

    public void onKeyUp(Int32 _key, Boolean _isPrimary)
    {
    }



    /// <summary>
    /// The three mouse handlers are attached in run but do nothing.
    /// </summary>
    public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
    {
    }

    public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
    {
    }

    public void this_MouseLeave(object sender, EventArgs e)
    {
    }
  }
}
