/*
 * Collects log entries of three kinds (message, warning, error) in a dockable list view, newest on
 * top, with toolbar buttons that show a count per kind and filter which kinds are listed. The log
 * methods move to the UI thread when needed, then build a row with the text, a tag-derived label
 * and a timestamp, insert it into the view and append it to a master list under a lock.
 * ShowMessages rebuilds the view from that master list according to the checked buttons.
 * Double-click or the Goto menu resolves the selected row's tag to an object and passes it to
 * OnSelect.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Microsoft.Win32;
using de.welvavia.config_net.data;
using WeifenLuo.WinFormsUI.Docking;
using de.welvavia.config_net.ui;
using de.welvavia.config_lib;

namespace de.welvavia.config_net
{
    public partial class FDockMsg : DockContent
    {
        /// <summary>
        /// Signature of the OnSelect callback; Goto can pass null when a transfer log item's ID is
        /// not found in the project.
        /// </summary>
        public delegate void dOnSelect(CMetaObject _obj);
        /// <summary>
        /// Set by the constructor to the most recently created instance; null until one exists.
        /// </summary>
        public static FDockMsg MAIN = null;

        private FDock _Parent;
        /// <summary>
        /// Master list of every logged row in insertion order, oldest first, kept whatever the
        /// filter; each row's ImageKey marks its kind for ShowMessages.
        /// </summary>
        private List<ListViewItem> _Items = new List<ListViewItem>();
        /// <summary>
        /// Padding in pixels per column that ResizeColumns subtracts three times from the text
        /// column.
        /// </summary>
        private static int MAX_SPACE = 8;
        private int _ErrorCnt;
        private int _MsgCnt;
        private int _WarningCnt;
        /// <summary>
        /// Guards _Items and the three counters inside the log methods and ShowMessages.
        /// </summary>
        private object _lockObj = new object();
        public dOnSelect OnSelect;
        private ListViewItem _SelectedItem;

        /// <summary>
        /// InitializeComponent must run first because it creates the controls that the image list,
        /// translation and captions below use.
        /// </summary>
        public FDockMsg(FDock _parent)
        {
            MAIN = this;
            InitializeComponent();
            listView2.SmallImageList = CUiTools.Icons;

            CTranslate.Lng.TranslateForm(this, "f_msg");

            CTranslate.Lng.TranslatePopup(cmsList.Items, "f_msg");


            _Parent = _parent;

            tsbError.Image = CUiTools.Bitmaps.Images["msg_error1.bmp"];
            tsbMsg.Image = CUiTools.Bitmaps.Images["msg_msg1.bmp"];
            tsbWarning.Image = CUiTools.Bitmaps.Images["msg_warning1.bmp"];

            // All counts are still zero here, so each caption uses its plural-form text.
            ShowErrorCnt();
            ShowWarningCnt();
            ShowMsgCnt();
        }

        /// <summary>
        /// The singular key is used only when the count is exactly 1; zero and larger counts use
        /// the N form, formatted with the count.
        /// </summary>
        private void ShowErrorCnt()
        {
            if (_ErrorCnt == 1)
                tsbError.Text = string.Format(CTranslate.Lng.Translate("#f_msg.error_cnt1"), _ErrorCnt);
            else
                tsbError.Text = string.Format(CTranslate.Lng.Translate("#f_msg.error_cntN"), _ErrorCnt);
        }

        private void ShowMsgCnt()
        {
            if (_MsgCnt == 1)
                tsbMsg.Text = string.Format(CTranslate.Lng.Translate("#f_msg.msg_cnt1"), _MsgCnt);
            else
                tsbMsg.Text = string.Format(CTranslate.Lng.Translate("#f_msg.msg_cntN"), _MsgCnt);
        }

        private void ShowWarningCnt()
        {
            if (_WarningCnt == 1)
                tsbWarning.Text = string.Format(CTranslate.Lng.Translate("#f_msg.warning_cnt1"), _WarningCnt);
            else
                tsbWarning.Text = string.Format(CTranslate.Lng.Translate("#f_msg.warning_cntN"), _WarningCnt);
        }

        private void EditListViewItem(ListViewItem _lv)
        {
        }

        /// <summary>
        /// Text for the second column: a CTransferLogItem with ID above 0 yields its project
        /// object's ItemTitle, and a CMetaObject yields its SingleName; a null tag, other types, ID
        /// 0 or less, an unknown ID or a missing Structure give an empty string.
        /// </summary>
        public string GetTagText(object _tag)
        {
            if (_tag != null)
            {
                if (_tag is CTransferLogItem)
                {
                    CMetaObject o = null;
                    if ((_tag as CTransferLogItem).ID > 0)
                    {
                        o = CHsProject.Project.GetItemByID((_tag as CTransferLogItem).ID, false);
                        if (o != null && o.Structure != null)
                            return o.Structure.ItemTitle;
                    }
                }
                else if (_tag is CMetaObject)
                {
                    if ((_tag as CMetaObject).Structure != null)
                        return (_tag as CMetaObject).Structure.SingleName;
                }
            }
            return "";
        }

        /// <summary>
        /// Matches the log methods so Invoke can call them again on the UI thread.
        /// </summary>
        delegate void dLog(string _msg, object _tag);

        public void LogMsg(string _msg, object _tag)
        {
            // Invoke blocks until the UI thread has run this same method with the same arguments,
            // and the return keeps the row from being added twice.
            if (listView2.InvokeRequired)
            {
                listView2.Invoke(new dLog(LogMsg), _msg, _tag);
                return;
            }

            

            ListViewItem lm = new ListViewItem(_msg);
            lm.ImageKey = "message.ico";
            lm.SubItems.Add(GetTagText(_tag));
            lm.SubItems.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString());
            lm.Tag = _tag;
            lm.ToolTipText = _msg;
            // Index 0 puts the newest row on top, the same order ShowMessages produces.
            listView2.Items.Insert(0, lm);
            lock (_lockObj)
            {
                _Items.Add(lm);
                _MsgCnt++;
                ShowMsgCnt();
            }
        }

        /// <summary>
        /// Same steps as LogMsg; the "warning.ico" key is what ShowMessages matches for the warning
        /// filter.
        /// </summary>
        public void LogWarning(string _msg, object _tag)
        {
            if (listView2.InvokeRequired)
            {
                listView2.Invoke(new dLog(LogWarning), _msg, _tag);
                return;
            }

            ListViewItem lm = new ListViewItem(_msg);
            lm.ImageKey = "warning.ico";
            lm.SubItems.Add(GetTagText(_tag));
            lm.SubItems.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString());
            lm.Tag = _tag;
            lm.ToolTipText = _msg;
            listView2.Items.Insert(0, lm);
            lock (_lockObj)
            {
                _Items.Add(lm);
                _WarningCnt++;
                ShowWarningCnt();
            }
        }

        /// <summary>
        /// Same steps as LogMsg; the "error.ico" key is what ShowMessages matches for the error
        /// filter.
        /// </summary>
        public void LogError(string _msg, object _tag)
        {
            if (listView2.InvokeRequired)
            {
                listView2.Invoke(new dLog(LogError), _msg, _tag);
                return;
            }

            ListViewItem lm = new ListViewItem(_msg);
            lm.ImageKey = "error.ico";
            lm.SubItems.Add(GetTagText(_tag));
            lm.SubItems.Add(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString());
            lm.Tag = _tag;
            lm.ToolTipText = _msg;
            listView2.Items.Insert(0, lm);
            lock (_lockObj)
            {
                _Items.Add(lm);
                _ErrorCnt++;
                ShowErrorCnt();
            }
        }

        /// <summary>
        /// Date gets 150, type 120, and text gets the rest minus 3 × MAX_SPACE: a client width of
        /// 600 gives 600 − 150 − 120 − 24 = 306; a width of 350 gives 56, below 100, so the text
        /// column is set to 150.
        /// </summary>
        public void ResizeColumns()
        {
            listView2.BeginUpdate();
            try
            {
                int w = 0;
                colMsgDate.Width = 150;
                colMsgType.Width = 120;

                w = listView2.ClientSize.Width - colMsgDate.Width - colMsgType.Width - MAX_SPACE * 3;
                if (w < 100) w = 150;
                colMsgText.Width = w;
            }
            finally
            {
                listView2.EndUpdate();
            }

        }

        private void listView2_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reports this panel to the parent on every visibility change.
        /// </summary>
        private void FDockMsg_VisibleChanged(object sender, EventArgs e)
        {
            if (_Parent != null)
                _Parent.SetClose(this);
        }

        /// <summary>
        /// Walks _Items from the end so the newest row lands first. A row has one ImageKey, so it
        /// is added at most once: with items [msg, err, warn] and only errors checked, only err is
        /// shown.
        /// </summary>
        private void ShowMessages()
        {
            int i;
            lock(_lockObj)
            {
                listView2.BeginUpdate();
                try
                {
                    listView2.Items.Clear();
                    for (i = _Items.Count - 1; i >= 0; i--)
                    {
                        if (tsbError.Checked && _Items[i].ImageKey.CompareTo("error.ico") == 0)
                            listView2.Items.Add(_Items[i]);

                        if (tsbWarning.Checked && _Items[i].ImageKey.CompareTo("warning.ico") == 0)
                            listView2.Items.Add(_Items[i]);

                        if (tsbMsg.Checked && _Items[i].ImageKey.CompareTo("message.ico") == 0)
                            listView2.Items.Add(_Items[i]);
                    }
                }
                finally
                {
                    listView2.EndUpdate();
                }
            }
        }

        /// <summary>
        /// CheckOnClick flips Checked before Click fires, so ShowMessages sees the new filter
        /// state.
        /// </summary>
        private void tsbError_Click(object sender, EventArgs e)
        {
            ShowMessages();
        }

        private void tsbWarning_Click(object sender, EventArgs e)
        {
            ShowMessages();
        }

        private void tsbMsg_Click(object sender, EventArgs e)
        {
            ShowMessages();
        }

        /// <summary>
        /// A CTransferLogItem tag is looked up by ID, and the result, possibly null, goes to
        /// OnSelect; a CMetaObject tag goes directly; with no selection, no tag or another tag type
        /// nothing happens.
        /// </summary>
        private void Goto()
        {
            if (_SelectedItem != null)
            {
                if (_SelectedItem.Tag != null)
                {
                    if (_SelectedItem.Tag is CTransferLogItem)
                    {
                        CTransferLogItem _li = _SelectedItem.Tag as CTransferLogItem;
                        CMetaObject o = CHsProject.Project.GetItemByID(_li.ID, false);
                        if (OnSelect != null)
                            OnSelect(o);
                    }
                    else if (_SelectedItem.Tag is CMetaObject)
                    {
                        if (OnSelect != null)
                            OnSelect(_SelectedItem.Tag as CMetaObject);
                    }
                }
            }
        }

        private void listView2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Goto();
        }

        private void listView2_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// MultiSelect is off, so at most one row is selected; _SelectedItem follows it or becomes
        /// null.
        /// </summary>
        private void listView2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView2.SelectedItems.Count > 0)
                _SelectedItem = listView2.SelectedItems[0];
            else
                _SelectedItem = null;
        }

        private void listView2_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {

        }

        private void listView2_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {

        }

        /// <summary>
        /// Empties both the master list and the view and sets all three counters to zero, then
        /// refreshes their captions.
        /// </summary>
        private void miClear_Click(object sender, EventArgs e)
        {
            _Items.Clear();
            listView2.Items.Clear();
            _MsgCnt = 0;
            _WarningCnt = 0;
            _ErrorCnt = 0;
            ShowErrorCnt();
            ShowWarningCnt();
            ShowMsgCnt();
        }

        private void miGoto_Click(object sender, EventArgs e)
        {
            Goto();
        }

        /// <summary>
        /// Goto is enabled only for exactly one selected row that carries a tag.
        /// </summary>
        private void cmsList_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            miGoto.Enabled = listView2.SelectedItems.Count == 1 && listView2.SelectedItems[0].Tag != null;
        }
    }
}
