/*
 * Keeps the client's single connection to a home server. A background thread connects over TCP,
 * runs a login handshake and reads NUL-terminated, pipe-separated messages, handing each batch to
 * the UI thread for dispatch, while a timer sends a keep-alive every ten seconds. After login the
 * client downloads language, design, template and project files, then plugin assemblies and
 * per-instance data, creates the plugins and asks the server for a scan, whose reply shows the
 * client. A state number shared by the thread and the handlers decides whether a lost connection
 * shuts the client down or leads to a reconnect with a lighter reload. CDownloadItem carries one
 * queued download: its URL, completion callback, caller data and received bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;
using System.Timers;
using System.Windows.Threading;

using hs_client_framework;

namespace valbefen
{
    class CHomeServer
    {
        /// <summary>
        /// The one shared instance, created on first read of _item.
        /// </summary>
        private static CHomeServer myHomeServer;
        private string myIp;
        private int myPort;
        private string myUser;
        private string myPassword;

        private System.Threading.Thread hsThread;
        private bool canConnect = true;
        /// <summary>
        /// Receive chunk for one socket read; a message longer than 4096 bytes simply arrives over
        /// several reads and is joined in recvString.
        /// </summary>
        private byte[] recvBuffer = new byte[4096];
        /// <summary>
        /// Connection phase: 0 before any attempt, 1 while the first connect is tried, 2 once the
        /// first connection is up but plugins are not yet created, 3 after onAllCompletePlugins;
        /// workHsThread uses it to choose shutdown or reconnect.
        /// </summary>
        private int myState;
        private string mySystemId;
        private string mySessKey;
        private string myProjectId;
        private TcpClient tcpClient;
        private NetworkStream tcpClientStream;
        /// <summary>
        /// Decoded text not yet split into messages; the worker thread appends to it and checkInput
        /// consumes it, and it is cleared before every connect.
        /// </summary>
        private StringBuilder recvString;
        private System.Timers.Timer pingTimer;
        private CDownloader myDownloader;
        private string urlPräfix;
        /// <summary>
        /// Fixes '.' as the decimal separator for numeric tag values, so "21.5" parses to 21.5 on
        /// any machine culture.
        /// </summary>
        private System.Globalization.NumberFormatInfo nfi;

        private int myUserGroup;
        /// <summary>
        /// One-bit mask for the user group: group n from 1 to 60 sets bit n-1, so group 3 gives 4
        /// (binary 100); any other group gives 0.
        /// </summary>
        private long myExtUserGroup;

        private bool myIsAdminUser;
        private bool myHasNormalPassword;

        /// <summary>
        /// Coded system password received at login or after a password change; authAdmin compares
        /// against it.
        /// </summary>
        private string myCodedSystemPW;
        /// <summary>
        /// Login token from the 91 reply, used as key by buildCodedPassword; while null that method
        /// returns an empty string.
        /// </summary>
        private string mySalt;

        /// <summary>
        /// Server-relative names set in startPlugins and compared, upper-cased, with names in 97
        /// messages.
        /// </summary>
        private string myFavoritesFile = "";
        private string myUrlsFile = "";

        public static CHomeServer _item
        {
            get
            {
                if (myHomeServer == null)
                {
                    myHomeServer = new CHomeServer();
                }
                return (myHomeServer);
            }
        }

        public CHomeServer()
        {
            recvString = new StringBuilder();
            nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Address and port must be set before run; with an empty address or a port of zero or less
        /// run starts nothing.
        /// </summary>
        public string _ip
        {
            set
            {
                myIp = value;
            }
        }

        public int _port
        {
            set
            {
                myPort = value;
            }
        }

        public string _user
        {
            set
            {
                myUser = value;
            }
        }

        /// <summary>
        /// User and password feed sendUser and sendPassword; sendUser sends nothing while either is
        /// null.
        /// </summary>
        public string _password
        {
            set
            {
                myPassword = value;
            }
        }

        /// <summary>
        /// Computed in startSession from the user group; 0 when the group is outside 1 to 60.
        /// </summary>
        public long _extUserGroup
        {
            get
            {
                return myExtUserGroup;
            }
        }

        public bool _isAdminUser
        {
            get
            {
                return (myIsAdminUser);
            }
        }

        /// <summary>
        /// False makes enableClient open the password-edit popup after the scan.
        /// </summary>
        public bool _hasNormalPassword
        {
            get
            {
                return (myHasNormalPassword);
            }
        }

        internal int _state
        {
            get
            {
                return myState;
            }
        }

        internal string _systemId
        {
            get
            {
                return (mySystemId);
            }
        }

        /// <summary>
        /// Starts the connection thread and a repeating 10-second ping timer, but only when address
        /// and port are set; otherwise nothing happens and nothing is logged.
        /// </summary>
        public void run()
        {
            try
            {
                if (((myIp != null) && (myIp.Length > 0)) &&
                    (myPort > 0))
                {
                    hsThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.workHsThread));
                    hsThread.Start();

                    pingTimer = new System.Timers.Timer(10000);
                    pingTimer.AutoReset = true;
                    pingTimer.Elapsed += onPingTimerElapsed;
                    pingTimer.Start();
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// Stops the thread, socket and timer and nulls each reference, so a second call finds
        /// nothing to stop.
        /// </summary>
        public void halt()
        {
            try
            {
                if (hsThread != null)
                {
                    hsThread.Abort();
                    hsThread = null;
                }
                if (tcpClient != null)
                {
                    tcpClient.Close();
                    tcpClient = null;
                }
                if (pingTimer != null)
                {
                    pingTimer.Stop();
                    pingTimer.Close();
                    pingTimer = null;
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        // ---------------------
        // PING
        // ---------------------
        private void onPingTimerElapsed(object source, ElapsedEventArgs e)
        {
            // Sends "99||" on the timer thread; sendMsg does nothing while no stream exists, so
            // pings between connections are skipped.
            try
            {
                this.sendMsg("99||");
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        // ---------------------
        // Authentifization
        // ---------------------
        private void startAuth()
        {
            // First message on every new connection; the server's 100 reply moves the handshake on
            // to sendUser.
            this.sendMsg("GET /QUAD/LOGIN \r\n\r\n");
        }

        private void sendUser()
        {
            if ((myUser != null) && (myPassword != null))
            {
                // Second handshake step; the 91 answer carries the token for sendPassword, or an
                // empty token for an unknown user.
                this.sendMsg("90|" + myUser + "|");
            }
        }

        // ---------------------
        // Socket access
        // ---------------------
        private void clearSock()
        {
            // Closes stream and client separately, swallowing errors, so both end up null and
            // sendMsg stops writing until workHsThread connects again.
            if (tcpClientStream != null)
            {
                try
                {
                    tcpClientStream.Close();
                    tcpClientStream = null;
                }
                catch
                {
                }
            }
            if (tcpClient != null)
            {
                try
                {
                    tcpClient.Close();
                    tcpClient = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Used with Dispatcher.Invoke so UI changes run on the canvas thread; the worker thread
        /// waits until they finish.
        /// </summary>
        private delegate void dlgDisableClient();
        /// <summary>
        /// Hides the working UI and shows the reconnect screen while the thread waits to reconnect.
        /// </summary>
        private void disableClient()
        {
            try
            {
                CMain._item.clearPopups();
                CQuads.bringToBack();
                CPanelBrowser._item.doHide(false);
                CReconnect._item.show();
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        private delegate void dlgEnableClient();
        /// <summary>
        /// Reached from checkInput on a 95 reply, so it already runs on the UI thread.
        /// </summary>
        private void enableClient()
        {
            try
            {
                CReconnect._item.hide();
                CQuads.bringToFront();
                CMain._item.showMenu(true);

                if (!_item._hasNormalPassword)
                {
                    CPopupUserEdit._item.start();
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// The outer loop is one connection attempt per pass; myState, read at the top, decides
        /// what a failed or closed previous attempt means.
        /// </summary>
        public void workHsThread()
        {
            try
            {
                while (canConnect)
                {
                    try
                    {
                        switch (myState)
                        {
                            // First pass only: mark the first attempt and go on to connect.
                            case 0:
                                myState = 1;
                                break;
                            // Still 1 here means the first connect or stream setup threw before
                            // the state moved to 2, so the client shuts down with no connection.
                            case 1:
                                CMain._item.callShutdown(CMain.EShutdown.eNoConnection);
                                return;
                            // The first connection was lost before plugins were created; the
                            // client shuts down rather than reconnecting.
                            case 2:
                                CMain._item.callShutdown(CMain.EShutdown.eConnectionLost);
                                return;
                            // Loss after a full load: show the reconnect screen, wait 5 seconds
                            // and connect again, repeating for as long as connects keep failing.
                            case 3:
                                CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, new dlgDisableClient(disableClient));
                                System.Threading.Thread.Sleep(5000);
                                break;
                        }

                        // An unfinished downloader from the previous connection is stopped and
                        // dropped before the new socket is opened.
                        if (myDownloader != null)
                        {
                            myDownloader.haltDownload();
                            myDownloader = null;
                        }
                        clearSock();
                        // Drops a partial message from the old socket so it is not joined with new
                        // data.
                        recvString.Length = 0;
                        this.tcpClient = new System.Net.Sockets.TcpClient();
                        this.tcpClient.Connect(myIp, myPort);
                        this.tcpClientStream = tcpClient.GetStream();

                        this.startAuth();
                        // Only the first connection moves 1 to 2; state 3 stays, so the later 93
                        // reply takes the reload branch in startSession.
                        if (myState == 1)
                        {
                            myState = 2;
                        }

                        while (canConnect)
                        {
                            // Blocks until data arrives; 0 means the peer closed, which ends the
                            // inner loop and hands the decision back to myState.
                            int rc = tcpClientStream.Read(recvBuffer, 0, recvBuffer.Length);
                            if (rc <= 0)
                            {
                                break;
                            }
                            // laut Spezifikation (http://www.websocket.org/aboutwebsocket.html) ist das Frame-Format "UTF-8".
                            // Aber wegen "view-source:http://www.websocket.org/demos/Chat/index.php"
                            // kann der Client beides haben, d.h. "windows-1252" ist IMHO der bessere Charakter-Encoder.
                            this.recvString.AppendFormat("{0}", Encoding.GetEncoding("windows-1252").GetString(recvBuffer, 0, rc));
                            // Invoke blocks this thread until checkInput returns, so recvString is
                            // never appended to while the UI thread is reading it.
                            CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, new dlgCheckInput(checkInput));
                        }
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                    catch (Exception _e)
                    {
                        // A failed connect, read or write lands here and is logged, and the outer
                        // loop then checks myState again.
                        CLog.logError(_e.ToString());
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        /// <summary>
        /// Every outgoing message is windows-1252 encoded with a trailing NUL, the same terminator
        /// checkInput splits on.
        /// </summary>
        private void sendMsg(string _msg)
        {
            try
            {
                if (tcpClientStream != null)
                {
                    byte[] data;
                    // Writes come from the timer thread and the UI thread, so the lock keeps whole
                    // messages from interleaving.
                    lock (tcpClientStream)
                    {
                        data = System.Text.Encoding.GetEncoding("windows-1252").GetBytes(_msg + '\0');
                        tcpClientStream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
                // After a failed write the socket is torn down; the blocked read on the worker
                // thread then fails or ends, and the state decides what follows.
                clearSock();
            }
        }

        private delegate void dlgCheckInput();
        /// <summary>
        /// Takes complete NUL-terminated messages from the front of recvString. For
        /// "1|5|3.5|0\0\099|" it dispatches the tag message, drops the empty one, then finds no NUL
        /// and leaves "99|" for the next read.
        /// </summary>
        private void checkInput()
        {
            try
            {
                while (true)
                {
                    int n1 = recvString.ToString().IndexOf('\0');
                    if (n1 > 0) // ein Tag
                    {
                        string apdu = recvString.ToString(0, n1);
                        recvString.Remove(0, n1 + 1);
                        string[] wrt;
                        try
                        {
                            // Fields are pipe-separated with the command number first; a
                            // non-numeric command or too few fields throws, is logged below, and
                            // only that message is lost.
                            wrt = apdu.Split('|');
                            if (wrt.Length > 0)
                            {
                                switch (int.Parse(wrt[0]))
                                {
                                    // Handshake echoes and keep-alive replies need no action.
                                    case 92:
                                    case 94:
                                    case 98: // Reset time
                                    case 99: // Reset time
                                        break;
                                    // Tag value: tag key, value and a flag that is "0" for
                                    // numbers.
                                    case 1:
                                        onRecvTagValue(wrt[1], wrt[2], wrt[3]);
                                        break;
                                    case 2:
                                        onRecvTagValue(wrt[1], wrt[2], wrt[3]);
                                        break;
                                    // Clock header: key, active flag, event count and highest
                                    // event id; 10 and 12 are handled alike.
                                    case 10:
                                        onRecvUhrHeader(wrt[1], wrt[2], wrt[3], wrt[4]);
                                        break;
                                    case 11:
                                        // 11 sets a single event and 13 changes one, with an extra
                                        // change type in front.
                                        onRecvUhrEvent(wrt[1], wrt[2], wrt[3]);
                                        break;
                                    case 12:
                                        onRecvUhrHeader(wrt[1], wrt[2], wrt[3], wrt[4]);
                                        break;
                                    case 13:
                                        onRecvUhrEventChange(wrt[1], wrt[2], wrt[3], wrt[4]);
                                        break;

                                    case 100:
                                        CLog.logInfo("AUTH-INIT erkannt");
                                        // The server opened the login, so the user name goes next.
                                        this.sendUser();
                                        break;
                                    case 91:
                                        CLog.logInfo("AUTH-CODE erkannt");
                                        // An empty token means the user was rejected.
                                        if (wrt[1].Length > 0)
                                        {
                                            this.sendPassword(wrt[1]);
                                        }
                                        else
                                        {
                                            this.onBadUser();
                                        }
                                        break;
                                    case 93:
                                        CLog.logInfo("Login erfolgreich");
                                        if (wrt[1].Length > 0)
                                        {
                                            // Seven fields: session key, project id, user group,
                                            // system-user flag, normal-password flag, coded system
                                            // password and system id; an empty session key means a
                                            // wrong password.
                                            this.startSession(wrt[1], wrt[2], wrt[3], wrt[4], wrt[5], wrt[6], wrt[7]);
                                        }
                                        else
                                        {
                                            this.onBadPassword();
                                        }
                                        break;
                                    case 95:
                                        CLog.logInfo("Scan erfolgreich");
                                        // Reply to startScan; only now is the client shown.
                                        this.enableClient();
                                        break;
                                    case 96:
                                        // Result of sendNewPassword: success flag and the new
                                        // coded system password.
                                        onPasswordChanged(wrt[1], wrt[2]);
                                        break;
                                    case 97:
                                        CLog.logInfo("UserDef changed");
                                        // Name of a user data file changed on the server, possibly
                                        // by another client.
                                        onUserDataChanged(wrt[1]);
                                        break;

                                }
                            }

                        }
                        catch (Exception _e)
                        {
                            CLog.logError(_e.ToString());
                        }
                        continue;
                    }
                    // -1 means no terminator yet and the rest waits; 0 means an empty message,
                    // whose lone NUL is dropped below.
                    if (n1 != 0)
                        break;

                    recvString.Remove(0, 1);
                }
                // An unterminated rest stays for the next read, which completes it.
                CLog.logInfo("TCP-EMPFANG : " + recvString.ToString());
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        private void onBadUser()
        {
            CLog.logInfo("Login : bad user");
            // Hands the failure to CMain, saying that the user name was the wrong part.
            CMain._item.retryLogin(CMain.ELoginWrong.eUser);
        }

        private void onBadPassword()
        {
            CLog.logInfo("Login : bad password");
            CMain._item.retryLogin(CMain.ELoginWrong.ePassword);
        }

        /// <summary>
        /// Starts again at the user step, so the server issues a fresh token; the currently set
        /// user and password are used.
        /// </summary>
        public void retryLogin()
        {
            this.sendUser();
        }

        // ---------------------
        // Uhr-Info
        // ---------------------
        private void onRecvUhrHeader(string _key, string _isAktiv, string _anzEvents, string _maxEventId)
        {
            try
            {
                int key = int.Parse(_key);
                // Only "1" counts as active; parse errors are logged and the update is dropped.
                bool isAktiv = (_isAktiv == "1") ? true : false;
                int anzEvents = int.Parse(_anzEvents);
                int maxEventId = int.Parse(_maxEventId);
                CUhren._item.setHeaderFromHS(key, isAktiv, anzEvents, maxEventId);
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }

        }
        private void onRecvUhrEvent(string _key, string _eventId, string _binData)
        {
            try
            {
                int key = int.Parse(_key);
                int eventId = int.Parse(_eventId);
                // The event data is passed on as received text, without decoding.
                CUhren._item.setEventFromHS(key, eventId, _binData);
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        private void onRecvUhrEventChange(string _type, string _key, string _eventId, string _binData)
        {
            try
            {
                int type = int.Parse(_type);
                int key = int.Parse(_key);
                int eventId = int.Parse(_eventId);
                CUhren._item.changeEventFromHS(type, key, eventId, _binData);
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        public void sendUhrHeader(int _key, bool _aktiv)
        {
            // Sends only key and active flag; the count fields of the incoming header are not
            // sent.
            this.sendMsg("12|" + _key.ToString() + "|" + (_aktiv ? "1" : "0"));
        }

        public void sendUhrEvent(int _uhrKey, int _op, int _eventId, string _data)
        {
            // Field order is key, operation, event id, data; incoming 13 messages put the type
            // before the key.
            this.sendMsg("13|" + _uhrKey.ToString() + "|" + _op.ToString() + "|" + _eventId.ToString() + "|" + _data);
        }

        // ---------------------
        // Datenbasis-Info
        // ---------------------
        private void onRecvTagValue(string _tag, string _value, string _isString)
        {
            try
            {
                int key = int.Parse(_tag);
                // "0" marks a number parsed with the '.' separator; any other flag passes the
                // value on as text.
                if (_isString == "0")
                {
                    double val = double.Parse(_value, nfi);
                    CTags._item.setValueFromHS(key, val);
                }
                else
                {
                    CTags._item.setValueFromHS(key, _value);
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        public void sendTagValue(int _tag, string _value)
        {
            // The text goes out unchanged, so it must not itself contain '|' or NUL to stay one
            // field.
            this.sendMsg("1|" + _tag.ToString() + "|" + _value);
        }

        public void sendTagValue(int _tag, double _value)
        {
            // Formatted with '.', so 0.5 is sent as "0.5" whatever the culture.
            this.sendMsg("1|" + _tag.ToString() + "|" + _value.ToString(nfi));
        }

        public void cmdSequenz(int _seqId, int _cmd)
        {
            this.sendMsg("20|" + _seqId.ToString() + "|" + _cmd.ToString());
        }

        public void cmdSzene(int _scId, int _cmd)
        {
            this.sendMsg("21|" + _scId.ToString() + "|" + _cmd.ToString());
        }

        // ---------------------
        // Passsword changement
        // ---------------------
        private void onPasswordChanged(string _ok, string _codedSystemPW)
        {
            // Keeps the new coded password so later authAdmin checks match the changed password.
            if (_ok == "1")
            {
                myCodedSystemPW = _codedSystemPW;
                CPopupUserEdit._item.onResponseFromHS(true);
            }
            else
            {
                CPopupUserEdit._item.onResponseFromHS(false);
            }
        }

        // ---------------------
        // DownLoader
        // ---------------------
        private void startSession(string _sessKey, string _projectId, string _userGroup, string _isSystemUser, string _hasNormalPassword, string _codedSystemPW, string _systemID)
        {
            // Stored on every login, before the project check, so authAdmin always uses the latest
            // value.
            myCodedSystemPW = _codedSystemPW;

            // The project id is only set at first login; a different id after a reconnect shuts
            // the client down.
            if ((myProjectId != null) && (myProjectId != _projectId))
            {
                CMain._item.callShutdown(CMain.EShutdown.eProjectChangedOnHS);
            }
            else
            {
                // Reconnect after a full load: only the session key is renewed and every
                // instance's user data is reloaded, ending in startScan; group, admin flag and
                // system id stay from the first login.
                if (myState == 3)
                {
                    this.mySessKey = _sessKey;

                    CDownloader myDL = new CDownloader();
                    foreach (CQuadInstance inst in CQuads.quadInstanceList)
                    {
                        if (inst.myUserDef != null)
                        {
                            myDL.addDownload("load/plugins/userdef/" + inst.myUserDef, this.onQuadUserDefReload, inst);
                        }
                    }
                    myDL.run(mySessKey, this.onAllCompleteUserDefReload);
                }
                else
                {
                    this.mySystemId = _systemID;
                    this.myProjectId = _projectId;
                    this.mySessKey = _sessKey;
                    this.myIsAdminUser = (_isSystemUser == "1");
                    this.myHasNormalPassword = (_hasNormalPassword == "1");
                    this.myUserGroup = Int32.Parse(_userGroup);
                    // Group 1 gives 1L and group 60 gives 1L << 59; 0, negative or larger groups
                    // give 0.
                    if ((myUserGroup > 0) & (myUserGroup <= 60))
                    {
                        this.myExtUserGroup = 1L << (int)(myUserGroup - 1);
                    }
                    else
                    {
                        this.myExtUserGroup = 0L;
                    }

                    urlPräfix = "http://" + CConfig.homeServerIp + ":" + CConfig.homeServerPort + "/quad/";

                    // First batch: language, icons, design, general and design-specific templates
                    // (both read by onTemplatesComplete), project and plugin descriptions; when
                    // all finish, onAllCompleteSession starts the plugin batch.
                    myDownloader = new CDownloader();

                    string design = "design_" + CConfig.designKey.ToString();

                    myDownloader.addDownload("client/client_language.xml", this.onLanguageComplete, CConfig.dataPath);
                    myDownloader.addDownload("client/" + design + "/client_icons.zip", this.onIconsComplete, CConfig.dataPath);
                    myDownloader.addDownload("client/" + design + "/client_design.xml", this.onDesignComplete, CConfig.dataPath);
                    myDownloader.addDownload("client/client_templates.xml", this.onTemplatesComplete);
                    myDownloader.addDownload("client/" + design + "/client_templates.xml", this.onTemplatesComplete, CConfig.dataPath);
                    myDownloader.addDownload("client/client_project.xml", this.onProjectComplete, CConfig.dataPath);
                    myDownloader.addDownload("client/quad_plugin.xml", this.onQuadComplete, CConfig.dataPath);

                    myDownloader.run(mySessKey, this.onAllCompleteSession);
                }
            }
        }

        private void onAllCompleteUserDefReload()
        {
            // The reloaded user data was pushed into existing plugins, so only the scan remains.
            startScan();
        }

        /// <summary>
        /// Second download batch, started only after the first has completed, so the data read by
        /// its callbacks is already in place.
        /// </summary>
        private void startPlugins()
        {
            CQuads.preparePlugins();

            string design = "design_" + CConfig.designKey.ToString();

            myDownloader = new CDownloader();

            foreach (CQuadAssembly asm in CQuads.quadAssemblyDict.Values)
            {
                // With a configured assembly path the bare assembly name is requested and that
                // path passed on; otherwise the name is prefixed with "plugins/assembly/" and no
                // path is given.
                myDownloader.addDownload(((CConfig.assemblyPath != null && CConfig.assemblyPath.Length > 0) ? "" : "plugins/assembly/") + asm.myAssemblyName, this.onQuadAssemblyComplete, asm, (CConfig.assemblyPath != null && CConfig.assemblyPath.Length > 0) ? CConfig.assemblyPath : null);
            }

            foreach (CQuadClass qc in CQuads.quadClassDict.Values)
            {
                // Only classes marked as used get design, icon and language downloads.
                if (qc.isUsed)
                {
                    if (qc.myDesign != null)
                    {
                        myDownloader.addDownload("plugins/" + design + "/design/" + qc.myDesign, this.onQuadDesignComplete, qc, CConfig.dataPath);
                    }
                    if (qc.myIcons != null)
                    {
                        myDownloader.addDownload("plugins/" + design + "/icons/" + qc.myIcons, this.onQuadIconsComplete, qc, CConfig.dataPath);
                    }
                    if (qc.myLanguage != null)
                    {
                        myDownloader.addDownload("plugins/language/" + qc.myLanguage, this.onQuadLanguageComplete, qc, CConfig.dataPath);
                    }
                }
            }
            foreach (CQuadInstance inst in CQuads.quadInstanceList)
            {
                if (inst.myProject != null)
                {
                    myDownloader.addDownload("plugins/project/" + inst.myProject, this.onQuadProjectComplete, inst);
                }
                if (inst.myUserDef != null)
                {
                    myDownloader.addDownload("load/plugins/userdef/" + inst.myUserDef, this.onQuadUserDefComplete, inst);
                }
            }

            // Favourites and URL lists are per user group; the names are kept so onUserDataChanged
            // can recognise them later.
            myFavoritesFile = "favorites/usergroup_" + myUserGroup.ToString() + ".xml";
            myDownloader.addDownload("load/" + myFavoritesFile, this.onFavoritesComplete);

            myUrlsFile = "urls/usergroup_" + myUserGroup.ToString() + ".xml";
            myDownloader.addDownload("load/" + myUrlsFile, this.onUrlsComplete);

            // Completion runs onAllCompletePlugins, which creates the plugins from the data stored
            // by the callbacks below.
            myDownloader.run(mySessKey, this.onAllCompletePlugins);
        }

        private void onQuadAssemblyComplete(CDownloadItem _item)
        {
            // Each callback casts _info to the type passed as caller data in addDownload and
            // stores the bytes there.
            CQuadAssembly asm = (CQuadAssembly)_item._info;
            asm.myAssemblyData = _item._dataBuffer;
        }

        private void onQuadDesignComplete(CDownloadItem _item)
        {
            CQuadClass quad = (CQuadClass)_item._info;
            quad.myDesignData = _item._dataBuffer;
        }

        private void onQuadIconsComplete(CDownloadItem _item)
        {
            CQuadClass quad = (CQuadClass)_item._info;
            quad.myIconsData = _item._dataBuffer;
        }

        private void onQuadLanguageComplete(CDownloadItem _item)
        {
            CQuadClass quad = (CQuadClass)_item._info;
            quad.myLanguageData = _item._dataBuffer;
        }

        private void onQuadProjectComplete(CDownloadItem _item)
        {
            CQuadInstance inst = (CQuadInstance)_item._info;
            inst.myProjectData = _item._dataBuffer;
        }

        private void onQuadUserDefComplete(CDownloadItem _item)
        {
            CQuadInstance inst = (CQuadInstance)_item._info;
            inst.myUserDefData = _item._dataBuffer;
        }

        private void onAllCompleteSession()
        {
            startPlugins();
        }

        private void onAllCompletePlugins()
        {
            // Order matters: plugins are created from the downloaded data, the main view starts,
            // state 3 makes later losses reconnect, and the scan is requested last.
            CQuads.createPlugins();// alle Quad-Objekte anlegen, jetzt erst, da HS "QUAD-Iodentifier" und "SYSTEM-ID" erst jetzt verfügbar sind.
            CMain._item.start();

            myState = 3;
            startScan();
        }

        private void onFavoritesComplete(CDownloadItem _item)
        {
            // Each of these callbacks wraps the received bytes in a MemoryStream for its reader.
            CFavorites._item.readFavorites(new MemoryStream(_item._dataBuffer));
        }

        private void onUrlsComplete(CDownloadItem _item)
        {
            CPanelBrowser._item.readUrls(new MemoryStream(_item._dataBuffer));
        }

        private void onLanguageComplete(CDownloadItem _item)
        {
            CTranslate.readTransData(new MemoryStream(_item._dataBuffer));
        }

        private void onIconsComplete(CDownloadItem _item)
        {
            CIconVector.addArchiv(new MemoryStream(_item._dataBuffer));
        }

        private void onDesignComplete(CDownloadItem _item)
        {
            CMain._item.readDesignData(new MemoryStream(_item._dataBuffer));
        }

        private void onTemplatesComplete(CDownloadItem _item)
        {
            CTemplates._item.readTemplateData(new MemoryStream(_item._dataBuffer));
        }

        private void onProjectComplete(CDownloadItem _item)
        {
            CMain._item.readProjectData(new MemoryStream(_item._dataBuffer));
        }

        private void onQuadComplete(CDownloadItem _item)
        {
            CQuads.readQuadData(new MemoryStream(_item._dataBuffer));
        }

        // ---------------------
        // Authentifizierung
        // ---------------------
        private string buildCodedPassword(string _password)
        {
            // HMAC-style construction over hex strings: the salt, cut or zero-padded to 64 bytes,
            // is XORed with HMAC's outer pad byte 92 and inner pad byte 54. The result is
            // MD5hex(opad + MD5hex(ipad + user + password)), 32 upper-case hex characters.
            if (mySalt != null)
            {
                byte[] salt = System.Text.Encoding.ASCII.GetBytes(mySalt);
                byte[] keyO = new Byte[64];
                byte[] keyI = new Byte[64];
                int n1;

                for (n1 = 0; n1 < 64; n1++)
                {
                    if (salt.Length > n1)
                    {
                        keyO[n1] = (byte)((byte)(salt[n1]) ^ (byte)(92));
                        keyI[n1] = (byte)((byte)(salt[n1]) ^ (byte)(54));
                    }
                    else
                    {
                        keyO[n1] = 92;
                        keyI[n1] = 54;
                    }
                }

                // ASCII encoding of the salt yields bytes up to 127, and XOR with 92 or 54 keeps
                // them there, so the pads survive the round trip into strings unchanged.
                string opad = System.Text.Encoding.ASCII.GetString(keyO, 0, keyO.Length);
                string ipad = System.Text.Encoding.ASCII.GetString(keyI, 0, keyI.Length);

                string sendpaket;
                string authpaket;
                string userpaket;

                sendpaket = (string)ipad;
                userpaket = (string)myUser;
                authpaket = (string)_password;

                string hashpw;

                hashpw = (string)getMd5Hash((string)(sendpaket + userpaket + authpaket));//Passwort vorbereiten
                hashpw = (string)getMd5Hash((string)(opad + hashpw));
                // hashpw nochmal mit schlüssel Verschlüsseln (schlüssel von Login)
                return hashpw;
            }
            return "";
        }
        internal bool authAdmin(string _password)
        {
            // Only admin users can pass; the password is coded with the salt from the last login
            // and compared with the stored coded system password.
            if (myIsAdminUser)
            {
                string codedPW = this.buildCodedPassword(_password);
                if (codedPW == myCodedSystemPW)
                {
                    return true;
                }
            }
            return false;
        }

        private void sendPassword(string _token)
        {
            // The token becomes the salt for this and for later authAdmin checks.
            mySalt = _token;
            string codedPW = this.buildCodedPassword(myPassword);
            this.sendMsg("92|" + codedPW + "|");
        }

        private string getMd5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // Hashes the Encoding.Default bytes of the input; 16 bytes become 32 hex characters,
            // upper-cased on return.
            byte[] data = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string. 
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string. 
            return sBuilder.ToString().ToUpper();
        }

        private void startScan()
        {
            // The server answers 95, which makes checkInput show the client.
            this.sendMsg("94||");
        }

        public void sendUpload(string _fileName, byte[] _daten)
        {
            // Uploads go through a separate uploader to the same host and port, authorised by the
            // current session key.
            CUploader myUL = new CUploader(this.myIp, myPort, mySessKey);
            myUL.run(_fileName, _daten);
        }

        // ---------------------
        // Persistente Daten
        // ---------------------
        public void saveFavorites(byte[] _data)
        {
            // Same per-group name that startPlugins downloads, so a save replaces that group's
            // list.
            string fileName = "favorites/usergroup_" + myUserGroup.ToString() + ".xml";
            this.sendUpload(fileName, _data);
        }

        public void saveUrls(byte[] _data)
        {
            string fileName = "urls/usergroup_" + myUserGroup.ToString() + ".xml";
            this.sendUpload(fileName, _data);
        }

        // ---------------------
        // UserData
        // ---------------------
        public void sendNewPassword(string _pw1, string _pw2, string _pwOld)
        {
            // PW1: to system
            // PW2: to panel

            if (_pwOld.Length > 0)
            {
                // Only runs when an old password is given. The payload embeds both new passwords
                // between slices of their combined MD5: with n1=3, n2=5, pw1 "abc" and pw2 "xy" it
                // is "03"+"03"+hash[0..3]+"abc"+"05"+"02"+hash[3..8]+"xy"+hash[8..].
                string pwx = _pw1 + _pw2;

                string pwmd5 = getMd5Hash(pwx);

                System.Random rnd = new System.Random();
                // Next(0, 15) returns 0 to 14, so n1 + n2 is at most 28 and both Substring calls
                // stay within the 32-character hash.
                int n1 = rnd.Next(0, 15);
                int n2 = rnd.Next(0, 15);

                string key1 = n1.ToString("x2") +
                                _pw1.Length.ToString("x2") +
                                pwmd5.Substring(0, n1) +
                                _pw1 +
                                n2.ToString("x2") +
                                _pw2.Length.ToString("x2") +
                                pwmd5.Substring(n1, n2) +
                                _pw2 +
                                pwmd5.Substring(n1 + n2);
                byte[] key1Data = Encoding.ASCII.GetBytes(key1);

                // The XOR key is the MD5 hex of old password, session key and project id; its 32
                // bytes repeat cyclically, so payload byte 32 uses key byte 0 again.
                pwx = _pwOld + mySessKey + myProjectId;

                pwmd5 = getMd5Hash(pwx);

                byte[] pwBin = Encoding.ASCII.GetBytes(pwmd5);

                int pIdx = 0;
                for (int n3 = 0; n3 < key1Data.Length; n3++)
                {
                    key1Data[n3] = (byte)((byte)(key1Data[n3]) ^ (byte)(pwBin[pIdx]));
                    pIdx++;
                    if (pIdx >= pwBin.Length)
                        pIdx = 0;
                }
                StringBuilder builder = new StringBuilder();
                for (int n4 = 0; n4 < key1Data.Length; n4++)
                {
                    builder.Append(key1Data[n4].ToString("x2"));
                }
                // The masked payload is sent as upper-case hex, two characters per byte.
                this.sendMsg("96|" + builder.ToString().ToUpper() + "|");
            }
        }

        private void onUserDataChanged(string _fileName)
        {
            // Only the local names are upper-cased, so a match needs the received name in upper
            // case.
            if (_fileName == myFavoritesFile.ToUpper())
            {
                // A local downloader is used, so workHsThread's haltDownload does not stop this
                // reload.
                CDownloader myDownloader = new CDownloader();
                myDownloader.addDownload("load/" + myFavoritesFile, this.onFavoritesComplete);
                myDownloader.run(mySessKey, null);
            }
            else if (_fileName == myUrlsFile.ToUpper())
            {
                CDownloader myDownloader = new CDownloader();
                myDownloader.addDownload("load/" + myUrlsFile, this.onUrlsComplete);
                myDownloader.run(mySessKey, null);
            }
            else
            {
                foreach (CQuadInstance inst in CQuads.quadInstanceList)
                {
                    // Every instance is checked; an instance whose user data name matches gets its
                    // own reload.
                    if (("plugins/userdef/" + inst.myUserDef).ToUpper() == _fileName)
                    {
                        CDownloader myDownloader = new CDownloader();
                        myDownloader.addDownload("load/" + _fileName, this.onQuadUserDefReload, inst);
                        myDownloader.run(mySessKey, null);
                    }
                }
            }
        }
        private void onQuadUserDefReload(CDownloadItem _item)
        {
            try
            {
                CQuadInstance inst = (CQuadInstance)_item._info;
                inst.myUserDefData = _item._dataBuffer;
                // Plugin content exists only after createPlugins; before that the data is just
                // stored for later use.
                if (inst.myQuadContent != null)
                {
                    inst.myQuadContent.onUserDefData(inst.myUserDefData);
                }
            }
            catch (Exception _e)
            {
                CLog.logError(_e.ToString());
            }
        }

        public void downloadArchiv(DateTime _start, int _blockSize, int _blockCount, int[] _keys, int[] _prec, CQuadEnvironment.DelegateArchivItemComplete _onItemComplete, CQuadEnvironment.DelegateArchivComplete _onComplete)
        {
            // The archive downloaders run on their own, authorised only by the current session
            // key.
            CDownloadArchiv myArchivDownloader = new CDownloadArchiv(_start, _blockSize, _blockCount, _keys, _prec);
            myArchivDownloader.run(mySessKey, _onItemComplete, _onComplete);
        }

        public void downloadMsgArchiv(int _key, int _count, CQuadEnvironment.DelegateMsgArchivComplete _onComplete)
        {
            CDownloadMsgArchiv myArchivDownloader = new CDownloadMsgArchiv(_key, _count);
            myArchivDownloader.run(mySessKey, _onComplete);
        }

        public void downloadCamArchiv(int _key, CQuadEnvironment.DelegateCamArchivComplete _onComplete)
        {
            CDownloadCamArchiv myArchivDownloader = new CDownloadCamArchiv(_key);
            myArchivDownloader.run(mySessKey, _onComplete);
        }

        public Uri buildCamArchPicUrl(int _archKey, int _picKey)
        {
            // The session key goes in the query string so the URL can be loaded directly.
            string urlstring = "http://" + CConfig.homeServerIp + ":" + CConfig.homeServerPort + "/quad/camarch/pic/" + _archKey.ToString() + "/" + _picKey.ToString() + "?" + mySessKey;
            return new Uri(urlstring);
        }

    }
    /// <summary>
    /// Holds one queued download; the callbacks above read the received bytes from _dataBuffer and
    /// their target object from _info.
    /// </summary>
    class CDownloadItem
    {
        private string myUrl;
        private CDownloader.dlgOnDownloadComplete myOnDownloadComplete;
        private object myInfo;
        private string myAlternate;
        private byte[] myDataBuffer;

        public string _url
        {
            get
            {
                return myUrl;
            }
            set
            {
                myUrl = value;
            }
        }

        public CDownloader.dlgOnDownloadComplete _onDownloadComplete
        {
            get
            {
                return myOnDownloadComplete;
            }
            set
            {
                myOnDownloadComplete = value;
            }
        }

        public object _info
        {
            get
            {
                return myInfo;
            }
            set
            {
                myInfo = value;
            }
        }

        public byte[] _dataBuffer
        {
            get
            {
                return myDataBuffer;
            }
            set
            {
                myDataBuffer = value;
            }
        }

        public string _alternate
        {
            get
            {
                return myAlternate;
            }
            set
            {
                myAlternate = value;
            }
        }
    }


}
