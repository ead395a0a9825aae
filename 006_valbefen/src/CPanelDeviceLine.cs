/*
 * Shows one device row in a list: a background icon, a text, three template panels and a hidden
 * mark icon, all children of this canvas and positioned from the shared row data. The owner
 * constructs the line, calls run once to build the children, and then fills it with setData or
 * empties it with clearData as often as needed. A left click in system state 2 on an active,
 * filled line marks it and then either opens the favourites toolbox or adds the device to
 * favourites, depending on the owning panel.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using hs_client_framework;

namespace valbefen
{
  /// <summary>
  /// Container für eine Utensilienzeile
  /// </summary>
  public class CPanelDeviceLine : Canvas
  {
    // Daten
    private CIconVector myIconBg;
    private int aktLine;
    private CPanelDevices panelDevices;
    private CDeviceRowData rowData;
    private bool myActive = true;
    private CText myText;
    private CIconVector myIconMark;
    private CDeviceItem myDeviceItem;
    private string myDeviceText;

    // Referenzen
    private CPanelTemplate[] panelTemplates;
    public CPanelDeviceLine(CPanelDevices _panelDevices, CDeviceRowData _rowData, int _aktLine)
    {
      panelDevices = _panelDevices;
      rowData = _rowData;
      aktLine = _aktLine;

      // Lines stack vertically in fixed steps: with myTop 10, myOffset 40 and aktLine 2 the line
      // sits at 10 + 2 * 40 = 90.
      int topPos = rowData.myTop + (aktLine * rowData.myOffset);

      this.Width = rowData.myWidth;
      this.Height = rowData.myHeight;
      this.SetValue(Canvas.LeftProperty, (double)rowData.myLeft);
      this.SetValue(Canvas.TopProperty, (double)topPos);

      // Slots 0 and 1 take the template item's first two panels and slot 2 the clock panel; the
      // entries stay null until run fills them, so setData and clearData only work after run.
      panelTemplates = new CPanelTemplate[3]; // links, rechts, utensilien uhr
    }

    public void run()
    {
      try
      {
        myIconBg = CIconVector.create("", rowData.myWidth, rowData.myHeight, this);
        myText = new CText(rowData.txtData);
        myText.run(this);

        for (int i = 0; i < panelTemplates.Length; i++)
        {
          CPanelTemplate panelTemplate = new CPanelTemplate();
          this.Children.Add(panelTemplate);
          panelTemplate.run(rowData.templateData[i]);
          panelTemplates[i] = panelTemplate;
        }

        myIconMark = CIconVector.create(rowData.myIconMarkName, rowData.myWidth, rowData.myHeight, this);
        myIconMark.Visibility = Visibility.Collapsed;

      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }

      // Attached after the try block, so the click handler exists even when building the children
      // failed.
      this.MouseLeftButtonDown += new MouseButtonEventHandler(onMouseLeftButtonDown);
    }

    public void onMouseLeftButtonDown(object sender, MouseEventArgs e)
    {
      try
      {
        // All three conditions must hold; clearData leaves a line inactive and without a device,
        // so emptied lines ignore clicks.
        if (CSystem._item._systemState == 2 && myActive && myDeviceItem != null)
        {
          markLine();

          if (panelDevices._isFavorites)
            CFavorites._item.showToolbox(myDeviceItem);
          else
            myDeviceItem.addToFavorites(myDeviceText);
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void markLine()
    {
      if (myIconMark != null)
        myIconMark.Visibility = Visibility.Visible;
    }

    public void unmarkLine()
    {
      if (myIconMark != null)
        myIconMark.Visibility = Visibility.Collapsed;
    }

    public void setData(bool _isActive, string _text, String _bgIcon, CTemplateItem _templateItem, CDeviceItem _deviceItem)
    {
      try
      {
        // A mark left over from an earlier click is removed before the line takes new content.
        this.unmarkLine();
        myDeviceItem = _deviceItem;
        myDeviceText = _text;

        setState(_isActive);

        if (myActive)
        {
          myText._fontColor = rowData.txtColorActive;
        }
        else
        {
          myText._fontColor = rowData.txtColorInactive;
        }
        myText._text = _text;

        myIconBg._icon = _bgIcon;

        for (int i = 0; i < 2; i++)
        {
          // A null template item clears both slots instead of reading myPanels.
          if (_templateItem != null)
          {
            panelTemplates[i].setTemplate(_templateItem.myPanels[i], _deviceItem, this);
          }
          else
          {
            panelTemplates[i].clearTemplate();
          }
        }

        // The third slot depends on the device rather than on the template item: it shows the
        // shared clock panel only when the device reports _hasUhr.
        if (_deviceItem != null && _deviceItem._hasUhr)
        {
          panelTemplates[2].setTemplate(CTemplates._item._panelUhr, _deviceItem, this);
        }
        else
        {
          panelTemplates[2].clearTemplate();
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void clearData(String _bgIcon)
    {
      try
      {
        this.unmarkLine();
        myDeviceItem = null;
        myDeviceText = null;
        setState(false);
        myText._fontColor = rowData.txtColorInactive;
        myText._text = "";
        myIconBg._icon = _bgIcon;

        // Unlike setData, this clears all three slots, including the clock slot.
        for (int i = 0; i < 3; i++)
        {
          panelTemplates[i].clearTemplate();
        }
      }
      catch (Exception ex)
      {
        CLog.logError(ex.ToString());
      }
    }

    public void setState(bool _isActive)
    {
      myActive = _isActive;
    }
  }
}
