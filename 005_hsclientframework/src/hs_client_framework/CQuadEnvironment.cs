/*
 * Acts as one shared hub between hosted content and its host application. The host fills in the
 * set-only callback properties and the main canvas, window, system id and scale values. Content
 * then calls the public methods, each of which forwards to the matching callback and does nothing
 * while that callback is unset. Broadcasts and user-definition uploads are marshalled onto the
 * main canvas dispatcher, while the rest run on the caller's thread. Foreground and clear-popup
 * handlers are kept in lists and called in turn by forgroundChanged and clearPopups.
 */
using System;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
namespace hs_client_framework
{
    public class CQuadEnvironment
    {
        /// <summary>
        /// Backing field for _item; it is created on the first read of _item and never reset in
        /// this class.
        /// </summary>
        private static CQuadEnvironment myItem;

        // callbacks
        private DelegateSendBroadcast _cbSendBroadcast;
        private DelegateUploadUserDef _cbUploadUserDef;
        private DelegateRegisterTag _cbRegisterTag;
        private DelegateWriteTagNum _cbWriteTagNum;
        private DelegateToggleTagNum _cbToggleTagNum;
        private DelegateWriteTagText _cbWriteTagText;
        private DelegateGetArchiv _cbGetArchiv;
        private DelegateGetMsgArchiv _cbGetMsgArchiv;
        private DelegateGetCamArchiv _cbGetCamArchiv;
        private DelegateBuildCamArchivPicUrl _cbBuildCamArchivPicUrl;
        private DelegateCallSequenceCmd _cbCallSequenceCmd;
        private DelegateCallSceneCmd _cbCallSceneCmd;
        private DelegateOnTopAndClearPopups _cbOnTopAndClearPopups;
        private DelegateOnTopEnqueue _cbOnTopEnqueue;

        /// <summary>
        /// Set by the host. sendBroadcast and uploadUserDef dereference it, so it must be assigned
        /// before either is called while its callback is set.
        /// </summary>
        private Canvas _mainCanvas;
        private Window _mainWindow;
        /// <summary>
        /// Both scale factors start at -1 and keep that value until the host assigns them;
        /// scaleImage and scaleCamera start at 0.
        /// </summary>
        private double _scaleWidth = -1;
        private double _scaleHeight = -1;
        private int _scaleImage;
        private int _scaleCamera;
        private string _systemId;

        /// <summary>
        /// Lazy accessor: the first read creates the instance and later reads return the same one,
        /// so every caller shares the callbacks and settings stored on it.
        /// </summary>
        public static CQuadEnvironment _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CQuadEnvironment();
                }
                return myItem;
            }
        }
        /// <summary>
        /// The callback properties are set-only. The stored delegates are reached only through the
        /// wrapper methods below, which test them for null first.
        /// </summary>
        public DelegateSendBroadcast cbSendBroadcast
        {
            set
            {
                _cbSendBroadcast = value;
            }
        }
        public DelegateUploadUserDef cbUploadUserDef
        {
            set
            {
                _cbUploadUserDef = value;
            }
        }
        public DelegateRegisterTag cbRegisterTag
        {
            set
            {
                _cbRegisterTag = value;
            }
        }
        public DelegateWriteTagNum cbWriteTagNum
        {
            set
            {
                _cbWriteTagNum = value;
            }
        }
        public DelegateCallSequenceCmd cbCallSequenceCmd
        {
            set
            {
                _cbCallSequenceCmd = value;
            }
        }
        public DelegateCallSceneCmd cbCallSceneCmd
        {
            set
            {
                _cbCallSceneCmd = value;
            }
        }
        public DelegateToggleTagNum cbToggleTagNum
        {
            set
            {
                _cbToggleTagNum = value;
            }
        }
        public DelegateWriteTagText cbWriteTagText
        {
            set
            {
                _cbWriteTagText = value;
            }
        }
        public DelegateGetArchiv cbGetArchiv
        {
            set
            {
                _cbGetArchiv = value;
            }
        }
        public DelegateGetMsgArchiv cbGetMsgArchiv
        {
            set
            {
                _cbGetMsgArchiv = value;
            }
        }
        public DelegateGetCamArchiv cbGetCamArchiv
        {
            set
            {
                _cbGetCamArchiv = value;
            }
        }
        public DelegateBuildCamArchivPicUrl cbBuildCamArchivPicUrl
        {
            set
            {
                _cbBuildCamArchivPicUrl = value;
            }
        }
        public DelegateOnTopAndClearPopups cbOnTopAndClearPopups
        {
            set
            {
                _cbOnTopAndClearPopups = value;
            }
        }
        public DelegateOnTopEnqueue cbOnTopEnqueue
        {
            set
            {
                _cbOnTopEnqueue = value;
            }
        }
        public Canvas mainCanvas
        {
            get
            {
                return _mainCanvas;
            }
            set
            {
                _mainCanvas = value;
            }
        }
        public Window mainWindow
        {
            get
            {
                return _mainWindow;
            }
            set
            {
                _mainWindow = value;
            }
        }
        public string systemId
        {
            get
            {
                return _systemId;
            }
            set
            {
                _systemId = value;
            }
        }
        public double scaleWidth
        {
            get
            {
                return _scaleWidth;
            }
            set
            {
                _scaleWidth = value;
            }
        }
        public double scaleHeight
        {
            get
            {
                return _scaleHeight;
            }
            set
            {
                _scaleHeight = value;
            }
        }
        public int scaleImage
        {
            get
            {
                return _scaleImage;
            }
            set
            {
                _scaleImage = value;
            }
        }
        public int scaleCamera
        {
            get
            {
                return _scaleCamera;
            }
            set
            {
                _scaleCamera = value;
            }
        }
        /// <summary>
        /// Runs the broadcast callback synchronously on the main canvas dispatcher at Send
        /// priority, so it goes ahead of other queued dispatcher work. Invoke passes _key as the
        /// first argument and _value in the trailing array, which matches DelegateSendBroadcast. A
        /// caller on another thread blocks until the callback returns.
        /// </summary>
        public void sendBroadcast(string _key, string _value)
        {
            if (_cbSendBroadcast != null)
            {
                _mainCanvas.Dispatcher.Invoke(DispatcherPriority.Send, _cbSendBroadcast, _key, new Object[] { _value });
            }
        }
        /// <summary>
        /// Uses the same dispatcher marshalling as sendBroadcast, with _id first and the byte array
        /// in the trailing argument array.
        /// </summary>
        public void uploadUserDef(int _id, byte[] _data)
        {
            if (_cbUploadUserDef != null)
            {
                _mainCanvas.Dispatcher.Invoke(DispatcherPriority.Send, _cbUploadUserDef, _id, new Object[] { _data });
            }
        }
        /// <summary>
        /// Unlike the two methods above, this and the following wrappers call their callback
        /// directly on the calling thread. _onTagChanged is handed over as is, so any later call to
        /// it is up to the registered callback.
        /// </summary>
        public void registerTag(int _tagId, DelegateOnTagChanged _onTagChanged)
        {
            if (_cbRegisterTag != null)
            {
                _cbRegisterTag(_tagId, _onTagChanged);
            }
        }
        public void writeTagNum(int _tagId, double _numValue)
        {
            if (_cbWriteTagNum != null)
            {
                _cbWriteTagNum(_tagId, _numValue);
            }
        }
        public void toggleTagNum(int _tagId, double _numValue)
        {
            if (_cbToggleTagNum != null)
            {
                _cbToggleTagNum(_tagId, _numValue);
            }
        }
        public void writeTagText(int _tagId, string _textValue)
        {
            if (_cbWriteTagText != null)
            {
                _cbWriteTagText(_tagId, _textValue);
            }
        }
        public void callSequenceCmd(int _seqId, int _cmd)
        {
            if (_cbCallSequenceCmd != null)
            {
                _cbCallSequenceCmd(_seqId, _cmd);
            }
        }
        public void callSceneCmd(int _scId, int _cmd)
        {
            if (_cbCallSceneCmd != null)
            {
                _cbCallSceneCmd(_scId, _cmd);
            }
        }
        /// <summary>
        /// Shorthand that passes position 0.
        /// </summary>
        public void onTopAndClearPopups(IQuadContent _instance)
        {
            onTopAndClearPopups(_instance, 0);
        }
        public void onTopAndClearPopups(IQuadContent _instance, int _pos)
        {
            if (_cbOnTopAndClearPopups != null)
            {
                _cbOnTopAndClearPopups(_instance, _pos);
            }
        }
        /// <summary>
        /// Shorthand that passes position 0; _priority and _lease go through unchanged.
        /// </summary>
        public void onTopEnqueue(IQuadContent _instance, int _priority, int _lease)
        {
            onTopEnqueue(_instance, _priority, _lease, 0);
        }
        public void onTopEnqueue(IQuadContent _instance, int _priority, int _lease, int _pos)
        {
            if (_cbOnTopEnqueue != null)
            {
                _cbOnTopEnqueue(_instance, _priority, _lease, _pos);
            }
        }
        /// <summary>
        /// Forwards every argument unchanged. Results arrive only through _onItemComplete and
        /// _onComplete, and if no callback is set, neither of them is ever called.
        /// </summary>
        public void getArchiv(DateTime _start, int _blockSize, int _blockCount, int[] _keys, int[] _prec,
                              DelegateArchivItemComplete _onItemComplete, DelegateArchivComplete _onComplete)
        {
           if (_cbGetArchiv != null)
            {
               _cbGetArchiv(_start,_blockSize,_blockCount,_keys,_prec,_onItemComplete,_onComplete);
            }
        }
        /// <summary>
        /// As with getArchiv, _onComplete is never called when no callback is set.
        /// </summary>
        public void getMsgArchiv(int _key, int _count, DelegateMsgArchivComplete _onComplete)
        {
            if (_cbGetMsgArchiv != null)
            {
                _cbGetMsgArchiv(_key, _count, _onComplete);
            }
        }
        public void getCamArchiv(int _key, DelegateCamArchivComplete _onComplete)
        {
            if (_cbGetCamArchiv != null)
            {
                _cbGetCamArchiv(_key,_onComplete);
            }
        }
        /// <summary>
        /// Returns null when no URL builder has been set, so callers must handle a null Uri.
        /// </summary>
        public Uri buildCamArchivPicUrl(int _archivKey, int _picKey)
        {
            Uri uri = null;
            if (_cbBuildCamArchivPicUrl != null)
            {
                uri = _cbBuildCamArchivPicUrl(_archivKey, _picKey);
            }
            return uri;
        }
        /// <summary>
        /// Current foreground state. It is true until forgroundChanged says otherwise, and each new
        /// foreground handler receives it at once.
        /// </summary>
        private bool isFront = true;
        /// <summary>
        /// Handlers are only ever added, and nothing in this class removes them, so a handler
        /// registered twice is called twice.
        /// </summary>
        private List<DelegateOnForegroundChanged> foregroundChangeList = new List<DelegateOnForegroundChanged>(); 
        /// <summary>
        /// Adds the handler before calling it with the current state, so a handler that throws here
        /// stays registered; the exception is logged, not rethrown. A null handler is ignored.
        /// </summary>
        public void registerForegroundChange(DelegateOnForegroundChanged _onForegroundChanged)
        {
            try
            {
                if(_onForegroundChanged != null)
                {
                    foregroundChangeList.Add(_onForegroundChanged);
                    _onForegroundChanged(isFront);
                }
            }
            catch(Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        private List<DelegateOnClearPopups> clearPopupsList = new List<DelegateOnClearPopups>(); 
        /// <summary>
        /// Null handlers are ignored. Unlike registerForegroundChange, the handler is not called
        /// when it is registered.
        /// </summary>
        public void registerClearPopups(DelegateOnClearPopups _onClearPopups)
        {
            try
            {
                if(_onClearPopups != null)
                {
                    clearPopupsList.Add(_onClearPopups);
                }
            }
            catch(Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        /// <summary>
        /// Stores the new state first, so a handler registered from inside the loop is given the
        /// new value on registration. The loop then calls a snapshot of the list, so a handler
        /// added during the loop is not called by this pass. Each handler's exception is swallowed,
        /// so one failing handler does not stop the rest.
        /// </summary>
        public void forgroundChanged(bool _isFront)
        {
            isFront = _isFront;
            foreach(DelegateOnForegroundChanged fcb in foregroundChangeList.ToArray())
            {
                try
                {
                    fcb(isFront);
                }
                catch{}
            }
        }
        /// <summary>
        /// Enumerates the live list, not a copy, so a handler that calls registerClearPopups during
        /// this loop makes the enumeration throw outside the per-handler try. Exceptions inside a
        /// handler are swallowed one handler at a time.
        /// </summary>
        public void clearPopups()
        {
            foreach(DelegateOnClearPopups cb in clearPopupsList)
            {
                try
                {
                    cb();
                }
                catch{}
            }
        }
        /// <summary>
        /// Delegate types shared by host and content: the host sets the callback types above, and
        /// content supplies the handler types such as DelegateOnTagChanged and the archive
        /// completion delegates.
        /// </summary>
        public delegate void DelegateOnTagChanged(int _tagId, double _numValue, string _textValue);
        public delegate void DelegateSendBroadcast(string _key, string _value);
        public delegate void DelegateUploadUserDef(int _id, byte[] _data);
        public delegate void DelegateRegisterTag(int _tagId, DelegateOnTagChanged _onTagChanged);
        public delegate void DelegateWriteTagNum(int _tagId, double _numValue);
        public delegate void DelegateToggleTagNum(int _tagId, double _numValue);
        public delegate void DelegateWriteTagText(int _tagId, string _textValue);
        public delegate void DelegateCallSequenceCmd(int _seqId, int _cmd);
        public delegate void DelegateCallSceneCmd(int _scId, int _cmd);
        public delegate void DelegateOnTopAndClearPopups(IQuadContent _instance, int _pos);
        public delegate void DelegateOnTopEnqueue(IQuadContent _instance, int _priority, int _lease, int _pos);
        /// <summary>
        /// Per-item archive result: one key together with arrays of counts, sums, minima and maxima
        /// for it.
        /// </summary>
        public delegate void DelegateArchivItemComplete(int _key,int[] _count,double[] _sum,double[] _min,double[] _max);
        public delegate void DelegateArchivComplete();
        public delegate void DelegateMsgArchivComplete(int _key, string[] _date, string[] _text);
        public delegate void DelegateGetArchiv(DateTime _start, int _blockSize, int _blockCount, int[] _keys, int[] _prec,
                                       DelegateArchivItemComplete _onItemComplete, DelegateArchivComplete _onComplete);
        public delegate void DelegateGetMsgArchiv(int _key, int _count, DelegateMsgArchivComplete _onMsgArchivComplete);
        public delegate void DelegateCamArchivComplete(int _key, string[] _date, string[] _id);
        public delegate void DelegateGetCamArchiv(int _key, DelegateCamArchivComplete _onCamArchivComplete);
        public delegate Uri DelegateBuildCamArchivPicUrl(int _archivKey, int _picKey);
        public delegate void DelegateOnForegroundChanged(bool _isFront);
        public delegate void DelegateOnClearPopups();
    }
}
