/*
 * Shows a login popup, held as one lazily created instance, with a header, a user field, a masked
 * password field and OK and Escape click areas. loadDesign must run before run, because run copies
 * the captions and header texts read from the design XML into the controls it builds. show puts
 * keyboard focus on the password when a user name was passed in, otherwise on the user field. OK
 * locks the inputs and hands the credentials to CMain, as a connect at first and as a retry once
 * retryLogin has been called; retryLogin unlocks the inputs and opens an error popup, and Escape
 * asks CMain to shut down with code 0.
 */
using System;
using System.Windows.Controls;
using hs_client_framework;
using System.Security.Cryptography;
using System.Windows;
using System.Xml;

namespace valbefen
{
    public class CAlphaPopupLogin : CAlphaPopupBase
    {
        #region singleton
        /// <summary>
        /// Created on the first read of _item and returned unchanged on every later read.
        /// </summary>
        private static CAlphaPopupLogin myItem;


        public static CAlphaPopupLogin _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CAlphaPopupLogin();
                }
                return myItem;
            }
        }
        #endregion


        private String myPath;

        /// <summary>
        /// Header texts read by loadDesign and applied by run; GetAttribute gives null for a
        /// missing attribute, so they stay null if the design lacks login_header or its attributes.
        /// </summary>
        private String myHeaderTitle;
        private String myHeaderHint;

        private CAlphaPopupHeader popupHeader;

        /// <summary>
        /// Caption read from the input_user element, while fieldUser itself exists only between run
        /// and clear.
        /// </summary>
        private String fieldUserCaption;
        private CAlphaPopupField fieldUser;

        private String fieldPasswordCaption;
        private CAlphaPopupField fieldPassword;

        private CPopupClickArea clickOk;
        private CPopupClickArea clickEsc;

        /// <summary>
        /// Set by retryLogin and never reset in this class, not even by clear, so every OK after
        /// the first failed attempt goes through callRetryConnect instead of callConnect.
        /// </summary>
        private Boolean isRetryLogin = false;


        /// <summary>
        /// Reads the child elements of the element the reader is on, up to its matching end tag,
        /// and leaves the reader there. Unknown children are skipped, a repeated child overwrites
        /// the values read before it, and an empty element leaves all texts null. Parse errors are
        /// logged, not thrown, and whatever was read before the error is kept.
        /// </summary>
        public void loadDesign(XmlReader _xml)
        {
            try
            {
                if (!_xml.IsEmptyElement)
                {
                    String nodeName = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == nodeName)
                        {
                            break;
                        }
                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "login_header":
                                    myHeaderTitle = _xml.GetAttribute("text_title");
                                    myHeaderHint = _xml.GetAttribute("text_hint");
                                    break;

                                case "input_user":
                                    fieldUserCaption = _xml.GetAttribute("caption");
                                    break;

                                case "input_password":
                                    fieldPasswordCaption = _xml.GetAttribute("caption");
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
        /// Builds the controls on top of base.run. The captions and titles are copied in here, not
        /// bound, so loadDesign must come first. _user prefills the user field and decides where
        /// show puts the focus.
        /// </summary>
        public void run(Canvas _displayCanvas, String _user)
        {
            try
            {
                base.run(_displayCanvas);

                popupHeader = new CAlphaPopupHeader(_defaultHeaderData);
                popupHeader.run(this);
                popupHeader._title = myHeaderTitle;
                popupHeader._hint = myHeaderHint;



                fieldUser = myInputList.createInputField(_defaultInputField1);
                fieldUser._caption = fieldUserCaption;
                fieldUser._value = _user;

                fieldPassword = myInputList.createInputField(_defaultInputField2);
                fieldPassword._caption = fieldPasswordCaption;
                fieldPassword._isPassword = true;

                // The codes 1 and 2 match the cases in onKeyDown: 1 runs the login and 2 the
                // shutdown.
                clickOk = CPopupClickArea.create(this, _defaultClickOkData, this, 1);
                clickEsc = CPopupClickArea.create(this, _defaultClickEscData, this, 2);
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
                base.show();

                // A prefilled, non-empty user name leaves only the password to type, so focus goes
                // there; a null or empty one puts focus on the user field.
                if (fieldUser._value != null && fieldUser._value.Length > 0)
                {
                    CTastatur._item._focus = fieldPassword;
                }
                else
                {
                    CTastatur._item._focus = fieldUser;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Tears down each control built by run and nulls its field, so a second call skips them
        /// and run can build them again. isRetryLogin and the design texts are left as they are.
        /// </summary>
        public void clear()
        {
            try
            {
                if (popupHeader != null)
                {
                    popupHeader.clear();
                    popupHeader = null;
                }
                if (fieldUser != null)
                {
                    fieldUser.clear();
                    fieldUser = null;
                }
                if (fieldPassword != null)
                {
                    fieldPassword.clear();
                    fieldPassword = null;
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


        private void doShutdown(int _code)
        {
            CMain._item.callShutdown(_code);
        }

        /// <summary>
        /// The inputs are locked and focus dropped before the connect call, so the credentials
        /// cannot be changed or sent again while the attempt runs; only retryLogin unlocks them.
        /// </summary>
        private void doLogin()
        {
            try
            {
                blockInput();
                CTastatur._item._focus = null;

                if (isRetryLogin)
                {
                    CMain._item.callRetryConnect(fieldUser._value, fieldPassword._value);
                }
                else
                {
                    CMain._item.callConnect(fieldUser._value, fieldPassword._value);
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Disables both fields and puts the OK area into its secondary state. The null checks let
        /// this run before run or after clear without error.
        /// </summary>
        private void blockInput()
        {
            if (fieldUser != null)
            {
                fieldUser._isDisabled = true;
            }
            if (fieldPassword != null)
            {
                fieldPassword._isDisabled = true;
            }
            if (clickOk != null)
            {
                clickOk._secState = true;
            }
        }

        /// <summary>
        /// Called after a failed attempt: marks later attempts as retries, undoes blockInput and
        /// opens the shared error popup. _case 1 reports a bad user name; any other value, 0 and
        /// negatives included, reports a bad password.
        /// </summary>
        public void retryLogin(int _case)
        {

            isRetryLogin = true;

            if (fieldUser != null)
            {
                fieldUser._isDisabled = false;
            }
            if (fieldPassword != null)
            {
                fieldPassword._isDisabled = false;
            }
            if (clickOk != null)
            {
                clickOk._secState = false;
            }


            if (_case == 1)
            {
                CAlphaPopupError._item.show("#title_bad_user", "#body_bad_user", onBadUserErrorOk);
            }
            else
            {
                CAlphaPopupError._item.show("#title_bad_password", "#body_bad_password", onBadPasswordErrorOk);
            }
        }

        /// <summary>
        /// Closing the error returns focus to the field that has to be corrected.
        /// </summary>
        private void onBadUserErrorOk()
        {
            CAlphaPopupError._item.hide();
            CTastatur._item._focus = fieldUser;
        }
        private void onBadPasswordErrorOk()
        {
            CAlphaPopupError._item.hide();
            CTastatur._item._focus = fieldPassword;
        }


        /// <summary>
        /// Only primary events act. Key 1 from the OK area logs in, key 2 from the Escape area
        /// shuts down with code 0, and other keys are ignored.
        /// </summary>
        public override void onKeyDown(int _key, Boolean _isPrimary)
        {
            if (_isPrimary)
            {
                switch (_key)
                {
                    case 1:
                        doLogin();
                        break;
                    case 2:
                        doShutdown(0);
                        break;
                }
            }
        }
    }
}
