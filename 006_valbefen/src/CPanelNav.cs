/*
 * Builds a navigation bar of up to six buttons on a canvas and routes their clicks to the app's
 * screens, through one shared instance reached via _item. onDesignData must run first: it reads
 * the position, size, background icon name and button definitions from the XML layout. run then
 * creates the background and buttons from that stored data. Each button reports its slot index
 * back to onClick.
 */
using System;

using System.Windows.Controls;
using System.Xml;

using hs_client_framework;

namespace valbefen
{
    public class CPanelNav : Canvas
    {

        private static CPanelNav myItem;

        // XML Data
        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myHeight;

        private string myIcoBgName;
        private CIconVector myIcoBg;

        private CButtonData[] aBtnData;
        private CButton[] aBtn;


        /// <summary>
        /// Creates the panel on the first read; every later read returns that same instance.
        /// </summary>
        public static CPanelNav _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPanelNav();
                }

                return myItem;
            }
        }

        public CPanelNav()
        {
            // Six fixed slots, indexed by each btn element's pos attribute; a slot with no btn
            // element stays null and gets no button in run.
            this.aBtnData = new CButtonData[6];
            this.aBtn = new CButton[6];
        }

        public void onDesignData(XmlReader _xml)
        {
            this.myLeft = Int32.Parse(_xml.GetAttribute("left"));
            this.myTop = Int32.Parse(_xml.GetAttribute("top"));
            this.myWidth = Int32.Parse(_xml.GetAttribute("width"));
            this.myHeight = Int32.Parse(_xml.GetAttribute("height"));

            myIcoBgName = _xml.GetAttribute("ico_bg");

            // Size and position take effect at once; only the background and the buttons wait for
            // run.
            this.Width = this.myWidth;
            this.Height = this.myHeight;

            this.SetValue(Canvas.LeftProperty, (double)this.myLeft);
            this.SetValue(Canvas.TopProperty, (double)this.myTop);

            // A self-closing element has no children, and reading on would move into whatever
            // follows it in the document.
            if (!_xml.IsEmptyElement)
            {
                while (_xml.Read())
                {
                    // Stops at the closing navigation tag so the caller's reader continues after
                    // this element; child elements other than btn are skipped.
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == "navigation")
                    {
                        break;
                    }

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "btn":
                                {
                                    int pos = Int32.Parse(_xml.GetAttribute("pos"));

                                    // A pos outside 0..5 is ignored, and a repeated pos overwrites
                                    // the earlier entry. A missing or non-numeric pos makes
                                    // Int32.Parse throw, and nothing here catches it.
                                    if (pos >= 0 && pos <= 5)
                                    {
                                        aBtnData[pos] = new CButtonData(_xml);
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }


        public void run()
        {
            try
            {
                this.myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);

                for (int i = 0; i < 6; i++)
                {
                    if (aBtnData[i] != null)
                    {   
                        // The slot index i is registered with the handler, so onClick receives it
                        // as _clickKey.
                        aBtn[i] = new CButton(aBtnData[i]);
                        aBtn[i].run(this, onClick, i);
                        // With systemEnabled at 0, slot 4 shows no text, and onClick also ignores
                        // its clicks.
                        if (i == 4 && CConfig.systemEnabled == 0)
                        {
                            this.aBtn[i]._text = null;
                        }
                    }
                }
                // Slot 5's label comes from the browser panel's navigation text. Any exception in
                // this block is only logged, so buttons after the failing one are not created.
                this.aBtn[5]._text = CPanelBrowser._item._navText;
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Maps the slot index to an action: 0 menu, 1 favorites, 2 MyTouch, 3 messages, 4 system
        /// (only when enabled), 5 browser (only when the browser panel reports _hasVisu).
        /// </summary>
        public void onClick(int _clickKey)
        {
            switch (_clickKey)
            {
                case 0:
                {
                    CMain._item.showMenu(true);
                    break;
                }
                case 1:
                {
                    CMain._item.showFavorites();
                    break;
                }
                case 2:
                {
                    CMain._item.showMyTouch();
                    break;
                }
                case 3:
                {
                    CMain._item.showMsg();
                    break;
                }
                case 4:
                {
                    if (CConfig.systemEnabled != 0)
                    {
                        CSystem._item.show();
                    }
                    break;
                }
                case 5:
                {
                    if (CPanelBrowser._item._hasVisu)
                    {
                        CMain._item.showBrowser(CPanelBrowser._item._visuItem);
                    }
                    break;
                }
            }
        }
    }
}
