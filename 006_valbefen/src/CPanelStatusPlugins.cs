/*
 * Builds a smaller variant of the header bar with a background, a panel icon, a title, an inactive
 * info button and a separator line. onDesignData has to run first to store the layout and element
 * descriptions, and run then creates the controls and sets the title to "Plugins". After that,
 * other code changes the title, the info button state and the visibility.
 */
using System;
using System.Windows.Controls;
using hs_client_framework;
using System.Xml;
using System.Windows;

namespace valbefen {
  public class CPanelStatusPlugins : Canvas {
    #region singleton

    /// <summary>
    /// Created lazily on first access to _item and shared from then on.
    /// </summary>
    static CPanelStatusPlugins myItem = null;

    public static CPanelStatusPlugins _item {
      get {
        if (myItem == null) {
          myItem = new CPanelStatusPlugins();
        }
        return myItem;
      }
    }
    #endregion

    private int myLeft;
    private int myTop;
    private int myWidth;
    private int myHeight;

    /// <summary>
    /// Null when ico_bg is absent, and run then skips the background.
    /// </summary>
    private string myIcoBgName;
    private CIconVector myIcoBg;
    private CIconVector icoPanel;
    private CIconVectorData icoPanelData;
    private CTextData txtTitelData;
    private CText txtTitel;
    private CButtonData btnInfoData;
    private CButton btnInfo;

    private int hLineLeft;
    private int hLineTop;
    private int hLineWidth;
    private int hLineHeight;
    private string hLineIcoBgName = "";

    #region CPanel implementation
    /// <summary>
    /// Parses the layout the same way as the status bar, but reads only txt_titel, line_hor,
    /// ico_panel and btn_info and skips other children. A missing or non-numeric size attribute
    /// throws to the caller.
    /// </summary>
    public void onDesignData(XmlReader _xml) {
      this.myLeft = Int32.Parse(_xml.GetAttribute("left"));
      this.myTop = Int32.Parse(_xml.GetAttribute("top"));
      this.myWidth = Int32.Parse(_xml.GetAttribute("width"));
      this.myHeight = Int32.Parse(_xml.GetAttribute("height"));
      this.myIcoBgName = _xml.GetAttribute("ico_bg");
      this.Width = this.myWidth;
      this.Height = this.myHeight;
      this.SetValue(Canvas.LeftProperty, (double)this.myLeft);
      this.SetValue(Canvas.TopProperty, (double)this.myTop);

      if (!_xml.IsEmptyElement) {
        string myName = _xml.Name;
        while (_xml.Read()) {
          if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) {
            break;
          }
          if (_xml.NodeType == XmlNodeType.Element) {
            switch (_xml.Name) {
              case "txt_titel":
                txtTitelData = new CTextData(_xml);
                break;
              case "line_hor":
                this.hLineTop = Int32.Parse(_xml.GetAttribute("top"));
                this.hLineLeft = Int32.Parse(_xml.GetAttribute("left"));
                this.hLineWidth = Int32.Parse(_xml.GetAttribute("width"));
                this.hLineHeight = Int32.Parse(_xml.GetAttribute("height"));
                this.hLineIcoBgName = _xml.GetAttribute("ico_bg");
                break;
              case "ico_panel":
                icoPanelData = new CIconVectorData(_xml);
                break;

              case "btn_info":
                this.btnInfoData = new CButtonData(_xml);
                break;

              default:
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Any exception is logged and ends the remaining steps. If txtTitel is null, setting its text
    /// throws here, and the button and line after it are not built.
    /// </summary>
    public void run() {
      try {

        if (myIcoBgName != null) {
          myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
        }

        icoPanel = CIconVector.create(icoPanelData, this);

        txtTitel = CText.create(txtTitelData, this);
        txtTitel._text = "Plugins";

        if (btnInfoData != null) {
          btnInfo = CButton.create(btnInfoData, this, this.onInfoBtnClick);
          btnInfo._active = false;
        }

        CIconVector hLine;
        // The line is always built, with zeros and an empty icon name when line_hor was absent.
        hLine = new CIconVector(hLineIcoBgName, hLineLeft, hLineTop, hLineWidth, hLineHeight);
        hLine.run(this);

      }
      catch (Exception x) {
        CLog.logError(x.ToString());
      }
    }

    /// <summary>
    /// The _store flag has no effect here; the title is simply replaced.
    /// </summary>
    public void setTitle(string _title, bool _store) {
      txtTitel._text = _title;
    }

    public delegate void dlgSetInfoBtnActive (bool _state);

    /// <summary>
    /// Hands the info button click to CMain's onTopDequeue.
    /// </summary>
    private void onInfoBtnClick() {
      CMain._item.onTopDequeue();
    }

    public void setInfoBtnActive(bool _state) {
      if (btnInfo != null)
        btnInfo._active = _state;
    }

    /// <summary>
    /// Hidden keeps the layout space; each check avoids resetting a value that has not changed.
    /// </summary>
    public void doShow() {
      if (this.Visibility != Visibility.Visible) {
        this.Visibility = Visibility.Visible;
      }
    }

    public void doHide() {
      if (this.Visibility != Visibility.Hidden) {
        this.Visibility = Visibility.Hidden;
      }
    }
    #endregion
  }
}
