/*
 * Fetches archive statistics for each key from the home server and hands each key's parsed block
 * values to a caller callback. The constructor stores the query parameters. run queues one
 * CDownloader request per key and starts them. CDownloader then calls onItemComplete on the UI
 * dispatcher once per finished download, and calls onAllComplete after the queue drains. run
 * stores both callbacks and onAllComplete releases them, so an instance serves one run at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using System.Globalization;
using hs_client_framework;

namespace valbefen
{
    public class CDownloadArchiv
    {
        /// <summary>
        /// Start of the archive window; every request path carries it formatted as yyMMddHHmm.
        /// </summary>
        private DateTime myStart = DateTime.MaxValue;
        private int myBlockSize;
        private int myBlockCount;
        /// <summary>
        /// myKeys and myPrec are indexed in parallel: entry i of myPrec goes into the request for
        /// entry i of myKeys.
        /// </summary>
        private int[] myKeys;
        private int[] myPrec;
        private CQuadEnvironment.DelegateArchivItemComplete myOnItemComplete;
        private CQuadEnvironment.DelegateArchivComplete myOnComplete;
        private CDownloader myDownloader;
        /// <summary>
        /// Replies are parsed with '.' as the decimal separator, independent of the thread culture.
        /// </summary>
        private System.Globalization.NumberFormatInfo nfi;
    
        /******************************
        * 
        ******************************/
        public CDownloadArchiv(DateTime _start, int _blockSize, int _blockCount, int [] _keys, int [] _prec)
        {
            try
            {
                myStart = _start;
                myBlockSize = _blockSize;
                myBlockCount = _blockCount;
                myKeys = _keys;
                myPrec = _prec;
                nfi = new NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        public void run(string _sessKey, CQuadEnvironment.DelegateArchivItemComplete _onItemComplete, CQuadEnvironment.DelegateArchivComplete _onComplete)
        {
            try
            {
                myOnItemComplete = _onItemComplete;
                myOnComplete = _onComplete;
                string tim = myStart.ToString("yyMMddHHmm");
                // With no keys, no downloader is created and the completion callback runs at once,
                // synchronously, inside run.
                if (myKeys != null && myKeys.Length > 0)
                {
                    myDownloader = new CDownloader();
                    for (int i = 0; i < myKeys.Length; i++)
                    {
                        // Path shape is arch/<key>/<yyMMddHHmm>/<blockSize>/<blockCount>/<prec>.
                        // The key also goes in as the item's info object, so onItemComplete can
                        // tell which request finished.
                        myDownloader.addDownload("arch/" + myKeys[i].ToString() + "/" + tim + "/" + myBlockSize.ToString() + "/" + myBlockCount.ToString() + "/" + myPrec[i].ToString(),
                            onItemComplete, myKeys[i], null);
                    }
                    // CDownloader adds the server address in front of the path and the session key
                    // after it. It calls onAllComplete after the last queued item.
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
        /// <summary>
        /// Called on the UI dispatcher once per finished key, in queue order.
        /// </summary>
        private void onItemComplete(CDownloadItem _item)
        {
            try
            {
                if (myOnItemComplete != null)
                {
                    // One slot per block. Slots without a matching row stay zero, so an empty
                    // reply still reports all-zero arrays for the key.
                    int[] count = new int[myBlockCount];
                    double[] sum = new double[myBlockCount];
                    double[] min = new double[myBlockCount];
                    double[] max = new double[myBlockCount];
                    // Unboxes the key that run passed as the item's info.
                    int key = (int)_item._info;
                    int idx = 0;
                    if (_item._dataBuffer != null && _item._dataBuffer.Length > 0)
                    {
                        XmlReader xml = XmlReader.Create(new MemoryStream(_item._dataBuffer));
                        // MoveToContent places the reader on the root element; the loop below
                        // stops at that element's closing tag.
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
                                        case "row":
                                            // Rows fill slots in document order, so the first row
                                            // goes to block 0. If a row lacks an attribute, Parse
                                            // throws, and this key's callback is skipped; the
                                            // error is only logged.
                                            count[idx] = int.Parse(xml.GetAttribute("count"));
                                            sum[idx] = double.Parse(xml.GetAttribute("sum"), nfi);
                                            min[idx] = double.Parse(xml.GetAttribute("min"), nfi);
                                            max[idx] = double.Parse(xml.GetAttribute("max"), nfi);
                                            idx++;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    myOnItemComplete(key, count, sum, min, max);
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
                    myOnComplete();
                }
                // Dropping the callbacks ends this run; any later onItemComplete finds
                // myOnItemComplete null and returns without reporting.
                myDownloader = null;
                myOnItemComplete = null;
                myOnComplete = null;
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }

}
