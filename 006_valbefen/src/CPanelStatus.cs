/*
 * Builds and updates the header bar. onDesignData reads the layout and the child element
 * descriptions from design XML, onProjectData reads the tag numbers of the two temperature
 * sources, and run turns what was stored into icons, texts, a button and a horizontal line on this
 * canvas. After run, changes to the temperature tags arrive through registered callbacks and
 * reformat the readings. Other code drives the rest through the public setters: status icons,
 * title, edit-mode labels, info button state and visibility. refreshTime has to be called
 * repeatedly from outside to keep the date and time current.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using hs_client_framework;

namespace valbefen {
  /// <summary>
  /// Status header bar as one shared instance. Call onDesignData, then onProjectData, then run; the
  /// setters that reach txtTitel directly assume run has created it.
  /// </summary>
  public class CPanelStatus : Canvas {
    #region singleton

    /// <summary>
    /// Created lazily by _item on first access; every later access returns this same instance.
    /// </summary>
    static CPanelStatus myItem = null;

    public static CPanelStatus _item {
      get {
        if (myItem == null) {
          myItem = new CPanelStatus();
        }
        return myItem;
      }
    }
    #endregion

    /// <summary>
    /// The three format strings stay empty until run fills them from translations; formatting with
    /// an empty string gives the default text of DateTime or double.
    /// </summary>
    private string myDateFormat = "";
    private string myTimeFormat = "";
    private string myTempFormat = "";

    /// <summary>
    /// Minute of the last date/time write; -1 never matches a real minute (0–59), so the first
    /// refreshTime call always writes.
    /// </summary>
    private int lastTimeCheck = -1;

    private int myLeft;
    private int myTop;
    private int myWidth;
    private int myHeight;

    /// <summary>
    /// Taken from the ico_bg attribute; null when that attribute is absent, and run then creates no
    /// background.
    /// </summary>
    private string myIcoBgName;
    private CIconVector myIcoBg;
    /// <summary>
    /// Each *Data field holds a description parsed from design XML and stays null when its element
    /// is missing; run passes it to a create call to get the matching control.
    /// </summary>
    private CIconVectorData icoPanelData;
    private CIconVectorData icoTempOutData;
    private CIconVectorData icoTempInData;
    private CIconVectorData icoAudioData;
    private CIconVectorData icoMessageData;
    private CIconVectorData icoMailData;
    private CIconVector icoPanel;
    private CIconVector icoTempOut;
    private CIconVector icoTempIn;
    private CIconVector icoAudio;
    private CIconVector icoMessage;
    private CIconVector icoMail;
    private CTextData txtDatumData;
    private CTextData txtZeitData;
    private CTextData txtTempOutData;
    private CTextData txtTempInData;
    private CTextData txtTitelData;
    private CTextData txtFavoritesData;
    private CTextData txtSystemConfigData;
    private CText txtDatum;
    private CText txtZeit;
    private CText txtTempOut;
    private CText txtTempIn;
    private CText txtTitel;
    private CText txtFavorites;
    private CText txtSystemConfig;
    private CButtonData btnInfoData;
    private CButton btnInfo;

    /// <summary>
    /// Geometry and icon of the separator line from the line_hor element; without that element run
    /// still builds the line from zeros and an empty icon name.
    /// </summary>
    private int hLineLeft;
    private int hLineTop;
    private int hLineWidth;
    private int hLineHeight;
    private string hLineIcoBgName = "";

    /// <summary>
    /// Temperature tag numbers set by onProjectData; 0 (the default, also kept for a missing or
    /// empty tag attribute) makes run skip that reading entirely.
    /// </summary>
    private int tagTempIn;
    private int tagTempOut;
    /// <summary>
    /// Title saved by setTitle when _store is true and restored by recallTitle.
    /// </summary>
    private string myTitleStore = "";

    #region CPanel implementation
    /// <summary>
    /// Sets size and position from required attributes, then scans child elements up to the
    /// matching end tag. Int32.Parse throws on a missing or non-numeric attribute, and nothing here
    /// catches it, so the error reaches the caller.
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

      // An empty element such as <status .../> has no end tag, so reading on would run past it
      // into the following elements.
      if (!_xml.IsEmptyElement) {
        string myName = _xml.Name;
        while (_xml.Read()) {
          // Stops on this element's own end tag and leaves the reader positioned there for the
          // caller.
          if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) {
            break;
          }
          if (_xml.NodeType == XmlNodeType.Element) {
            switch (_xml.Name) {
              case "ico_panel":
                icoPanelData = new CIconVectorData(_xml);
                break;
              case "ico_temp_out":
                icoTempOutData = new CIconVectorData(_xml);
                break;
              case "ico_temp_in":
                icoTempInData = new CIconVectorData(_xml);
                break;
              case "txt_datum":
                txtDatumData = new CTextData(_xml);
                break;
              case "txt_zeit":
                txtZeitData = new CTextData(_xml);
                break;
              case "txt_temp_out":
                txtTempOutData = new CTextData(_xml);
                break;
              case "txt_temp_in":
                txtTempInData = new CTextData(_xml);
                break;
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
              case "ico_audio":
                icoAudioData = new CIconVectorData(_xml);
                break;
              case "ico_message":
                icoMessageData = new CIconVectorData(_xml);
                break;
              case "ico_mail":
                icoMailData = new CIconVectorData(_xml);
                break;

              case "txt_favorites":
                this.txtFavoritesData = new CTextData(_xml);
                break;
              case "txt_system_config":
                this.txtSystemConfigData = new CTextData(_xml);
                break;

              case "btn_info":
                this.btnInfoData = new CButtonData(_xml);
                break;
              // Unknown child elements are skipped without error.
              default:
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Reads only the tag attributes of temp_in and temp_out children; a missing or empty attribute
    /// leaves the earlier value, while non-numeric text throws from Int32.Parse.
    /// </summary>
    public void onProjectData(XmlReader _xml) {
      if (!_xml.IsEmptyElement) {
        string myName = _xml.Name;
        while (_xml.Read()) {
          if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) {
            break;
          }
          if (_xml.NodeType == XmlNodeType.Element) {
            string tagIdText = null;
            switch (_xml.Name) {
              case "temp_in":
                tagIdText = _xml.GetAttribute("tag");
                if (tagIdText != null && tagIdText.Length > 0) {
                  this.tagTempIn = Int32.Parse(tagIdText);
                }
                break;
              case "temp_out":
                tagIdText = _xml.GetAttribute("tag");
                if (tagIdText != null && tagIdText.Length > 0) {
                  this.tagTempOut = Int32.Parse(tagIdText);
                }
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Must follow both data methods, because it only reads what they stored. Any exception is
    /// logged and ends the remaining steps, so controls meant to be created after the failing step
    /// stay null and the null-checked setters then do nothing for them.
    /// </summary>
    public void run() {
      try {
        myDateFormat = CTranslate.translate("#formatHeaderDate");
        myTimeFormat = CTranslate.translate("#formatHeaderTime");
        myTempFormat = CTranslate.translate("#formatHeaderTemperature");

        if (myIcoBgName != null) {
          myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
        }
        icoPanel = CIconVector.create(icoPanelData, this);
        icoAudio = CIconVector.create(icoAudioData, this);
        // Audio, message and mail icons start hidden; the status setters show them later.
        if (icoAudio != null)
          icoAudio._visible = false;
        icoMessage = CIconVector.create(icoMessageData, this);
        if (icoMessage != null)
          icoMessage._visible = false;
        icoMail = CIconVector.create(icoMailData, this);
        if (icoMail != null)
          icoMail._visible = false;
        txtDatum = CText.create(txtDatumData, this);
        txtZeit = CText.create(txtZeitData, this);

        // Example: with tagTempOut at 0 no icon, text or change callback is set up, so
        // onTempOutChanged and setPrognose leave the display untouched.
        if (tagTempOut > 0) {
          if (icoTempOutData != null) {
            icoTempOut = CIconVector.create(icoTempOutData, this);
          }
          txtTempOut = CText.create(txtTempOutData, this);
          // From here on, every change of this tag calls onTempOutChanged with the new value.
          CTags._item.registerChangeEvents(tagTempOut, this.onTempOutChanged);
        }

        if (tagTempIn > 0) {
          if (icoTempInData != null) {
            icoTempIn = CIconVector.create(icoTempInData, this);
          }
          txtTempIn = CText.create(txtTempInData, this);
          CTags._item.registerChangeEvents(tagTempIn, this.onTempInChanged);
        }

        txtTitel = CText.create(txtTitelData, this);

        // The edit-mode labels exist from the start but stay hidden until setEditFavorites or
        // setEditConfig shows them.
        txtFavorites = CText.create(txtFavoritesData, this);
        if (txtFavorites != null) {
          txtFavorites._visible = false;
        }

        txtSystemConfig = CText.create(txtSystemConfigData, this);
        if (txtSystemConfig != null) {
          txtSystemConfig._visible = false;
        }

        if (btnInfoData != null) {
          btnInfo = CButton.create(btnInfoData, this, this.onInfoBtnClick);
          // The info button starts inactive until setInfoBtnActive switches it.
          btnInfo._active = false;
        }

        CIconVector hLine;
        // The separator line is always built, using zeros and an empty icon name when no line_hor
        // element was read.
        hLine = new CIconVector(hLineIcoBgName, hLineLeft, hLineTop, hLineWidth, hLineHeight);
        hLine.run(this);

        // Fills in the date and time at once instead of waiting for the first outside refresh.
        refreshTime();

      }
      catch (Exception x) {
        CLog.logError(x.ToString());
      }
    }

    /// <summary>
    /// Shows the numeric value in the translated temperature format and ignores the text value.
    /// Example: 21.5 with format "0.0" shows 21.5, using the current culture's decimal separator.
    /// </summary>
    private void onTempOutChanged(int _tagId, double _numValue, string _textValue) {
      if (this.txtTempOut != null) {
        this.txtTempOut._text = _numValue.ToString(myTempFormat);
      }
    }

    private void onTempInChanged(int _tagId, double _numValue, string _textValue) {
      if (this.txtTempIn != null) {
        this.txtTempIn._text = _numValue.ToString(myTempFormat);
      }
    }

    /// <summary>
    /// Only the exact string "on" shows the icon; any other value, including null, hides it.
    /// </summary>
    internal void setStatusMail(string _value) {
      if (this.icoMail != null) {
        this.icoMail._visible = (_value == "on");
      }
    }

    /// <summary>
    /// Same rule as setStatusMail: only "on" shows the icon.
    /// </summary>
    public void setStatusAudio(string _value) {
      if (this.icoAudio != null) {
        this.icoAudio._visible = (_value == "on");
      }
    }

    public void setStatusMessage(bool _visible) {
      if (this.icoMessage != null) {
        this.icoMessage._visible = _visible;
      }
    }

    /// <summary>
    /// Example: setTitle("A", true), then setTitle("B", false), then recallTitle shows "A" again.
    /// Before any title has been stored, recallTitle shows an empty text.
    /// </summary>
    public void setTitle(string _title, bool _store) {
      if (_store) {
        myTitleStore = _title;
      }
      txtTitel._text = _title;
    }
    public void recallTitle() {
      txtTitel._text = myTitleStore;
    }

    /// <summary>
    /// Overwrites the outside temperature text; the next change of that tag replaces it with the
    /// reading again.
    /// </summary>
    public void setPrognose(string _text) {
      if (txtTempOut != null)
        txtTempOut._text = _text;
    }

    public void setEditFavorites() {
      if (txtFavorites != null)
        txtFavorites._visible = true;
    }
    public void clearEditFavorites() {
      if (txtFavorites != null)
        txtFavorites._visible = false;
    }

    public void setEditConfig() {
      if (txtSystemConfig != null)
        txtSystemConfig._visible = true;
    }
    public void clearEditConfig() {
      if (txtSystemConfig != null)
        txtSystemConfig._visible = false;
    }

    /// <summary>
    /// Its signature matches setInfoBtnActive.
    /// </summary>
    public delegate void dlgSetInfoBtnActive (bool _state);

    /// <summary>
    /// Called by the info button created in run; hands the click to CMain's onTopDequeue.
    /// </summary>
    private void onInfoBtnClick() {
      CMain._item.onTopDequeue();
    }

    public void setInfoBtnActive(bool _state) {
      if (btnInfo != null)
        btnInfo._active = _state;
    }

    /// <summary>
    /// Writes the date and time only when the minute differs from the last write. Example: calls at
    /// 10:15:05 and 10:15:40 write once, and a call at 10:16:00 writes again. Called before run,
    /// txtDatum is null and the resulting exception is only logged.
    /// </summary>
    public void refreshTime() {
      try {
        DateTime now = DateTime.Now;
        if (lastTimeCheck != now.Minute) {
          lastTimeCheck = now.Minute;
          txtDatum._text = now.ToString(myDateFormat);
          txtZeit._text = now.ToString(myTimeFormat);
        }
      }
      catch (Exception x) {
        CLog.logError(x.ToString());
      }
    }

    /// <summary>
    /// Hidden keeps the panel's layout space, unlike Collapsed; the check skips setting a value
    /// that is already in place.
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
