/*
 * Fetches archived messages for one key, with the requested count in the request path, and
 * delivers their date and text strings through a single callback. run queues one CDownloader
 * request. onItemComplete parses the reply, calls the callback and clears it. onAllComplete then
 * reports (0, null, null) only if no result went out: after a failed or cancelled download, a
 * parse exception, or a non-positive key or count.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using hs_client_framework;

namespace valbefen
{
    public class CDownloadMsgArchiv
    {
        private int myKey = 0;
        private int myCount = 0;
        private CQuadEnvironment.DelegateMsgArchivComplete myOnComplete;
        private CDownloader myDownloader;
    
        /******************************
        * 
        ******************************/
        public CDownloadMsgArchiv(int _key, int _count)
        {
            myKey = _key;
            myCount = _count;
        }

        public void run(string _sessKey, CQuadEnvironment.DelegateMsgArchivComplete _onComplete)
        {
            try
            {
                myOnComplete = _onComplete;
                // Both key and count must be positive; otherwise nothing is requested and the
                // caller gets (0, null, null) at once.
                if (myKey > 0 && myCount > 0)
                {
                    myDownloader = new CDownloader();
                    // Request path is msg/<key>/<count>.
                    myDownloader.addDownload("msg/" + myKey.ToString() + "/" + myCount.ToString(), onItemComplete, null);
                    myDownloader.run(_sessKey, onAllComplete);
                }
                else
                {
                    onAllComplete();
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        private void onItemComplete(CDownloadItem _item)
        {
            try
            {
                if (myOnComplete != null)
                {
                    string[] date = null;;
                    string[] msg = null;
                    int idx = 0;
                    if (_item._dataBuffer != null && _item._dataBuffer.Length > 0)
                    {
                        XmlReader xml = XmlReader.Create(new MemoryStream(_item._dataBuffer));
                        xml.MoveToContent();

                        if (!xml.IsEmptyElement)
                        {
                            string superName = xml.Name; ;
                            while (xml.Read())
                            {
                                if ((xml.NodeType == XmlNodeType.EndElement) && (xml.Name == superName))
                                {
                                    break;
                                }
                                if (xml.NodeType == XmlNodeType.Element)
                                {
                                    switch (xml.Name)
                                    {
                                        case "msgarch":
                                            // The reply's own count attribute sizes the arrays,
                                            // not myCount. Values outside 1 to 1000 skip the
                                            // allocation through the continue below, leaving both
                                            // arrays null.
                                            int count = int.Parse(xml.GetAttribute("count"));
                                            if (count < 1 || count > 1000)
                                            {
                                                continue;
                                            }
                                            date = new string[count];
                                            msg = new string[count];
                                            break;
                                        case "msg":
                                            // msg elements fill slots in document order. Elements
                                            // that come before a valid msgarch element, or beyond
                                            // its count, are dropped while idx still counts.
                                            if (date != null && date.Length > idx)
                                            {
                                                date[idx] = xml.GetAttribute("date");
                                                // The message body is read from the text attribute,
                                                // not from element content.
                                                msg[idx] = xml.GetAttribute("text");
                                            }
                                            idx++;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // Reports the key with both arrays, which are null when no valid msgarch
                    // element was found.
                    myOnComplete(myKey, date, msg);
                    // Clearing the callback keeps onAllComplete from following a real result with
                    // (0, null, null).
                    myOnComplete = null;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /// <summary>
        /// Reached after the queue drains or straight from run. It only calls the callback if
        /// onItemComplete never delivered.
        /// </summary>
        private void onAllComplete()
        {
            try
            {
                if (myOnComplete != null)
                {
                    myOnComplete(0, null, null);
                }
                myDownloader = null;
                myOnComplete = null;
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }
}
