/*
 * Holds the parsed templates that describe how an item is drawn for a CDeviceItem and how it
 * reacts to clicks. CTemplateItem reads a template element into up to two CTemplatePanelItem
 * slots, an optional timer action list and popups keyed by id. Each panel item collects drawable
 * layers, icons and texts, fixed or dynamic, plus lists of actions for press and release. For
 * CTemplateIcon and CTemplateText, draw creates the visual element on a canvas and returns it, and
 * that returned object is what the caller passes back to onDown, onUp and clear.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Xml;
using hs_client_framework;
using System.Windows.Media.Animation;

namespace valbefen
{
    class CClickType
    {
        public static int NoClick = 0;
        public static int FullClick = 1;
        public static int HalfClick = 2;
    }

    /// <summary>
    /// Static icon layer whose state attribute controls press feedback. With state 0 the icon is
    /// always shown; with state 1 or higher it is hidden when drawn, shown on press and hidden
    /// again on release.
    /// </summary>
    class CTemplateIcon : CTemplateStack
    {
        private string myIconName = null;

        private int myLeft = 0;
        private int myTop = 0;
        private int myWidth = 0;
        private int myHeight = 0;
        private int myState = 0;

        /// <summary>
        /// Only the icon name is read unconditionally. Absent position, size and state attributes
        /// keep 0, while a present but non-numeric value makes Int32.Parse throw to the caller.
        /// </summary>
        public void onTemplateData( XmlReader _xml )
        {
            myIconName = _xml.GetAttribute( "ico" );
            string txt = _xml.GetAttribute("left");
            if ( txt != null )
            {
                myLeft = Int32.Parse(txt);
            }
            txt = _xml.GetAttribute("top");
            if ( txt != null )
            {
                myTop = Int32.Parse(txt);
            }
            txt = _xml.GetAttribute("width");
            if ( txt != null )
            {
                myWidth = Int32.Parse(txt);
            }
            txt = _xml.GetAttribute("height");
            if ( txt != null )
            {
                myHeight = Int32.Parse(txt);
            }
            txt = _xml.GetAttribute("state");
            if ( txt != null )
            {
                myState = Int32.Parse(txt);
            }
        }

        /// <summary>
        /// State 1 shows the icon for a press in any sector. A state of 2 or more shows it only
        /// when the pressed sector equals the state, e.g. state 2 is shown for sector 2 and hidden
        /// for sector 1. With state 0 the icon is never hidden.
        /// </summary>
        public override void onDown(object _data, int _sector)
        {
            if ( myState == 1 || myState == _sector )
            {
                ( (CIconVector)_data ).Visibility = Visibility.Visible;
            } else {
                if ( myState >= 1 ) {
                    ((CIconVector)_data).Visibility = Visibility.Collapsed;
	            }
            }
        }

        public override void onUp(object _data)
        {
            if ( myState >= 1 )
            {
                ( (CIconVector)_data ).Visibility = Visibility.Collapsed;
            }
        }

        public override void update(Canvas _canvas, CDeviceItem _deviceItem, object _data)
        {
        }

        public override void clear(object _data)
        {
            if ( _data != null )
            {
                CIconVector t = (CIconVector)_data;
                t.clear();
            }
        }

        /// <summary>
        /// Creates a new icon on every call, so each drawn item gets its own element from the same
        /// template. Run failures are logged with only the message, and the icon is still returned.
        /// </summary>
        public override object draw(Canvas _canvas, CDeviceItem _deviceItem)
        {
            CIconVector icon = new CIconVector( myIconName, myLeft, myTop, myWidth, myHeight);
            try
            {
                icon.run( _canvas );
                if ( myState >= 1 )
                {
                    icon.Visibility = Visibility.Collapsed;
                }
            }
            catch ( Exception ex )
            {
                CLog.logError( "1: " + ex.Message );
            }
            return icon;
        }
    }

    /// <summary>
    /// Fixed text layer: the value attribute becomes the text of each drawn CText, which is styled
    /// by CTextData read from the same element.
    /// </summary>
    class CTemplateText : CTemplateStack
    {
        private string myValue = null;
        private CTextData myTextData = null;

        public void onTemplateData( XmlReader _xml )
        {
            myValue = _xml.GetAttribute( "value" );
            myTextData = new CTextData( _xml );
        }

        public override void onDown(object _data, int _sector)
        {
        }

        public override void onUp(object _data)
        {
        }

        public override void update(Canvas _canvas, CDeviceItem _deviceItem, object _data)
        {
        }

        public override void clear(object _data)
        {
            if ( _data != null )
            {
                CText t = (CText)_data;
                t.clear();
            }
        }

        /// <summary>
        /// Returns null if creating or running the text throws; clear accepts that null.
        /// </summary>
        public override object draw(Canvas _canvas, CDeviceItem _deviceItem)
        {
            CText text = null;
            try
            {
                text = new CText( myTextData );
                text._text = myValue;
                text.run( _canvas );
            }
            catch ( Exception ex )
            {
                CLog.logError( ex.ToString() );
            }
            return text;
        }

    }

    /// <summary>
    /// One clickable panel of a template: the layers in myStack plus the actions run on press and
    /// on release. The encoding is handed on to dynamic text layers.
    /// </summary>
    public class CTemplatePanelItem
    {
        private int myPos = 0;
        public CTemplatePanelItem( string _encoding )
        {
            myStack = new List<CTemplateStack>();
            myActionListUp = new List<CTemplateAction>();
            myActionListDown = new List<CTemplateAction>();
            myEncoding = _encoding;
        }

        /// <summary>
        /// 1-based slot number taken from the pos attribute; it is 0 when the attribute is absent
        /// or empty, and CTemplateItem discards such panels.
        /// </summary>
        public int _pos
        {
            get { return myPos; }
        }

        public int myClickType = 0;
        public List<CTemplateStack> myStack = null;
        public List<CTemplateAction> myActionListUp = null;
        public List<CTemplateAction> myActionListDown = null;

        public string myEncoding;

        /// <summary>
        /// Runs every press action in list order with the pressed sector.
        /// </summary>
        public void onClickDown( CDeviceItem _deviceItem, int _sector, CPanelDeviceLine _deviceLine )
        {
            foreach ( CTemplateAction action in myActionListDown )
            {
                action.onClick( _deviceItem, _sector, _deviceLine );
            }
        }

        /// <summary>
        /// Passes the hold time to each release action, e.g. a press 800 ms before release gives a
        /// diff of 0.8 seconds.
        /// </summary>
        public void onClickUp( CDeviceItem _deviceItem, int _sector, DateTime _downTime, CPanelDeviceLine _deviceLine )
        {
            TimeSpan diff = DateTime.Now - _downTime;
            foreach ( CTemplateAction action in myActionListUp )
            {
                action.onClick( _deviceItem, _sector, diff, _deviceLine );
            }
        }

        /// <summary>
        /// The click attribute is required: Int32.Parse throws on a missing or non-numeric value
        /// and the exception reaches the caller, whereas pos is optional. Child elements are read
        /// until the panel's own end element, and layers are added to myStack in document order.
        /// </summary>
        public void onTemplateData( XmlReader _xml )
        {
            string txt = _xml.GetAttribute( "pos" );
            if ( txt != null && txt.Length > 0 )
            {
                myPos = Int32.Parse( txt );
            }
            myClickType = Int32.Parse( _xml.GetAttribute( "click" ) );
            if ( !_xml.IsEmptyElement )
            {
                string name = _xml.Name;
                while ( _xml.Read() )
                {
                    if ( _xml.NodeType == XmlNodeType.EndElement && _xml.Name == name )
                    {
                        break;
                    }
                    if ( _xml.NodeType == XmlNodeType.Element )
                    {
                        switch ( _xml.Name )
                        {
                            case "icon":
                                {
                                    CTemplateIcon icon = new CTemplateIcon();
                                    icon.onTemplateData( _xml );
                                    myStack.Add( icon );
                                }
                                break;

                            case "icon_dyn":
                                {
                                    CTemplateIconDyn icon = new CTemplateIconDyn();
                                    icon.onTemplateData( _xml );
                                    myStack.Add( icon );
                                }
                                break;

                            case "text":
                                {
                                    CTemplateText text = new CTemplateText();
                                    text.onTemplateData( _xml );
                                    myStack.Add( text );
                                }
                                break;

                            case "text_dyn":
                                {
                                    CTemplateTextDyn text = new CTemplateTextDyn( myEncoding );
                                    text.onTemplateData( _xml );
                                    myStack.Add( text );
                                }
                                break;

                            case "action_up":
                                {
                                    CTemplateAction action = new CTemplateAction();
                                    action.onDesignData( _xml );
                                    myActionListUp.Add( action );
                                }
                                break;
                            case "action_down":
                                {
                                    CTemplateAction action = new CTemplateAction();
                                    action.onDesignData( _xml );
                                    myActionListDown.Add( action );
                                }
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects the text attribute of each action child in order; an action without a text
    /// attribute adds null.
    /// </summary>
    public class CTemplateTimerAction
    {
        private List<string> myActionList = null;

        public CTemplateTimerAction()
        {
            myActionList = new List<string>();
        }

        public string[] _action
        {
            // ToArray returns a new array on every access, so callers cannot change the stored
            // list through it.
            get { return myActionList.ToArray(); }
        }

        public void onTemplateData( XmlReader _xml )
        {
            if ( !_xml.IsEmptyElement )
            {
                string name = _xml.Name;
                while ( _xml.Read() )
                {
                    if ( _xml.NodeType == XmlNodeType.EndElement && _xml.Name == name )
                    {
                        break;
                    }
                    if ( _xml.NodeType == XmlNodeType.Element )
                    {
                        switch ( _xml.Name )
                        {
                            case "action":
                                string action = _xml.GetAttribute( "text" );
                                myActionList.Add( action );
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parsed form of one template element and its id; the encoding given to the constructor is
    /// passed on to its panels and popups.
    /// </summary>
    public class CTemplateItem
    {
        private string myId = null;
        public string _id
        {
            get { return myId; }
        }

        private string myEncoding;
        /// <summary>
        /// Slots for panels 1 and 2 at indexes 0 and 1; a slot stays null if no panel with that pos
        /// was read.
        /// </summary>
        public CTemplatePanelItem[] myPanels = null;
        private CTemplateTimerAction timerAction = null;
        private Dictionary<int, CPopupItem> dictPopups = null;

        public CTemplateItem( string _encoding )
        {
            dictPopups = new Dictionary<int, CPopupItem>();
            myPanels = new CTemplatePanelItem[2];
            myEncoding = _encoding;
        }

        public CTemplateTimerAction _timerAction
        {
            get { return timerAction; }
        }

        /// <summary>
        /// Returns null for an id that has no popup.
        /// </summary>
        public CPopupItem getPopupItem( int _id )
        {
            if ( dictPopups.ContainsKey( _id ) )
            {
                return dictPopups[_id];
            }
            return null;
        }

        public void onDesignData( XmlReader _xml )
        {
            myId = _xml.GetAttribute( "id" );
            if ( !_xml.IsEmptyElement )
            {
                string name = _xml.Name;
                while ( _xml.Read() )
                {
                    if ( _xml.NodeType == XmlNodeType.EndElement && _xml.Name == name )
                    {
                        break;
                    }
                    if ( _xml.NodeType == XmlNodeType.Element )
                    {
                        switch ( _xml.Name )
                        {
                            case "panel":
                                {
                                    CTemplatePanelItem panel = new CTemplatePanelItem( myEncoding );
                                    panel.onTemplateData( _xml );
                                    // The panel is parsed before its pos is checked, so its
                                    // children are consumed and the reader stays in step even when
                                    // a pos outside 1 to 2 discards the panel.
                                    if ( panel._pos < 1 || panel._pos > 2 )
                                    {
                                        break;
                                    }
                                    // A later panel with the same pos replaces the earlier one.
                                    myPanels[panel._pos - 1] = panel;
                                }
                                break;

                            case "timer":
                                {
                                    // A second timer element replaces the first.
                                    timerAction = new CTemplateTimerAction();
                                    timerAction.onTemplateData( _xml );
                                }
                                break;

                            case "popup":
                                {
                                    CPopupItem popup = new CPopupItem( myEncoding );
                                    popup.onTemplateData( _xml );
                                    // Assigning through the indexer lets a later popup with the
                                    // same id replace the earlier one instead of throwing.
                                    dictPopups[popup._id] = popup;
                                }
                                break;
                        }
                    }
                }
            }
        }
    }
}
