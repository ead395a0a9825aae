/*
 * Runs a popup with one input field for a favorite's name, plus OK and Esc areas. onDesignData
 * stores the header texts and the field caption, run builds the controls from them, and show fills
 * in a name and records the callback to call at the end. The OK area is visible only while the
 * field holds text. A primary key press 1 passes the entered name to the callback and 2 passes
 * null. clear removes the controls so run can build them again.
 */
using System;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;

namespace valbefen
{
    public class CPopupFavoriteEdit : CAlphaPopupBase
    {
        /// <summary>
        /// Backing field for _item, created on first access and then reused for every later call.
        /// </summary>
        private static CPopupFavoriteEdit myItem;
        public static CPopupFavoriteEdit _item
        {
            get 
            {
                if (myItem == null)
                {
                    myItem = new CPopupFavoriteEdit();
                }
                return myItem;
            }
        }

        /// <summary>
        /// Texts stored by onDesignData and only applied when run builds the header and field.
        /// </summary>
        string myHeaderTitle;
        string myHeaderHint;
        CAlphaPopupHeader myHeader;

        string fieldFavoriteCaption;
        CAlphaPopupField fieldFavorite;

        /// <summary>
        /// Created in run with keys 1 and 2, the same numbers onKeyDown handles as confirm and
        /// abort.
        /// </summary>
        CPopupClickArea clickOk;
        CPopupClickArea clickEsc;

        /// <summary>
        /// Called with the entered name on confirm and with null on abort.
        /// </summary>
        public delegate void dlgOnFinish(string _name);
        dlgOnFinish myOnFinish;



        /// <summary>
        /// Reads the header texts and the input caption from the popup's design element; errors are
        /// logged and the values read so far are kept.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            try
            {
                // Reading stops at the end tag with this element's name; an empty element leaves
                // all texts null.
                if (_xml.IsEmptyElement == false)
                {
                    String rootName = _xml.Name;

                    while (_xml.Read())
                    {
                        if ((_xml.NodeType == XmlNodeType.EndElement) && (_xml.Name == rootName))
                        {
                            break;
                        }

                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {

                                case "header":
                                    myHeaderTitle = _xml.GetAttribute("text_title");
                                    myHeaderHint = _xml.GetAttribute("text_hint");
                                    break;

                                case "input_favorite":
                                    fieldFavoriteCaption = _xml.GetAttribute("caption");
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

        /// <summary>
        /// Builds the header, the input field and the two click areas on the given canvas. It must
        /// follow onDesignData, since the texts are copied in here.
        /// </summary>
        public void run(
            Canvas _displayCanvas
            )
        {
            try
            {
                // The base run is called first; the input list used below is reached through the
                // base class.
                base.run(_displayCanvas);

                // Any change in the input list updates the OK area's visibility through
                // onChangeInput.
                myInputList._onChange = onChangeInput;

                //header
                myHeader = new CAlphaPopupHeader(CAlphaPopupBase._defaultHeaderData);
                myHeader.run(this);

                myHeader._title = myHeaderTitle;
                myHeader._hint = myHeaderHint;

                // Only one input field is created, from the shared default layout for the first
                // field.
                fieldFavorite = myInputList.createInputField(CAlphaPopupBase._defaultInputField1);
                fieldFavorite._caption = fieldFavoriteCaption;

                clickOk = CPopupClickArea.create(this, _defaultClickOkData, this, 1);
                clickEsc = CPopupClickArea.create(this, _defaultClickEscData, this, 2);

            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// The OK area is shown only while the field is not empty, so a favorite cannot be saved
        /// with an empty name.
        /// </summary>
        public void onChangeInput()
        {
            if (clickOk != null)
            {
                clickOk._visible = (fieldFavorite._value.Length > 0);
            }
        }

        /// <summary>
        /// Opens the popup with _name already in the field. run must have been called first,
        /// because the field is created there; otherwise the error is logged and nothing is shown.
        /// </summary>
        public void show(
            dlgOnFinish _onFinish,
            string _name
            )
        {
            try
            {
                myOnFinish = _onFinish;

                // Setting the value may trigger onChangeInput, which updates the OK area for the
                // starting name.
                fieldFavorite._value = _name;

                base.show();
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// The base is cleared first, then each control is cleared and set to null, so a later run
        /// builds fresh ones.
        /// </summary>
        public void clear()
        {
            try
            {
                base.clear();

                if (myHeader != null)
                {
                    myHeader.clear();
                    myHeader = null;
                }

                if (fieldFavorite != null)
                {
                    fieldFavorite.clear();
                    fieldFavorite = null;
                }

                if (clickOk != null)
                {
                    clickOk.clear();
                    clickOk = null;
                }

                if (clickEsc != null)
                {
                    clickEsc.clear();
                    clickEsc = null;
                }

            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        //private functions
        private void addFavorite()
        {
            // Each call that has a callback passes it the current field text.
            if (myOnFinish != null)
            {
                myOnFinish(fieldFavorite._value);
            }
        }

        /// <summary>
        /// A null name tells the callback the edit was cancelled.
        /// </summary>
        private void abortFavorite()
        {
            if (myOnFinish != null)
            {
                myOnFinish(null);
            }
        }

        /// <summary>
        /// Only primary key presses act; key 1 confirms and key 2 aborts, any other key is ignored.
        /// </summary>
        public override void onKeyDown(
            int _key,
            bool _isPrimary
            )
        {
            if (_isPrimary == true)
            { 
                switch (_key)
                {
                    case 1:
                        addFavorite();
                        break;

                    case 2:
                        abortFavorite();
                        break;
                }
            }
        }
    }
}
