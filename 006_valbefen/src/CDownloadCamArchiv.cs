/*
 * Fetches the picture list for one camera key and delivers each picture's date and id strings
 * through a single callback. run queues one CDownloader request. onItemComplete parses the reply,
 * invokes the callback and then clears it. Because of that, the following onAllComplete only calls
 * the callback, with (0, null, null), when no item result was delivered: on a failed or cancelled
 * download, a parse exception, or a key of zero or less.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using hs_client_framework;

namespace valbefen
{
    public class CDownloadCamArchiv
    {
        private int myKey = 0;
        private CQuadEnvironment.DelegateCamArchivComplete myOnComplete;
        private CDownloader myDownloader;
    
        /******************************
        * 
        ******************************/
        public CDownloadCamArchiv(int _key)
        {
            myKey = _key;
        }

        public void run(string _sessKey, CQuadEnvironment.DelegateCamArchivComplete _onComplete)
        {
            try
            {
                myOnComplete = _onComplete;
                // Keys of zero or less skip the request and report (0, null, null) straight away.
                if (myKey > 0)
                {
                    myDownloader = new CDownloader();
                    // Request path is camarch/list/<key>; no info object is needed because the
                    // instance itself holds the key.
                    myDownloader.addDownload("camarch/list/" + myKey.ToString(), onItemComplete, null);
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
                    string[] date = null;
                    string[] id = null;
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
                                        case "camarch":
                                            // The camarch element gives the number of pictures and
                                            // sizes both arrays. A missing count attribute throws,
                                            // so the error is logged and onAllComplete later
                                            // reports (0, null, null).
                                            int count = int.Parse(xml.GetAttribute("count"));
                                            if (count < 1 || count > 1000)
                                            {
                                                // This continue resumes the enclosing while loop, so
                                                // a count outside 1 to 1000 leaves both arrays null.
                                                continue;
                                            }
                                            date = new string[count];
                                            id = new string[count];
                                            break;
                                        case "pic":
                                            // pic elements fill slots in document order. Elements
                                            // before a valid camarch element, or beyond its count,
                                            // are dropped while idx still advances. Example: count
                                            // 2 with three pic elements keeps only the first two.
                                            if (date != null && date.Length > idx)
                                            {
                                                date[idx] = xml.GetAttribute("date");
                                                id[idx] = xml.GetAttribute("id");
                                            }
                                            idx++;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // date and id are still null when the reply had no usable camarch element; the
                    // callback then gets the key with null arrays.
                    myOnComplete(myKey, date, id);
                    // Clearing the callback keeps onAllComplete from sending the (0, null, null)
                    // signal after a real result.
                    myOnComplete = null;
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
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
