/*
 * Shows a confirmation popup with a title, several body lines and an OK and an escape area, and
 * reports the choice through a callback; all callers share one instance through _item.
 * onDesignData reads the layout and must come before run, which builds the visuals; show then
 * attaches the popup to the canvas given to run. The body is split into lines by letting the first
 * two body texts alternately measure 80-character chunks; onSliceComplete records where each
 * measured line ends and, once the text is used up, showPage spreads the slices over all body
 * lines. Key 1 confirms and key 2 aborts, passing true or false to the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using hs_client_framework;
using System.Collections.Generic;

namespace valbefen
{
  public class CPopupConfirm : Canvas, IPopupBase
  {
    #region data from file

    public int myTop; // senkrechte Startposition
    public int myLeft; // waagrechte Startposition
    public int myWidth; // Gesamtbreite der Seite
    public int myHeight; // Gesamthoehe der Seite
    public string myBgIcon = ""; // Standard Hintergrundbild

    #endregion

    #region GUI Objekte

    private Canvas baseCanvas;// Anzeigefläche
    private CIconVector bgIcon;
    private CPopupClickAreaData clickOkData;
    private CPopupClickArea clickOk;
    private CPopupClickAreaData clickEscData;
    private CPopupClickArea clickEsc;

    private CTextData titleData;
    private CText myTitle;

    private List<CTextData> myBodyListData;
    private List<CText> myBodyList;
    private List<int> sliceList;

    #endregion

    #region Referenzen

    private Canvas displayCanvas; // Parent-Canvas

    #endregion

    #region Daten

    private int bodyPos;
    private int bodyCase;
    private String bodyValue;

    #endregion

    #region Event Handler

    private static CPopupConfirm myItem;

    /// <summary>
    /// Created on first access; every later caller gets the same popup.
    /// </summary>
    public static CPopupConfirm _item
    {
      get
      {
        if (myItem == null)
        {
          myItem = new CPopupConfirm();
        }
        return CPopupConfirm.myItem;
      }
    }


    #endregion

    #region Methoden

    public CPopupConfirm()
    {

      #region Daten

      myBodyListData = new List<CTextData>();
      myBodyList = new List<CText>();

      sliceList = new List<int>();

      #endregion
    }

    public void onDesignData(XmlReader _xml)
    {
      try
      {
        // Int32.Parse throws on a missing or non-numeric attribute; the exception is logged and no
        // child elements are read.
        this.myTop = Int32.Parse(_xml.GetAttribute("top"));
        this.myLeft = Int32.Parse(_xml.GetAttribute("left"));
        this.myWidth = Int32.Parse(_xml.GetAttribute("width"));
        this.myHeight = Int32.Parse(_xml.GetAttribute("height"));
        this.myBgIcon = _xml.GetAttribute("ico");

        if (!_xml.IsEmptyElement)
        {
          string myElement = _xml.Name;
          // Reads child elements until this element's own end tag.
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
                case "click_esc":
                  clickEscData = new CPopupClickAreaData(_xml);
                  break;
                // body may repeat; each occurrence adds one display line, in document order.
                case "body":
                  CTextData textline = new CTextData(_xml);
                  myBodyListData.Add(textline);
                  break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        CLog.logError(e.ToString());
      }
    }

    public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
    {
      try
      {
        this.displayCanvas = _displayCanvas;
        this.Width = _baseWidth;
        this.Height = _baseHeight;
        this.SetValue(Canvas.TopProperty, (double)0);
        this.SetValue(Canvas.LeftProperty, (double)0);
        // The transparent but hit-testable background covers the whole base area, so clicks
        // anywhere in it reach the popup rather than what lies beneath.
        this.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        this.baseCanvas = new Canvas();
        this.baseCanvas.Width = this.myWidth;
        this.baseCanvas.Height = this.myHeight;
        this.baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
        this.baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

        this.bgIcon = CIconVector.create(this.myBgIcon, this.myWidth, this.myHeight, this.baseCanvas);
        this.myTitle = CText.create(this.titleData, this.baseCanvas);

        CText text;
        foreach (CTextData td in myBodyListData)
        {
          text = CText.create(td, this.baseCanvas);
          myBodyList.Add(text);
        }

        // The click areas get the numbers 1 and 2, the same values onKeyDown handles.
        this.clickOk = CPopupClickArea.create(this, this.clickOkData, this.baseCanvas, 1);
        this.clickEsc = CPopupClickArea.create(this, this.clickEscData, this.baseCanvas, 2);

        this.Children.Add(this.baseCanvas);

        this.MouseLeftButtonDown += new MouseButtonEventHandler(this_MouseLeftButtonDown);
        this.MouseLeftButtonUp += new MouseButtonEventHandler(this_MouseLeftButtonUp);
        this.MouseLeave += new MouseEventHandler(this_MouseLeave);
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public delegate void dlgOnConfirm(bool _ok);

    private dlgOnConfirm myOnConfirm = null;

    public void show(String _title, String _body, dlgOnConfirm _onConfirm, bool _hasEscape)
    {
      try
      {
        myOnConfirm = _onConfirm;

        if (this.displayCanvas != null)
        {
          // displayCanvas is only set by run, so show does nothing before run.
          displayCanvas.Children.Add(this);

          this.myTitle._text = _title;

          // Zeilenumbruch festlegen
          sliceList.Clear();

          // Only the body is translated; the title is shown as passed. Bodies longer than 1000
          // characters are cut to their first 1000.
          String hVal = CTranslate.translate(_body);
          if(hVal.Length <= 1000)
          {
            bodyValue = hVal;
          }
          else
          {
            bodyValue = hVal.Substring(0, 1000);
          }
          bodyPos = 0; // der Wert auf der Wird noch angezeigt wird
          bodyCase = 0; // Zeiger auf die Zeile welche genau als nächste angezeigt wird

          // sliceList holds the start offset of each line; the first line starts at 0.
          sliceList.Add(0);

          // With fewer than two body lines no measurement starts, so the body text is never set.
          if (this.myBodyList.Count > 1)
          {
            myBodyList[0].setMultilineText(
              bodyValue.Substring(0, Math.Min(80, bodyValue.Length)),
              new CText.DelegateOnLineComplete(onSliceComplete)
            );
          }
          this.Visibility = Visibility.Visible;
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void onSliceComplete(String _text)
    {

      try
      {
        bool finished = true;

        // An empty result means nothing more fits, so slicing ends and the page is shown.
        if (_text.Length > 0)
        {
          // den bereits berechneten Text von der Grundgesamtheit abziehen
          int temp = bodyValue.Substring(bodyPos).IndexOf(_text);
          // Positionszeiger um die vollen wörter erhöhen
          bodyPos += temp + _text.Length;
          // Position merken
          sliceList.Add(bodyPos);

          // Example: for a 150-character body the chunk 0..80 yields 72 characters, so bodyPos is
          // 72 and sliceList is [0, 72]; if the next chunk of 78 characters fits whole, bodyPos
          // becomes 150, sliceList [0, 72, 150] and slicing ends.
          if (bodyPos < bodyValue.Length)
          {
            finished = false;
            // Zeiger auf das andere Element schrauben
            bodyCase = Math.Abs(bodyCase - 1);

            myBodyList[bodyCase].setMultilineText(
              bodyValue.Substring(bodyPos, Math.Min(80, bodyValue.Length - bodyPos)),
              new CText.DelegateOnLineComplete(onSliceComplete)
            );
          }
        }

        if (finished)
        {
          this.showPage();
        }
      }
      catch (Exception e)
      {
        CLog.logError(e.ToString());
      }
    }

    private void showPage()
    {
      try
      {
        // zugehöhrige Zeilen anzeigen
        for (int k = 0; k < myBodyList.Count; k++)
        {
          String temp = "";
          if (k < sliceList.Count - 1)
          {
            temp = bodyValue.Substring(sliceList[k], sliceList[k + 1] - sliceList[k]);
          }

          // A null callback shows the text without starting another measurement.
          myBodyList[k].setMultilineText(temp, null);
        }
      }
      catch (Exception e)
      {
        CLog.logError(e.ToString());
      }
    }

    public void hide()
    {
      try
      {
        this.Visibility = Visibility.Hidden;
        sliceList.Clear();
        // Dropping the callback means a key press after hide reports nothing.
        myOnConfirm = null;

        if (this.displayCanvas != null)
        {
          if (displayCanvas.Children.Contains(this))
          {
            displayCanvas.Children.Remove(this);
          }
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    /// <summary>
    /// OK and abort only call the callback; neither hides the popup.
    /// </summary>
    private void onOk()
    {
      if (myOnConfirm != null)
      {
        myOnConfirm(true);
      }
    }

    private void onAbort()
    {
      if (myOnConfirm != null)
      {
        myOnConfirm(false);
      }
    }

    #endregion

    #region CPopupBase Implementation

    public void onKeyDown(int _key, bool _isPrimary)
    {
      // Only primary key events count.
      if (_isPrimary)
      {
        switch (_key)
        {
          case 1:
            this.onOk();
            break;
          case 2:
            this.onAbort();
            break;
        }
      }
    }

    public void onKeyUp(int _key, bool _isPrimary)
    {
      // nothing to handle
    }

    #endregion

    #region GUI-Event Handler

    public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
    {
    }
    public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
    {
    }

    public void this_MouseLeave(object sender, EventArgs e)
    {
    }

    #endregion
  }
}
