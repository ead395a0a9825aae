/*
 * Builds the system menu and carries out its actions: editing the user, the favorites and config
 * edit modes, a timed screen cover and closing the client. onDesignData must run before run,
 * because run labels the list items with the texts it reads. show hands the list to CMain with
 * onClickList as the callback. Entering either edit mode first asks for the admin password through
 * CPopupAuthAdmin, and nextAction remembers which mode to enter once it is accepted. The set/clear
 * methods switch mySystemState, swap the toggle item's text, enable or disable the other items and
 * refresh the list.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Windows;
using System.Xml;
using hs_client_framework;

namespace valbefen
    {
    public class CSystem
        {
        /// <summary>
        /// mySystemState holds one of these; abort and onClickList branch on it, and other classes
        /// read it through _systemState.
        /// </summary>
        public const int kSystemStateNone       = 0;
        public const int kSystemStateFavorites  = 2;
        public const int kSystemStateConfig     = 3;
        private static CSystem                  myItem = null;

        /// <summary>
        /// Ids given to addItem in run and passed back as _id to onClickList.
        /// </summary>
        private const int kMenuIdUser           = 1;
        private const int kMenuIdFavorites      = 2;
        private const int kMenuIdConfig         = 3;
        private const int kMenuIdClose          = 4;
        private const int kMenuIdCleanScreen    = 5;

        public static CSystem _item
            {
            get
                {
                if (myItem == null)
                    {
                    myItem = new CSystem();
                    }
                return myItem;
                }
            }
        /// <summary>
        /// Filled by onDesignData; they stay null until then, because XmlReader.GetAttribute
        /// returns null for a missing attribute.
        /// </summary>
        private string                          myTitle = null;
        private string                          textEditPassword = null;
        private string                          textStartFavorites = null;
        private string                          textEndFavorites = null;
        private string                          textStartConfig = null;
        private string                          textEndConfig = null;
        private string                          textCloseClient = null;
        private string                          textCleanScreen = null;
        private string                          iconCleanScreenName = null;
        private int                             mySystemState = kSystemStateNone;
        private CListDataGroup                  listDataGroup = null;
        private CListDataItem                   listDataUser = null;
        private CListDataItem                   listDataFavorites = null;
        private CListDataItem                   listDataConfig = null;
        private CListDataItem                   listCloseClient = null;
        private CListDataItem                   listCleanScreen = null;
        private CIconVector                     icoCleanScreen = null;
        /// <summary>
        /// The cover icon and timer are non-null only while the cover is shown, and icoCleanScreen
        /// being null is what allows a new cover to start.
        /// </summary>
        private System.Timers.Timer             cleanScreenTimer = null;

        public CSystem()
            {
            }

        /// <summary>
        /// Items are added in the order user, favorites, config, clean screen, close. Favorites and
        /// config are enabled only for an admin user. Close is enabled only when systemCanClose is
        /// 1, and clean screen only when cleanDuration is positive, so a duration of 0 disables it.
        /// </summary>
        public void run()
            {
            try
                {
                listDataGroup = new CListDataGroup();
                listDataUser 		        = listDataGroup.addItem(kMenuIdUser, textEditPassword);
                listDataFavorites 	        = listDataGroup.addItem(kMenuIdFavorites, textStartFavorites);
                listDataConfig 		        = listDataGroup.addItem(kMenuIdConfig, textStartConfig);
                listCleanScreen             = listDataGroup.addItem(kMenuIdCleanScreen, textCleanScreen);
                listCloseClient             = listDataGroup.addItem(kMenuIdClose, textCloseClient);

                if (CHomeServer._item._isAdminUser)
                    {
                    listDataFavorites._active   = true;
                    listDataConfig._active      = true;
                    }
                else
                    {
                    listDataFavorites._active   = false;
                    listDataConfig._active      = false;
                    }
                listCloseClient._active     = (CConfig.systemCanClose == 1);
                listCleanScreen._active     = (CConfig.cleanDuration > 0);
                }
            catch (Exception ex)
                {
                CLog.logError(ex.ToString());
                }
            }

        public void 		onDesignData(XmlReader _xml)
            {
            try
                {
                myTitle                 = _xml.GetAttribute("title");
                textEditPassword        = _xml.GetAttribute("edit_password");
                textStartFavorites      = _xml.GetAttribute("start_favorites");
                textEndFavorites        = _xml.GetAttribute("end_favorites");
                textStartConfig         = _xml.GetAttribute("start_config");
                textEndConfig           = _xml.GetAttribute("end_config");
                textCloseClient         = _xml.GetAttribute("close_client");
                textCleanScreen         = _xml.GetAttribute("text_clean_screen");
                iconCleanScreenName     = _xml.GetAttribute("icon_clean_screen");
                }
            catch (Exception ex)
                {
                CLog.logError(ex.ToString());
                }
            }

        internal int 	    _systemState
            {
            get { return mySystemState; }
            }

        /// <summary>
        /// Set before the password popup opens and read in adminAuthOk once the password is
        /// accepted, which may be much later.
        /// </summary>
        const int kNextActionNone   = 0;
        const int kNextFavorites    = 2;
        const int kNextConfig       = 3;
        int nextAction 		= kNextActionNone;

        /// <summary>
        /// Leaves whichever edit mode is active (leaving favorites mode saves its changes) and
        /// hides every popup the password flow may have opened.
        /// </summary>
        internal void    abort()
            {
            if (mySystemState == kSystemStateFavorites)
                clearEditFavorites();
            else if (mySystemState == kSystemStateConfig)
                clearEditConfig();

            CPopupAuthAdmin._item.hide();
            CAlphaPopupError._item.hide();
            CTastatur._item.hide();
            }

        /// <summary>
        /// While favorites are edited, the favorites item shows its end text and becomes the only
        /// active entry, so clicking it again leaves the mode.
        /// </summary>
        internal void    setEditFavorites()
            {
            mySystemState = CSystem.kSystemStateFavorites;
            CPanelMenu._item.scrollTo();
            CPanelStatus._item.setEditFavorites();
            CPanelDevices._item.refreshDisplay();
            listDataFavorites._text     = textEndFavorites;
            listDataUser._active        = false;
            listDataConfig._active      = false;
            listCloseClient._active     = false;
            listCleanScreen._active     = false;
            CPanelList._item.refreshDisplay();
            }

        /// <summary>
        /// Changes are saved before the state is reset. The user and config items are set active,
        /// and close and clean screen are recomputed from CConfig as in run.
        /// </summary>
        internal void   clearEditFavorites()
            {
            CFavorites._item.saveChanges();
            mySystemState = CSystem.kSystemStateNone;
            CPanelMenu._item.scrollTo();
            CPanelStatus._item.clearEditFavorites();
            CPanelDevices._item.refreshDisplay();
            listDataFavorites._text = textStartFavorites;
            listDataUser._active    = true;
            listDataConfig._active  = true;
            listCloseClient._active     = (CConfig.systemCanClose == 1);
            listCleanScreen._active     = (CConfig.cleanDuration > 0);
            CPanelList._item.refreshDisplay();
            }

        /// <summary>
        /// As with favorites, only the config item stays active, now showing its end text; CQuads
        /// is switched into config state before the list is refreshed.
        /// </summary>
        internal void setEditConfig()
            {
            mySystemState = CSystem.kSystemStateConfig;
            CPanelStatus._item.setEditConfig();
            listDataConfig._text    = textEndConfig;
            listDataUser._active    = false;
            listDataFavorites._active = false;
            listCloseClient._active     = false;
            listCleanScreen._active     = false;
            CQuads.setConfigState(true);
            CPanelList._item.refreshDisplay();
            }

        /// <summary>
        /// CQuads leaves config state first, then the menu is restored as in clearEditFavorites,
        /// with the user and favorites items set active.
        /// </summary>
        internal void    clearEditConfig()
            {
            CQuads.setConfigState(false);
            mySystemState = CSystem.kSystemStateNone;
            CPanelStatus._item.clearEditConfig();
            listDataConfig._text            = textStartConfig;
            listDataUser._active            = true;
            listDataFavorites._active       = true;
            listCloseClient._active     = (CConfig.systemCanClose == 1);
            listCleanScreen._active     = (CConfig.cleanDuration > 0);
            CPanelList._item.refreshDisplay();
            }

        internal void    show()
            {
            // Each click on the shown list goes to onClickList with the item's id.
            CMain._item.showList(listDataGroup, new CPanelList.dlgOnLineClick(onClickList), true);
            CPanelStatus._item.setTitle(myTitle, true);
            }

        /// <summary>
        /// The favorites and config items toggle: in their own mode a click leaves it without a
        /// password, otherwise it records nextAction and asks for the admin password. Close checks
        /// systemCanClose again before calling callShutdown.
        /// </summary>
        internal void onClickList(int _id, int _pos)
            {
            if (_id == kMenuIdUser) 
                {
            	CPopupUserEdit._item.start();
                }
            else if (_id == kMenuIdFavorites)
                {
                if (mySystemState == kSystemStateFavorites)
                    clearEditFavorites();
                else
                    {
                    nextAction = kNextFavorites;
                    checkAdminPassword();
                    }
                }
            else if (_id == kMenuIdConfig)
                {
                if (mySystemState == kSystemStateConfig)
                    clearEditConfig();
                else
                    {
                    nextAction = kNextConfig;
                    checkAdminPassword();
                    }
                }
            else if (_id == kMenuIdClose)
                {
                if (CConfig.systemCanClose == 1)
                    CMain._item.callShutdown(0);
                }
            else if (_id == kMenuIdCleanScreen)
                {
                startCleanScreen();
                }
            }

        /// <summary>
        /// Quads are pushed back so the cover icon sits above them for cleanDuration seconds; for
        /// example 30 gives a 30000 ms one-shot timer. A second start while the cover is still
        /// shown is ignored.
        /// </summary>
        private void startCleanScreen()
            {
            try
                {
                // Starts only with an icon name, a positive duration and no cover already present.
                if ((iconCleanScreenName != null) && (CConfig.cleanDuration > 0) && (icoCleanScreen == null))
                    {
                    CQuads.bringToBack();
                    icoCleanScreen = CIconVector.create(iconCleanScreenName, CMain._item._baseWidth, CMain._item._baseHeight, CMain._item.clientCanvas);
                    // The interval is in milliseconds. With AutoReset false, Elapsed fires only
                    // once and calls endCleanScreen.
                    cleanScreenTimer = new System.Timers.Timer(CConfig.cleanDuration * 1000);
                    cleanScreenTimer.AutoReset = false;
                    cleanScreenTimer.Elapsed += new System.Timers.ElapsedEventHandler(endCleanScreen);
                    cleanScreenTimer.Start();
                    }
                }
            catch (Exception ex)
                {
                CLog.logError(ex.ToString());
                }
            }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so removing the icon is sent
        /// to the canvas dispatcher with Invoke, which waits until the clear has run. Setting
        /// icoCleanScreen to null afterwards allows the next startCleanScreen.
        /// </summary>
        public void endCleanScreen(object source, System.Timers.ElapsedEventArgs e)
            {
            try 
                {
                if (cleanScreenTimer != null)
                    {
                    cleanScreenTimer.Stop();
                    cleanScreenTimer = null;
                    }
                }
            catch (Exception ex)
                {
                CLog.logError(ex.ToString());
                }

            try
                {
                if (icoCleanScreen != null)
                    {
                    CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal,
		                new dlgClearIcon(icoCleanScreen.clear));
                    icoCleanScreen = null;
                    }
                CQuads.bringToFront();
                }
            catch (Exception ex)
                {
                CLog.logError(ex.ToString());
                }
            }

        /// <summary>
        /// Parameterless delegate matching icoCleanScreen.clear, so it can be passed to
        /// Dispatcher.Invoke.
        /// </summary>
        delegate void           dlgClearIcon();

        /// <summary>
        /// Earlier input is cleared and the callbacks are set before the popup is shown, so the
        /// result goes to adminAuthOk or adminAuthAbort.
        /// </summary>
        void checkAdminPassword()
            {
            CPopupAuthAdmin._item.clearValues();
            CTastatur._item.show();
            CPopupAuthAdmin._item._onOk		    = new CPopupAuthAdmin.dlgOnOk(adminAuthOk);
            CPopupAuthAdmin._item._onAbort	    = new CPopupAuthAdmin.dlgOnAbort(adminAuthAbort);
            CPopupAuthAdmin._item.show();
            }

        /// <summary>
        /// On success the password popup and keyboard close and the mode stored in nextAction is
        /// entered. On failure both stay open for another try, and an error popup is shown on top
        /// whose confirm only hides that error popup.
        /// </summary>
        public void adminAuthOk(string _password)
            {
            if (CHomeServer._item.authAdmin(_password) == true)
                {
                CPopupAuthAdmin._item.hide();
            	CTastatur._item.hide();
                if (nextAction == kNextFavorites)
                    setEditFavorites();
                else if (nextAction == kNextConfig)
                    setEditConfig();
                }
            else
                CAlphaPopupError._item.show("#AdminPasswordErrorTitle", "#AdminPasswordErrorBody", new CAlphaPopupError.dlgOnConfirm(onErrorConfirm));
            }

        public void onErrorConfirm()
            {
            CAlphaPopupError._item.hide();
            }

        /// <summary>
        /// Cancelling only closes the popup and keyboard; mySystemState and the menu stay
        /// unchanged.
        /// </summary>
        public void adminAuthAbort()
            {
            CPopupAuthAdmin._item.hide();
            CTastatur._item.hide();
            }
        }
    }
