/*
 * Routes design XML to the application's popup singletons and then places them on the display
 * canvas. readSysPopupDesign walks the children of the current element and hands each known popup
 * element to the matching singleton's onDesignData, skipping unknown names. run then calls each
 * singleton's run with the shared canvas, and some of them also get the base size. Both methods
 * catch any exception and log it. A failure in one popup therefore stops the remaining ones in
 * that pass without reaching the caller.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls; //fuer myCanvas


using hs_client_framework;


namespace valbefen
{
    /// <summary>
    /// Static helper with no state of its own; all state lives in the popup singletons it calls.
    /// </summary>
    class CSysPopups
    {
        /// <summary>
        /// Expects the reader on the element that contains the popup definitions. It returns with
        /// the reader on that element's end tag, or wherever an exception stopped it.
        /// </summary>
        public static void readSysPopupDesign(XmlReader _xml)
        {
            try
            {
                if (!_xml.IsEmptyElement)
                {
                    // Stores the container name so that only its own end tag ends the loop, not
                    // the end tag of a nested popup element.
                    string s = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement)
                        {
                            if (_xml.Name == s)
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (_xml.NodeType == XmlNodeType.Element)
                            {
                                // Each element name maps to exactly one popup class; for a popup
                                // whose element is absent, onDesignData is not called in this
                                // pass.
                                switch (_xml.Name)
                                {
                                    case "popup_num":
                                        {
                                            CPopupNum._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_useredit_1":
                                        {
                                            CPopupUserEdit1._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_useredit_2":
                                        {
                                            CPopupUserEdit2._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_uhr_overview":
                                        {
                                            CPopupUhrOverview._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_uhr_event":
                                        {
                                            CPopupUhrEvent._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_uhr_time":
                                        {
                                            CPopupUhrTime._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_uhr_date":
                                        {
                                            CPopupUhrDate._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_uhr_range":
                                        {
                                            CPopupUhrRange._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_uhr_datetype":
                                        {
                                            CPopupUhrDateType._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_confirm":
                                        {
                                            CPopupConfirm._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_radiolist":
                                        {
                                            CPopupRadioList._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_favorite_edit":
                                        {
                                            CPopupFavoriteEdit._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_favorite_toolbox":
                                        {
                                            CPopupFavoriteToolbox._item.onDesignData(_xml);
                                        }
                                        break;
                                    
                                    case "popup_auth_admin":
                                        {
                                            CPopupAuthAdmin._item.onDesignData(_xml);
                                        }
                                        break;

                                    case "popup_browser":
                                        {
                                            CPopupBrowserEdit._item.onDesignData(_xml);
                                        }
                                        break;

                                }
                            }
                        }
                    }
                }
               
            }
            catch (Exception se)
            {
                CLog.logError(se.ToString());
            }
        }


        /// <summary>
        /// Calls run on the popups in a fixed order; _baseWidth and _baseHeight go only to the
        /// popups whose run takes a size.
        /// </summary>
        public static void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                CPopupNum._item.run(_displayCanvas, _baseWidth, _baseHeight);
                // The two user edit popups, the favorite edit, the auth admin and the browser
                // popups receive only the canvas.
                CPopupUserEdit1._item.run(_displayCanvas);
                CPopupUserEdit2._item.run(_displayCanvas);
                CPopupUhrOverview._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupUhrEvent._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupUhrTime._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupUhrDate._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupUhrRange._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupUhrDateType._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupConfirm._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupRadioList._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupFavoriteEdit._item.run(_displayCanvas);
                CPopupFavoriteToolbox._item.run(_displayCanvas, _baseWidth, _baseHeight);
                CPopupAuthAdmin._item.run(_displayCanvas);
                CPopupBrowserEdit._item.run(_displayCanvas);
            }
            catch (Exception se)
            {
                CLog.logError(se.ToString());
            }
        }
    }

}
