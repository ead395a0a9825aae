/*
 * Shows web pages in the WPF client through a hosted Windows Forms WebBrowser, and keeps sets of
 * browser URLs by key. Users can edit these URLs, and they are saved to and restored from the home
 * server. A CBrowserItem holds either one fixed URL or five editable ones, and registers itself
 * with the CPanelBrowser singleton when parsed. onDesignData must run before run() builds the
 * host. doShow opens a fixed URL directly, or sends a flexible item through the edit popup, whose
 * OK or abort callback then opens the chosen page or restores the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using hs_client_framework;
using System.IO;

namespace valbefen
{

    /// <summary>
    /// Defaults to fixed-URL mode; only urlmode "2" switches the item to five flexible URLs.
    /// </summary>
    public class CBrowserItem
    {
        private string myKey;
        private bool hasFixUrl = true;

        private string fixUrl;
        private bool hasScrollbar;

        /// <summary>
        /// Created with five slots. Project data fills indices 0 to 4 from "url1" to "url5", while
        /// saveToXml and readXml use "url0" to "url4" for the same indices.
        /// </summary>
        private string[] flexUrl;
        private string[] oldFlexUrl;

        public CBrowserItem()
        {
            this.flexUrl = new string[5];
            for (int i = 0; i < 5; i++)
            {
                this.flexUrl[i] = null;
            }
        }

        /// <summary>
        /// The key and mode are read first, because the mode decides which URL attributes are read.
        /// Registration happens last: a missing or empty key leaves the item unregistered, and a
        /// key already registered makes Dictionary.Add throw.
        /// </summary>
        public void onProjectData(XmlReader _xml)
        {
            this.myKey = _xml.GetAttribute("key");

            string value;
            if ((value = _xml.GetAttribute("urlmode")) != null)
            {
                if (value == "2")
                {
                    this.hasFixUrl = false;
                }
            }

            value = _xml.GetAttribute("sb");
            // Only the exact value "1" enables scrollbars; anything else, including a missing
            // attribute, disables them.
            this.hasScrollbar = (value == "1");

            if (this.hasFixUrl)
            {
                this.fixUrl = _xml.GetAttribute("url0");
            }
            else
            {
                this.flexUrl[0] = _xml.GetAttribute("url1");
                this.flexUrl[1] = _xml.GetAttribute("url2");
                this.flexUrl[2] = _xml.GetAttribute("url3");
                this.flexUrl[3] = _xml.GetAttribute("url4");
                this.flexUrl[4] = _xml.GetAttribute("url5");
            }

            CPanelBrowser._item.registerBrowserItem(this);
        }

        public bool _hasFixUrl
        {
            get
            {
                return this.hasFixUrl;
            }
        }

        public bool _hasScrollbar
        {
            get
            {
                return this.hasScrollbar;
            }
        }

        public string _key
        {
            get
            {
                return this.myKey;
            }
        }

        public Uri _fixUri
        {
            get
            {
                return makeUri(this.fixUrl);
            }
        }

        /// <summary>
        /// Positions outside 0 to 4 return about:blank instead of throwing.
        /// </summary>
        public Uri getFlexUri(int _pos)
        {
            if (0 <= _pos && _pos <= 4)
            {
                return this.makeUri(this.flexUrl[_pos]);
            }
            else
            {
                return new Uri("about:blank");
            }
        }

        internal Uri makeUri(string _url)
        {
            try
            {
                Uri uri = null;
                try
                {
                    uri = new Uri(_url, UriKind.Absolute);
                    return uri;
                }
                catch
                {
                }

                uri = new Uri("http://" + _url, UriKind.Absolute);

                return uri;
            }
            catch { }
            return new Uri("about:blank");
        }

        /// <summary>
        /// Opens the on-screen keyboard and the edit popup with this item's URL array, and keeps
        /// that array in oldFlexUrl for the later comparison. It then wires the popup's OK and
        /// abort to this item. The popup stays open until one of those callbacks hides it.
        /// </summary>
        internal void editFlexUrl()
        {
            CTastatur._item.show();

            this.oldFlexUrl = this.flexUrl;
            CPopupBrowserEdit._item._urlValues = this.flexUrl;

            CPopupBrowserEdit._item._onOk = this.browserEditOk;
            CPopupBrowserEdit._item._onAbort = this.browserEditAbort;
            CPopupBrowserEdit._item.show();
        }


        /// <summary>
        /// Takes the popup's array as the new URLs, closes the popup and keyboard, then shows the
        /// slot the user picked. The loop compares the five slots with oldFlexUrl by string value
        /// and, at the first difference, saves the URLs of all items to the home server once. Any
        /// exception is logged and the browser is aborted through CMain.
        /// </summary>
        public void browserEditOk(int _pos)
        {
            try
            {
                this.flexUrl = CPopupBrowserEdit._item._urlValues;

                CPopupBrowserEdit._item.hide();
                CTastatur._item.hide();
                CPanelBrowser._item.showBrowser(makeUri(this.flexUrl[_pos]), this._hasScrollbar);

                if (this.oldFlexUrl != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (this.oldFlexUrl[i] != this.flexUrl[i])
                        {
                            CPanelBrowser._item.saveUrlsToHS();
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
                CMain._item.abortBrowser();
            }
        }

        /// <summary>
        /// Leaves the URLs untouched; the panel then decides whether to reopen the last page or to
        /// abort.
        /// </summary>
        public void browserEditAbort()
        {
            CPopupBrowserEdit._item.hide();
            CTastatur._item.hide();
            CPanelBrowser._item.onAbortUrlEdit();
        }

        public void saveToXml(XmlWriter _xml)
        {
            // Fixed-URL items and items without a key write nothing, so only keyed flexible items
            // reach the home server. Null slots are left out of the element.
            if (this.hasFixUrl==false && myKey!=null && myKey.Length>0)
            {
                _xml.WriteStartElement("item");
                _xml.WriteAttributeString("key", this.myKey);

                for (int i = 0; i < 5; i++)
                {
                    if (i < this.flexUrl.Length && this.flexUrl[i] != null)
                    {
                        _xml.WriteAttributeString("url" + i, this.flexUrl[i]);
                    }
                }
                _xml.WriteEndElement();
            }
        }

        internal void readXml(XmlReader _xml)
        {
            try
            {
                if (_xml != null)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // Each of url0 to url4 is read, and a missing or empty attribute clears
                        // the slot to "" rather than keeping the value from project data.
                        string value = _xml.GetAttribute("url" + i);

                        if (i < this.flexUrl.Length)
                        {
                            if (value != null && value.Length > 0)
                            {
                                this.flexUrl[i] = value;
                            }
                            else
                            {
                                this.flexUrl[i] = "";
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }


    /// <summary>
    /// A single Canvas that hosts at most one WebBrowser at a time. lastUri, lastScrollbar and
    /// browserStart describe the current page, so that page can be reopened after an aborted edit
    /// and the timeout can be checked.
    /// </summary>
    public class CPanelBrowser : Canvas
    {
        private static CPanelBrowser myItem = null;

        int myLeft = 0;
        int myTop = 0;

        int myWidth = 0;
        int myHeight = 0;

        string myIcoBgName = null;
        CIconVector myIcoBg = null;

        private System.Windows.Media.Color myBgColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);

        private System.Windows.Forms.WebBrowser webBrowser = null;
        private System.Windows.Forms.Integration.WindowsFormsHost host;

        /// <summary>
        /// Seconds; onProjectData always overwrites this value and uses 120 as its fallback.
        /// </summary>
        private long browserTimeout = 86400; // max 1 Tag online bleiben
        /// <summary>
        /// MaxValue keeps _timeoutReached false until the first page is shown, because DateTime.Now
        /// minus MaxValue is negative.
        /// </summary>
        private DateTime browserStart = DateTime.MaxValue;

        private bool hasVisu = false;
        private string btnText;
        private bool isVisible = false;
        private CBrowserItem visuBrowserItem;

        private Dictionary<string, CBrowserItem> browserItemDict;

        private Uri lastUri = null;
        private bool lastScrollbar = false;

        /// <summary>
        /// Created on first access; every caller shares this one instance.
        /// </summary>
        public static CPanelBrowser _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPanelBrowser();
                }
                return myItem;
            }
        }

        public CPanelBrowser()
        {
            this.browserItemDict = new Dictionary<string, CBrowserItem>();
        }

        /// <summary>
        /// Items with a null or empty key are ignored, and a duplicate key throws from
        /// Dictionary.Add to the caller.
        /// </summary>
        internal void registerBrowserItem(CBrowserItem _item)
        {
            if (_item._key != null && _item._key.Length>0)
            {
                this.browserItemDict.Add(_item._key, _item);
            }
        }


        public string _navText
        {
            get
            {
                return this.btnText;
            }
        }


        public bool _hasVisu
        {
            get
            {
                return this.hasVisu;
            }
        }

        public CBrowserItem _visuItem
        {
            get
            {
                return this.visuBrowserItem;
            }
        }


        public bool _isVisible
        {
            get
            {
                return this.isVisible;
            }
        }

        /// <summary>
        /// Counts from the last showBrowser call. doHide does not reset the start time, so the
        /// elapsed time keeps growing after hiding. Example: with timeout 120 and a page opened 150
        /// seconds ago, the result is true.
        /// </summary>
        public bool _timeoutReached
        {
            get
            {
                TimeSpan ts = DateTime.Now - this.browserStart;
                return ts.TotalSeconds >= this.browserTimeout;
            }
        }

        /// <summary>
        /// Uses the geometry and background read by onDesignData, so that method must run first;
        /// otherwise the panel is built with size 0. The panel and the host both start hidden.
        /// </summary>
        public void run()
        {
            try
            {
                this.Width = myWidth;
                this.Height = myHeight;
                this.SetValue(Canvas.LeftProperty, (double)myLeft);
                this.SetValue(Canvas.TopProperty, (double)myTop);
                this.Background = new System.Windows.Media.SolidColorBrush(myBgColor);

                if (myIcoBgName != null)
                {
                    this.myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
                }

                this.Visibility = Visibility.Hidden;

                this.host = new System.Windows.Forms.Integration.WindowsFormsHost();
                this.host.Background = new System.Windows.Media.SolidColorBrush(myBgColor);
                this.Children.Add(host);
                this.host.Width = this.Width;
                this.host.Height = this.Height;
                this.host.Visibility = Visibility.Hidden;
            }
            catch (Exception e)
            { CLog.logError(e.ToString()); }
        }

        /// <summary>
        /// Called after an aborted edit. If the panel is still visible, the previous page is
        /// reopened; doShow hides only the browser, not the panel. Otherwise the whole browser view
        /// is aborted through CMain.
        /// </summary>
        internal void onAbortUrlEdit()
        {
            if (this.Visibility == Visibility.Visible)
            {
                this.showBrowser(this.lastUri, this.lastScrollbar);
            }
            else
            {
                CMain._item.abortBrowser();
            }
        }

        public void doShow(CBrowserItem _item)
        {
            if (_item._hasFixUrl)
            {
                this.showBrowser(_item._fixUri, _item._hasScrollbar);
            }
            else
            {
                if (this.Visibility == Visibility.Visible)
                {
                    this.doHide(false);
                }
                _item.editFlexUrl();
            }

        }

        /// <summary>
        /// Records the target for onAbortUrlEdit, disposes any previous control through
        /// doHide(false), and creates a fresh WebBrowser on every call. The finally block makes the
        /// panel visible even when creating the control failed. The host itself stays hidden until
        /// browserDocumentCompleted shows it.
        /// </summary>
        public void showBrowser(Uri _uri, bool _hasScrollbar)
        {
            try
            {
                this.lastUri = _uri;
                this.lastScrollbar = _hasScrollbar;

                this.doHide(false);
                this.browserStart = DateTime.Now;
                this.isVisible = true;
                this.webBrowser = new System.Windows.Forms.WebBrowser();
                this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
                this.webBrowser.ScrollBarsEnabled = _hasScrollbar;
                this.webBrowser.ScriptErrorsSuppressed = true;
                this.webBrowser.DocumentCompleted += this.browserDocumentCompleted;
                this.webBrowser.Url = _uri;
                this.host.Child = this.webBrowser;
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
            finally
            {
                this.Visibility = Visibility.Visible;
            }
        }

        private void browserDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Shows the host only while the panel still counts as showing a page, so a completed
            // load after doHide does not reveal it.
            if (this.isVisible && this.host.Visibility != Visibility.Visible)
            {
                this.host.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// With false, only the hosted browser is removed and the panel keeps its visibility; true
        /// also hides the panel. The inner finally clears the reference and hides the host even if
        /// Stop or Dispose throws. The event is detached before disposal so the old control no
        /// longer calls back.
        /// </summary>
        public void doHide(bool _fullHide)
        {
            try
            {
                try
                {
                    this.isVisible = false;

                    if (this.webBrowser != null)
                    {
                        this.webBrowser.Stop();
                        this.webBrowser.DocumentCompleted -= this.browserDocumentCompleted;
                        this.webBrowser.Dispose();
                    }

                    this.host.Child = null;
                    CPopupBrowserEdit._item.hide();
                }
                finally
                {
                    this.webBrowser = null;

                    this.host.Visibility = Visibility.Hidden;

                    if (_fullHide)
                    {
                        this.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }


        /// <summary>
        /// int.Parse throws on a missing or non-numeric position or size, and that exception
        /// reaches the caller. The color is optional and otherwise keeps the transparent default.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            this.myLeft = int.Parse(_xml.GetAttribute("left"));
            this.myTop = int.Parse(_xml.GetAttribute("top"));

            this.myWidth = int.Parse(_xml.GetAttribute("width"));
            this.myHeight = int.Parse(_xml.GetAttribute("height"));

            this.myIcoBgName = _xml.GetAttribute("ico_bg");

            string bgColor = _xml.GetAttribute("color");
            if (bgColor != null)
            {
                this.myBgColor = CMain.String2Color(bgColor);
            }

        }

        public void onProjectData(XmlReader _xml)
        {
            // TryParse writes 0 when the attribute is missing or invalid, and the range check
            // below turns that into the fallback.
            long.TryParse(_xml.GetAttribute("timeout"), out this.browserTimeout);

            // Accepts 1 to 86400 seconds. "600" stays 600, while "0", "abc" and "90000" all become
            // 120.
            if (this.browserTimeout <= 0 || this.browserTimeout > 24*60*60)
            {
                this.browserTimeout = 2*60;
            }

            // Reads child elements up to the matching end tag, so the reader stops on this
            // element's end.
            if (!_xml.IsEmptyElement)
            {
                string endCheck = _xml.Name;
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endCheck) break;
                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "browser":
                                // Only the first browser element whose group bits overlap the
                                // user's group becomes the visu item. For example, group 6 with
                                // user group 2 gives 6 & 2 = 2, which matches, while group 4 would
                                // not. Elements that do not match are never parsed or registered.
                                if (!this.hasVisu)
                                {
                                    long group = 0;
                                    long.TryParse(_xml.GetAttribute("group"), out group);
                                    if ((group & CHomeServer._item._extUserGroup) > 0)
                                    {
                                        this.btnText = _xml.GetAttribute("text");
                                        this.visuBrowserItem = new CBrowserItem();
                                        this.visuBrowserItem.onProjectData(_xml);
                                        this.hasVisu = true;
                                    }
                                }
                                break;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every registered item into one &lt;urls&gt; element in memory and hands the bytes
        /// to the home server. Only keyed flexible items produce content, and WriteFullEndElement
        /// keeps an explicit end tag even when none do.
        /// </summary>
        internal void saveUrlsToHS()
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = false; // true pretty print, mit Einrückungen etc

                MemoryStream ms = new MemoryStream();
                XmlWriter _xml = System.Xml.XmlWriter.Create(ms);

                _xml.WriteStartDocument();
                _xml.WriteStartElement("urls");
                
                foreach (CBrowserItem urls in this.browserItemDict.Values)
                {
                    urls.saveToXml(_xml);
                }

                _xml.WriteFullEndElement();
                _xml.WriteEndDocument();
                // Closing flushes the writer into the stream; ToArray after it then holds the
                // complete document.
                _xml.Close();

                byte[] urlBuffer = ms.ToArray();

                CHomeServer._item.saveUrls(urlBuffer);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Updates only items already registered from project data, and skips unknown keys. An item
        /// element without a key makes ContainsKey throw; that ends reading, is logged, and leaves
        /// the later items unchanged.
        /// </summary>
        public void readUrls(Stream _xmlStream)
        {
            try
            {
                XmlReader _xml = System.Xml.XmlReader.Create(_xmlStream);

                if (_xml != null)
                {
                    _xml.MoveToContent();
                    if (!_xml.IsEmptyElement)
                    {
                        while (_xml.Read())
                        {
                            if (_xml.NodeType == XmlNodeType.Element)
                            {
                                switch (_xml.Name)
                                {
                                    case "item":
                                        string key = _xml.GetAttribute("key");
                                        if (this.browserItemDict.ContainsKey(key))
                                        {
                                            this.browserItemDict[key].readXml(_xml);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }
}
