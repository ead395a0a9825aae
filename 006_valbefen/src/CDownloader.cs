/*
 * Runs a FIFO queue of downloads one at a time and hands each result to that item's callback on
 * the UI dispatcher. Callers enqueue items with addDownload, then call run. run builds the server
 * URL prefix from CConfig and starts tryDownload. Each finished web download re-enters tryDownload
 * through onDownloadDataCompleted. Items with an alternate path are read from local files instead
 * of the server. When the queue is empty, the all-complete callback is invoked; haltDownload
 * clears the queue and that callback to end a run early.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using hs_client_framework;

namespace valbefen
{
    class CDownloader
    {
        /// <summary>
        /// One WebClient serves the whole queue, and the next request is only started from the
        /// completion handler, so one server request is in flight at a time.
        /// </summary>
        private WebClient webClient;
        private Queue <CDownloadItem> itemList;
        private dlgOnAllComplete onAllComplete;
        /// <summary>
        /// Path or URL of the current item, kept only to give error log entries context.
        /// </summary>
        private string activeDownload = "";
        private string mySessKey;
        private string myUrlPräfix;
        public delegate void dlgOnAllComplete();
        public delegate void dlgOnDownloadComplete(CDownloadItem _item);

        /************************************
         * 
         * ****************************/
        public CDownloader()
        {
            itemList = new Queue<CDownloadItem>();
        }
        
        /**************************************
         * 
         * ************************************/
        public void addDownload(string _url, dlgOnDownloadComplete _onDownloadComplete, string _alternate)
        {
            try
            {
                CDownloadItem item = new CDownloadItem();
                item._url = _url;
                item._onDownloadComplete = _onDownloadComplete;
                item._alternate = _alternate;
                itemList.Enqueue(item);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /**************************************
         * 
         * ************************************/
        public void addDownload(string _url, dlgOnDownloadComplete _onDownloadComplete, object _info, string _alternate)
        {
            try
            {
                CDownloadItem item = new CDownloadItem();
                item._url = _url;
                item._onDownloadComplete = _onDownloadComplete;
                item._info = _info;
                item._alternate = _alternate;
                itemList.Enqueue(item);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /**************************************
         * without alternate file: always fetched from the server
         * ************************************/
        public void addDownload(string _url, dlgOnDownloadComplete _onDownloadComplete)
        {
            addDownload(_url, _onDownloadComplete, null, null);
        }
        public void addDownload(string _url, dlgOnDownloadComplete _onDownloadComplete, object _info)
        {
            addDownload(_url, _onDownloadComplete, _info, null);
        }
        /**************************************
         * 
         * ************************************/
        public void run(string _sessKey, dlgOnAllComplete _onAllComplete)
        {
            try
            {
                mySessKey = _sessKey;
                onAllComplete = _onAllComplete;
                webClient = new WebClient();
                // Each completion event starts the next item, which keeps the queue sequential.
                webClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(onDownloadDataCompleted);
                myUrlPräfix = "http://" + CConfig.homeServerIp + ":" + CConfig.homeServerPort.ToString() + "/quad/";
                tryDownload();
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /************************************
         * 
         * **********************************/
        private void tryDownload()
        {
            try
            {
                try
                {
                    if (itemList.Count > 0)
                    {
                        CDownloadItem item = itemList.Dequeue();
                        // Local files are read synchronously. The method then recurses straight to
                        // the next item, one stack frame per consecutive local item.
                        if (item._alternate != null && item._alternate.Length > 0)
                        {
                            string fileName = item._alternate + item._url;
                            activeDownload = fileName;
                            item._dataBuffer = File.ReadAllBytes(fileName);
                            if (item._onDownloadComplete != null)
                            {
                                // Dispatcher.Invoke blocks until the callback has run on the UI
                                // thread, so item callbacks never overlap and each finishes before
                                // the next item starts.
                                CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, (dlgOnDownloadComplete)item._onDownloadComplete, item);
                            }
                            tryDownload();
                        }
                        else
                        {
                            string url = myUrlPräfix + item._url + "?" + mySessKey;
                            activeDownload = url;
                            Uri uri = new Uri(url);
                            // The item travels as user state and comes back as e.UserState in the
                            // completion handler.
                            webClient.DownloadDataAsync(uri, item);
                        }
                    }
                    else
                    {
                        // Reached once the queue is empty. After haltDownload this callback is
                        // null, so nothing is called.
                        if (onAllComplete != null)
                        {
                            CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, (dlgOnAllComplete)onAllComplete);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failing item, such as a missing local file or an invalid URI, is logged
                    // with its path and stops the whole queue.
                    CLog.logError(activeDownload + "\r\n" + e.ToString());
                    haltDownload();
                    if (onAllComplete != null)
                    {
                        CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, (dlgOnAllComplete)onAllComplete);
                    }
                }
            }
            catch
            {
            }
        }
        /*************************************************************
         * webClient.DownloadDataAsync
         * ***********************************************************/
        private void onDownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            try
            {
                try
                {
                    // Reading e.Result throws when the download ended in an error, which sends
                    // control to the inner catch below.
                    if (e.Cancelled == false && e.Result != null)
                    {
                        CDownloadItem item = (CDownloadItem)e.UserState;
                        if (item._onDownloadComplete != null)
                        {
                            item._dataBuffer = e.Result;
                            CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, (dlgOnDownloadComplete)item._onDownloadComplete, item);
                        }
                    }
                    else
                    {
                        // Cancelled downloads, including those ended by haltDownload, are only
                        // logged; the queue then goes on with whatever is left in it.
                        CLog.logError("Abbruch Download ");
                    }
                }
                catch (Exception ex)
                {
                    CLog.logError(activeDownload+ "\r\n" + ex.ToString());
                    // While the home server state is 1 or lower, a failed download halts the queue
                    // and calls shutdown with 1. In other states the error is only logged and the
                    // next item runs.
                    if (CHomeServer._item._state <= 1)
                    {
                        haltDownload();
                        CMain._item.callShutdown(1);
                    }
                }
                // Runs after success and after failure, so the queue advances either way. After
                // haltDownload it finds an empty queue and a null callback.
                tryDownload();
            }
            catch
            {
            }
        }
        /************************************************
         * 
         * ******************************************/
        public void haltDownload()
        {
            try
            {
                onAllComplete = null;
                if (itemList != null)
                {
                    itemList.Clear();
                }
                if (webClient != null)
                {
                    webClient.CancelAsync();
                }
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }
}
