/*
 * Runs an edit popup with a header and up to five input fields, each paired with its own OK click
 * area, plus one escape area. onDesignData stores the descriptions. run(canvas) creates only the
 * fields and areas that have a description, and clear tears them down so run can build them again.
 * Click areas report through key codes: escape calls the abort callback, and the OK area of slot i
 * calls the OK callback with i. Callers set _onOk and _onAbort, and read or fill the field texts
 * through _urlValues while the popup is built.
 */
using System;
using System.Xml;
using System.Windows.Controls;

using hs_client_framework;

namespace valbefen {
  public class CPopupBrowserEdit : CAlphaPopupBase {
    #region singleton

    static CPopupBrowserEdit myItem = null;

    public static CPopupBrowserEdit _item {
      get {
        if (myItem == null) {
          myItem = new CPopupBrowserEdit();
        }
        return myItem;
      }
    }
    #endregion

    /// <summary>
    /// Static, so the escape area description from the last onDesignData is shared by every
    /// instance and can be read through _defaultClickEscData.
    /// </summary>
    private static CPopupClickAreaData defaultClickEscData = null;
    public static CPopupClickAreaData _defaultClickEscData {
      get { return defaultClickEscData; }
    }

    public delegate void dlgOnOk(int _pos);
    public delegate void dlgOnAbort();
    /// <summary>
    /// Callbacks set by the caller; while they are null, the escape and OK keys do nothing.
    /// </summary>
    private dlgOnOk myOnOk = null;
    private dlgOnAbort myOnAbort = null;

    internal dlgOnOk _onOk { set { myOnOk = value; } }
    internal dlgOnAbort _onAbort { set { myOnAbort = value; } }

    private string myHeaderTitle;
    private string myHeaderHint;
    private CAlphaPopupHeader myHeader;
    private CAlphaPopupField[] fieldUrl;
    private CPopupClickArea[] clickUrlOk;
    private CAlphaPopupFieldData[] fieldUrlData;
    private CPopupClickAreaData[] clickUrlOkData;
    private CPopupClickArea clickEsc;

    /// <summary>
    /// Always returns five entries, with null for a slot that has no built field. Example: with
    /// only fields 1 and 2 built the result is [a, b, null, null, null].
    /// </summary>
    internal String[] _urlValues {
      get {
        string[] result = new string[5];
        for (int i = 0; i < 5; i++) {
          if (this.fieldUrl[i] != null) {
            result[i] = this.fieldUrl[i]._value;
          }
          else {
            result[i] = null;
          }
        }
        return result;
      }
      // Positions beyond the end of the given array become empty text. Example: setting {"x"} with
      // fields 1–3 built gives "x", "", "".
      set {
        for (int i = 0; i < 5; i++) {
          if (this.fieldUrl[i] != null) {
            if (value.Length > i)
              this.fieldUrl[i]._value = value[i];
            else
              this.fieldUrl[i]._value = "";
          }
        }
      }
    }

    /// <summary>
    /// All five slots start empty so that run, clear and _urlValues can test each one for null.
    /// </summary>
    public CPopupBrowserEdit()
      : base() {
      fieldUrl = new CAlphaPopupField[5];
      clickUrlOk = new CPopupClickArea[5];
      fieldUrlData = new CAlphaPopupFieldData[5];
      clickUrlOkData = new CPopupClickAreaData[5];
      for (int i = 0; i < 5; i++) {
        fieldUrl[i] = null;
        clickUrlOk[i] = null;
        fieldUrlData[i] = null;
        clickUrlOkData[i] = null;
      }
    }

    /// <summary>
    /// Reads the header texts and the numbered field and OK area descriptions; a later duplicate
    /// element replaces the earlier one. Errors are logged rather than thrown, and whatever was
    /// read before the error is kept.
    /// </summary>
    public void onDesignData(XmlReader _xml) {
      try {

        if (!_xml.IsEmptyElement) {
          string myName = _xml.Name;
          while (_xml.Read()) {
            if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == myName) {
              break;
            }
            if (_xml.NodeType == XmlNodeType.Element) {
              switch (_xml.Name) {
                case "header":
                  this.myHeaderTitle = _xml.GetAttribute("text_title");
                  this.myHeaderHint = _xml.GetAttribute("text_hint");
                  break;
                case "input_field_1":
                  fieldUrlData[0] = new CAlphaPopupFieldData(_xml);
                  break;
                case "input_field_2":
                  fieldUrlData[1] = new CAlphaPopupFieldData(_xml);
                  break;
                case "input_field_3":
                  fieldUrlData[2] = new CAlphaPopupFieldData(_xml);
                  break;
                case "input_field_4":
                  fieldUrlData[3] = new CAlphaPopupFieldData(_xml);
                  break;
                case "input_field_5":
                  fieldUrlData[4] = new CAlphaPopupFieldData(_xml);
                  break;
                case "click_ok_1":
                  clickUrlOkData[0] = new CPopupClickAreaData(_xml);
                  break;
                case "click_ok_2":
                  clickUrlOkData[1] = new CPopupClickAreaData(_xml);
                  break;
                case "click_ok_3":
                  clickUrlOkData[2] = new CPopupClickAreaData(_xml);
                  break;
                case "click_ok_4":
                  clickUrlOkData[3] = new CPopupClickAreaData(_xml);
                  break;
                case "click_ok_5":
                  clickUrlOkData[4] = new CPopupClickAreaData(_xml);
                  break;
                case "click_esc":
                  defaultClickEscData = new CPopupClickAreaData(_xml);
                  break;
              }
            }
          }
        }
      }
      catch (Exception x) {
        CLog.logError(x.ToString());
      }
    }

    public void run(Canvas _displayCanvas) {
      try {
        base.run(_displayCanvas);

        // The header uses the base class's default header data together with the texts read from
        // design XML.
        myHeader = new CAlphaPopupHeader(_defaultHeaderData);
        myHeader.run(this);
        myHeader._title = myHeaderTitle;
        myHeader._hint = myHeaderHint;

        // The escape area raises KEY_SYS_ESC, which onKeyDown turns into the abort callback.
        clickEsc = CPopupClickArea.create(this, _defaultClickEscData, this, (int)KeyInterpreter.KEY_SYS_ESC);

        for (int i = 0; i < 5; i++) {
          if (fieldUrlData[i] != null) {
            fieldUrl[i] = myInputList.createInputField(fieldUrlData[i]);
          }
          if (clickUrlOkData[i] != null) {
            // Slot i gets key KEY_BROWSER_URL_OK_1 + i, so onKeyDown recovers the slot by
            // subtraction; this relies on the five OK keys being consecutive values.
            clickUrlOk[i] = CPopupClickArea.create(this, clickUrlOkData[i], this, (int)KeyInterpreter.KEY_BROWSER_URL_OK_1 + i);
          }
        }
      }
      catch (Exception x) {
        CLog.logError(x.ToString());
      }
    }

    /// <summary>
    /// Clears the base, then the header, fields and click areas, setting each to null so a later
    /// run starts from empty slots.
    /// </summary>
    public void clear() {
      try {
        base.clear();
        if (myHeader != null) {
          myHeader.clear();
          myHeader = null;
        }
        for (int i = 0; i < 5; i++) {
          if (fieldUrl[i] != null) {
            fieldUrl[i].clear();
            fieldUrl[i] = null;
          }
          if (clickUrlOk[i] != null) {
            clickUrlOk[i].clear();
            clickUrlOk[i] = null;
          }
        }
        if (clickEsc != null) {
          clickEsc.clear();
          clickEsc = null;
        }
      }
      catch (Exception x) {
        CLog.logError(x.ToString());
      }
    }

    private void doAbort() {
      if (myOnAbort != null) {
        myOnAbort();
      }
    }

    private void doOk(int _pos) {
      if (myOnOk != null) {
        myOnOk(_pos);
      }
    }

    /// <summary>
    /// Only primary key events act. Example: KEY_BROWSER_URL_OK_1 + 2 calls doOk(2), the slot of
    /// the third field.
    /// </summary>
    public override void onKeyDown(int _key, bool _isPrimary) {
      if (_isPrimary) {
        if (_key == (int)KeyInterpreter.KEY_SYS_ESC) {
          this.doAbort();
        }
        else if (_key >= (int)KeyInterpreter.KEY_BROWSER_URL_OK_1 && _key <= (int)KeyInterpreter.KEY_BROWSER_URL_OK_5) {
          this.doOk(_key - (int)KeyInterpreter.KEY_BROWSER_URL_OK_1);
        }
      }
    }
  }
}
