/*
 * Drives the client from start-up to the running screen, as a singleton that other classes reach
 * through _item. run reads the configuration and queues downloads of the design, icons, language
 * and keyboard layouts; their callbacks feed the parsed data to the matching classes, and
 * onPublicAllComplete then sizes and places the window, shows an optional splash and moves on to
 * callLogin. A login leads to callConnect, and start later builds the panels on the canvas and
 * starts a ten-second timer that drives the idle timeout and the on-top queue. The show and hide
 * methods switch which panels are visible, and design key 2 also swaps the status bars and the
 * quad area.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Xml;

using hs_client_framework;

namespace valbefen
{
	public class CMain
	{
		/// <summary>
		/// Set by the constructor, so the last CMain built is the one every static _item caller
		/// reaches.
		/// </summary>
		public static CMain					myItem = null;
		/// <summary>
		/// Static scale factors, where -1.0 means not yet computed; resizeScreen sets them and
		/// callConnect passes them on to CQuads and CIconPixel.
		/// </summary>
		public static double				scaleWidth = -1.0;
		public static double				scaleHeight = -1.0;
		public CultureInfo					cultureInfoGerman;
		public int							scaleValue = 100;
		public Canvas						clientCanvas;
		public Canvas						testCanvas;
		private System.Windows.Window		clientWindow;
		/// <summary>
		/// Background colour for start; stays white unless the design's screen element gives a
		/// colour that String2Color can parse.
		/// </summary>
		public Color						screenColor = Color.FromRgb(255, 255, 255);
		public System.Timers.Timer			zykTimer;
		public CIconVector					quadTrenner = null;
		public CIconVectorData				quadTrennerData = null;
		/// <summary>
		/// Holds the splash and, when the login popup is needed, the start background; start
		/// removes it from the canvas once the real panels go up.
		/// </summary>
		private CIconVector					splashIcon = null;
		private System.Timers.Timer			splashTimer = null;
		/// <summary>
		/// Design size from the screen element; it stays 0 if that element is missing or its width
		/// fails to parse.
		/// </summary>
		private int							baseWidth;
		private int							baseHeight;
		private int							clientWidth;
		private int							clientHeight;
		private bool						clientBorder = false;
		/// <summary>
		/// MaxValue keeps the idle timeout from firing before start, because Now minus MaxValue is
		/// negative; start then sets it to the current time.
		/// </summary>
		private DateTime					lastBtnPress = DateTime.MaxValue;
		private QuadQueue					quadQueue = new QuadQueue();

		public CMain(Canvas _canvas, System.Windows.Window _window)
		{
			try
			{
				// If the culture lookup fails, the error is logged and construction goes on with
				// cultureInfoGerman left null.
				cultureInfoGerman = CultureInfo.GetCultureInfo("de-DE");
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
			clientCanvas = _canvas;
			clientWindow = _window;
			// Top-left alignment keeps the canvas anchored at the window origin, matching the
			// scale transform's centre of 0,0 in resizeScreen.
			clientCanvas.SetValue(Canvas.HorizontalAlignmentProperty, HorizontalAlignment.Left);
			clientCanvas.SetValue(Canvas.VerticalAlignmentProperty, VerticalAlignment.Top);

			myItem = this;
		}

		public static CMain _item
		{
			get { return myItem; }
		}

		public int _clientWidth
		{
			get { return clientWidth; }
		}

		public int _clientHeight
		{
			get { return clientHeight; }
		}

		public bool _clientBorder
		{
			get { return clientBorder; }
		}

		/// <summary>
		/// Turns a target screen size into scale factors against the design size, applies them as a
		/// render transform and resizes the window to match. A size of zero or less leaves that
		/// factor at its previous static value. Example with aspect: screen 1920x1080 over base
		/// 1280x800 gives 1.5 and 1.35, both become 1.35, and the window is 1728x1080.
		/// </summary>
		public void resizeScreen(int _screenWidth, int _screenHeight, int _baseWidth, int _baseHeight, bool _aspect)
		{
			try
			{
				if(_screenWidth > 0)
				{
					scaleWidth = (double)_screenWidth / (double)_baseWidth;
				}
				if(_screenHeight > 0)
				{
					scaleHeight = (double)_screenHeight / (double)_baseHeight;
				}
				// With aspect, the smaller factor is used for both axes so nothing is cut off; a
				// single known factor is copied to the other axis.
				if(_aspect)
				{
					if(scaleWidth > 0.0 && scaleHeight > 0.0)
					{
						double		mini = Math.Min(scaleWidth, scaleHeight);

						scaleWidth = mini;
						scaleHeight = mini;
					}
					else if(scaleWidth > 0.0)
					{
						scaleHeight = scaleWidth;
					}
					else if(scaleHeight > 0.0)
					{
						scaleWidth = scaleHeight;
					}
				}
				else
				{
					// Without aspect, the two axes stretch independently; only a factor still
					// negative is filled from the other one.
					if(scaleWidth > 0.0 && scaleHeight < 0.0)
					{
						scaleHeight = scaleWidth;
					}
					if(scaleWidth < 0.0 && scaleHeight > 0.0)
					{
						scaleWidth = scaleHeight;
					}
				}
				// The transform and window size are applied only once both factors are positive;
				// otherwise canvas and window stay as they were.
				if(scaleWidth > 0.0 && scaleHeight > 0.0)
				{
					ScaleTransform		xform = new ScaleTransform();

					xform.ScaleX = scaleWidth;
					xform.ScaleY = scaleHeight;
					xform.CenterX = 0;
					xform.CenterY = 0;
					clientCanvas.RenderTransform = xform;

					clientWidth = (int)Math.Round((float)(_baseWidth * scaleWidth));
					clientHeight = (int)Math.Round((float)(_baseHeight * scaleHeight));
					clientWindow.Width = clientWidth;
					clientWindow.Height = clientHeight;
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		public int _baseWidth
		{
			get { return baseWidth; }
		}

		public int _baseHeight
		{
			get { return baseHeight; }
		}

		/// <summary>
		/// Writes the exception text to a file in the working directory, named by minute, so two
		/// failures in the same minute overwrite each other. A failed write is ignored so the
		/// message box still appears.
		/// </summary>
		static private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = (Exception)e.ExceptionObject;
			try
			{
				File.WriteAllText("unhandledexception_" + DateTime.Now.ToString("yyyyMMddHHmm"), ex.ToString());
			}
			catch
			{}
			MessageBox.Show("Please contact the developers with the following information:\n\n" + ex.Message + ex.StackTrace, "Fatal Error");
		}

		/// <summary>
		/// Same handling as the unhandled-exception handler, with a different file prefix and
		/// dialog title.
		/// </summary>
		static private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			try
			{
				File.WriteAllText("threadexception_" + DateTime.Now.ToString("yyyyMMddHHmm"), e.Exception.ToString());
			}
			catch
			{}
			MessageBox.Show("Please contact the developers with the following information:\n\n" + e.Exception.Message + e.Exception.StackTrace, "Application Error");
		}

		public void run()
		{
			try
			{
				// The first command-line argument, if given, names the configuration file; args[0]
				// is the program itself.
				string		configFile = "config.xml";
				string[]	args = System.Environment.GetCommandLineArgs();

				if(args.Length > 1)
				{
					configFile = args[1];
				}
				CConfig.readConfigData(configFile);
				CIconVector.init();

				CDownloader	downloader = new CDownloader();
				// Design files come from a folder picked by the configured design key, while the
				// language file is shared by all designs.
				string		design = "design_" + CConfig.designKey.ToString();

				downloader.addDownload("public/" + design + "/public_design.xml", new CDownloader.dlgOnDownloadComplete(onPublicDesignComplete), CConfig.dataPath);
				downloader.addDownload("public/" + design + "/public_icons.zip", new CDownloader.dlgOnDownloadComplete(onPublicIconsComplete), CConfig.dataPath);
				downloader.addDownload("public/public_language.xml", new CDownloader.dlgOnDownloadComplete(onPublicLanguageComplete), CConfig.dataPath);
				// A keyboard layout is fetched only for each configured language; its callback
				// files it as layout 0 or 1.
				if(CConfig.keyboardLanguage1 != null)
				{
					downloader.addDownload("public/keyboard_layout_" + CConfig.keyboardLanguage1 + ".xml", new CDownloader.dlgOnDownloadComplete(onPublicKeyboard1Complete), CConfig.dataPath);
				}
				if(CConfig.keyboardLanguage2 != null)
				{
					downloader.addDownload("public/keyboard_layout_" + CConfig.keyboardLanguage2 + ".xml", new CDownloader.dlgOnDownloadComplete(onPublicKeyboard2Complete), CConfig.dataPath);
				}
				// Each item's callback runs as it finishes, and onPublicAllComplete runs after the
				// whole set; an exception while setting this up shuts down with code 4.
				downloader.run("xx", new CDownloader.dlgOnAllComplete(onPublicAllComplete));
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
				callShutdown(4);
			}
		}

		/// <summary>
		/// Walks every element of the design file and hands the reader, positioned on that element,
		/// to the class that owns it; unknown names are skipped. The screen element supplies
		/// baseWidth and baseHeight, which onPublicAllComplete uses later. An exception is logged
		/// and the rest of the file is skipped.
		/// </summary>
		private void onPublicDesignComplete(CDownloadItem _item)
		{
			try
			{
				XmlReader xmlReader = XmlReader.Create(new MemoryStream(_item._dataBuffer));
				xmlReader.MoveToContent();
				while(xmlReader.Read())
				{
					if(xmlReader.NodeType == XmlNodeType.Element)
					{
						switch(xmlReader.Name)
						{
						case "screen":
							onScreenData(xmlReader);
							break;
						case "fonts":
							// The base font family is set before CFonts reads the same element.
							string	fontBase = xmlReader.GetAttribute("base");
							CText.setFontFamily(fontBase);
							CFonts.onDesignData(xmlReader);
							break;
						case "login_popup":
							CAlphaPopupLogin._item.loadDesign(xmlReader);
							break;
						case "keyboard":
							CTastatur._item.loadDesign(xmlReader);
							break;
						case "popup_alpha_error":
							CAlphaPopupError._item.loadDesign(xmlReader);
							break;
						case "popup_alpha_base":
							CAlphaPopupBase.onBaseData(xmlReader);
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		private void onPublicIconsComplete(CDownloadItem _item)
		{
			CIconVector.addArchiv(new MemoryStream(_item._dataBuffer));
		}

		private void onPublicLanguageComplete(CDownloadItem _item)
		{
			CTranslate.readTransData(new MemoryStream(_item._dataBuffer));
		}

		private void onPublicKeyboard1Complete(CDownloadItem _item)
		{
			try
			{
				XmlReader	xmlReader = XmlReader.Create(new MemoryStream(_item._dataBuffer));
				xmlReader.MoveToContent();
				// Index 0 is the first keyboard language and index 1 the second one.
				CTastatur._item.addKeyboardLayout(0, xmlReader);
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		private void onPublicKeyboard2Complete(CDownloadItem _item)
		{
			try
			{
				XmlReader	xmlReader = XmlReader.Create(new MemoryStream(_item._dataBuffer));
				xmlReader.MoveToContent();
				CTastatur._item.addKeyboardLayout(1, xmlReader);
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		public delegate void dlgCallLogin();
		/// <summary>
		/// Runs once all public downloads are done, so the screen data from the design is in place.
		/// It sizes the canvas to the design, works out the window size and position, then shows a
		/// splash or goes straight to login. Any exception shuts down with code 4.
		/// </summary>
		private void onPublicAllComplete()
		{
			try
			{
				clientCanvas.Width = baseWidth;
				clientCanvas.Height = baseHeight;
				bool	aspectRatio = false;
				// screenFull 1 fills the primary screen with each axis stretched on its own; 2
				// fills it but keeps the design's aspect ratio.
				if(CConfig.screenFull == 1)
				{
					CConfig.screenWidth = (int)Math.Round(SystemParameters.PrimaryScreenWidth);
					CConfig.screenHeight = (int)Math.Round(SystemParameters.PrimaryScreenHeight);
					aspectRatio = false;
				}
				else if(CConfig.screenFull == 2)
				{
					CConfig.screenWidth = (int)Math.Round(SystemParameters.PrimaryScreenWidth);
					CConfig.screenHeight = (int)Math.Round(SystemParameters.PrimaryScreenHeight);
					aspectRatio = true;
				}
				// With no configured size and no full-screen mode, resizeScreen is skipped and the
				// scale factors stay at -1.0.
				if(CConfig.screenWidth > 0 || CConfig.screenHeight > 0)
				{
					resizeScreen(CConfig.screenWidth, CConfig.screenHeight, baseWidth, baseHeight, aspectRatio);
				}
				// A bordered window uses the configured position when both coordinates are zero or
				// more, and is otherwise centred by WPF.
				if(CConfig.screenBorder == 1)
				{
					clientWindow.ResizeMode = ResizeMode.CanMinimize;
					clientWindow.WindowState = WindowState.Normal;
					clientWindow.WindowStyle = WindowStyle.SingleBorderWindow;
					if(CConfig.screenTop >= 0 && CConfig.screenLeft >= 0)
					{
						clientWindow.Left = CConfig.screenLeft;
						clientWindow.Top = CConfig.screenTop;
					}
					else
					{
						clientWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					}
					clientBorder = true;
				}
				else if(CConfig.screenFull == 0 && CConfig.screenTop >= 0 && CConfig.screenLeft >= 0)
				{
					clientWindow.Left = CConfig.screenLeft;
					clientWindow.Top = CConfig.screenTop;
				}
				else if(CConfig.screenFull == 1)
				{
					clientWindow.WindowState = WindowState.Maximized;
				}
				else
				{
					double	screenWidth = SystemParameters.PrimaryScreenWidth;
					double	screenHeight = SystemParameters.PrimaryScreenHeight;
					if(screenWidth > 0 && screenHeight > 0)
					{
						clientWindow.Left = ((screenWidth - clientWindow.Width) / 2);
						clientWindow.Top = ((screenHeight - clientWindow.Height) / 2);
					}
				}
				clientWindow.BringIntoView();
				if(CConfig.splashDuration > 0)
				{
					splashIcon = CIconVector.create("splash.xaml", baseWidth, baseHeight, clientCanvas);
					// The duration is in seconds; the timer fires once, and its handler runs on a
					// timer thread.
					splashTimer = new System.Timers.Timer(CConfig.splashDuration * 1000);
					splashTimer.AutoReset = false;
					splashTimer.Elapsed += new System.Timers.ElapsedEventHandler(onSplashTimerElapsed);
					splashTimer.Start();
				}
				else
				{
					// Without a splash, login is still passed through the dispatcher.
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new dlgCallLogin(callLogin));
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
				callShutdown(4);
			}
		}

		/// <summary>
		/// Timer threads cannot touch WPF objects, so callLogin is marshalled to the UI dispatcher.
		/// </summary>
		private void onSplashTimerElapsed(object source, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				splashTimer = null;
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new dlgCallLogin(callLogin));
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
				callShutdown(4);
			}
		}

		/// <summary>
		/// Starts the on-screen keyboard, then either asks for credentials or connects with the
		/// stored ones. The login popup appears only when user or password is missing or empty, and
		/// the splash icon is reused as its background by switching its icon to the start
		/// background.
		/// </summary>
		public void callLogin()
		{
			try
			{
				CTastatur._item.run(clientCanvas, baseWidth, baseHeight);
				if(CConfig.loginUser == null || CConfig.loginPassword == null || CConfig.loginUser.Length == 0 || CConfig.loginPassword.Length == 0)
				{
					if(splashIcon == null)
					{
						splashIcon = CIconVector.create("start_bg.xaml", baseWidth, baseHeight, clientCanvas);
					}
					else
					{
						splashIcon._icon = "start_bg.xaml";
					}
					CTastatur._item.show();
					CAlphaPopupLogin._item.run(clientCanvas, CConfig.loginUser);
					CAlphaPopupLogin._item.show();
				}
				else
				{
					callConnect(CConfig.loginUser, CConfig.loginPassword);
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
				callShutdown(4);
			}
		}

		/// <summary>
		/// With stored credentials no popup exists to ask again, so a rejected login ends the
		/// client with code 2.
		/// </summary>
		public void retryLogin(int _case)
		{
			if(CConfig.loginUser == null || CConfig.loginPassword == null || CConfig.loginUser.Length == 0 || CConfig.loginPassword.Length == 0)
			{
				CAlphaPopupLogin._item.retryLogin(_case);
			}
			else
			{
				callShutdown(2);
			}
		}

		/// <summary>
		/// The scale factors must already be set by resizeScreen, or the quads and pixel icons get
		/// -1.0. Server address and credentials are set on the shared CHomeServer before run.
		/// </summary>
		public void callConnect(string _user, string _password)
		{
			CQuads.init(clientCanvas, clientWindow, scaleWidth, scaleHeight);
			CIconPixel.init(scaleWidth, scaleHeight, CConfig.scaleImage, CConfig.imageDir);
			CHomeServer	home = CHomeServer._item;
			home._ip = CConfig.homeServerIp;
			home._port = CConfig.homeServerPort;
			home._user = _user;
			home._password = _password;
			home.run();
		}

		/// <summary>
		/// Sends new credentials to the home server already set up by callConnect, without
		/// rebuilding quads or icons.
		/// </summary>
		public void callRetryConnect(string _user, string _password)
		{
			CHomeServer._item._user = _user;
			CHomeServer._item._password = _password;
			CHomeServer._item.retryLogin();
		}

		private void startZykTimer()
		{
			try
			{
				// Fires once after ten seconds; onTimerElapsed restarts it in its finally block,
				// so ticks never overlap and the gap is counted from the end of each tick.
				zykTimer = new System.Timers.Timer(10000);
				zykTimer.AutoReset = false;
				zykTimer.Elapsed += new System.Timers.ElapsedEventHandler(onTimerElapsed);
				zykTimer.Start();
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		public delegate void dlgTimerElapsed();
		/// <summary>
		/// Runs on a timer thread: the clock refresh and timeout check go to the canvas dispatcher,
		/// while the lease check runs on this thread and dispatches its own UI calls. The restart
		/// in finally keeps the timer alive even if the lease check throws.
		/// </summary>
		private void onTimerElapsed(object source, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				try
				{
					CMain._item.clientCanvas.Dispatcher.Invoke(DispatcherPriority.Normal, new dlgTimerElapsed(timerElapsed));
					onTopCheckLease();
				}
				catch(Exception ex)
				{
					CLog.logError(ex.ToString());
				}
			}
			finally
			{
				zykTimer.Start();
			}
		}

		private void timerElapsed()
		{
			try
			{
				CPanelStatus._item.refreshTime();
				checkTimeout();
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// The browser's own timeout wins while it is visible. Otherwise, after myTouchTimeout
		/// minutes without a press, popups are cleared and mytouch is shown. Example: timeout 5,
		/// last press at 10:00:00, tick at 10:05:03 gives 5.05 minutes and triggers it. Once
		/// mytouch is visible it does not trigger again, and the ten-second tick bounds how late it
		/// fires.
		/// </summary>
		private void checkTimeout()
		{
			if(CPanelBrowser._item._isVisible)
			{
				if(CPanelBrowser._item._timeoutReached)
				{
					showMyTouch();
				}
				return;
			}
			if(CConfig.myTouchTimeout > 0 && CPanelMyTouch._item.Visibility != Visibility.Visible)
			{
				if((DateTime.Now - lastBtnPress).TotalMinutes >= CConfig.myTouchTimeout)
				{
					clearPopups();
					showMyTouch();
				}
			}
		}

		/// <summary>
		/// Same element dispatch as the public design file, for the second design stream; unknown
		/// elements are skipped and an exception stops the rest of the stream.
		/// </summary>
		internal void readDesignData(Stream _xmlStream)
		{
			try
			{
				XmlReader	xmlReader = XmlReader.Create(_xmlStream);
				xmlReader.MoveToContent();
				while(xmlReader.Read())
				{
					if(xmlReader.NodeType == XmlNodeType.Element)
					{
						switch(xmlReader.Name)
						{
						case "trenner":
							// Kept for start, which creates the separator icon from it after the
							// quads.
							quadTrennerData = new CIconVectorData(xmlReader);
							break;
						case "layout":
							CSkins.onDesignLayout(xmlReader);
							break;
						case "skins":
							CSkins.onDesignData(xmlReader);
							break;
						case "status":
							CPanelStatus._item.onDesignData(xmlReader);
							break;
						case "status_plugins":
							CPanelStatusPlugins._item.onDesignData(xmlReader);
							break;
						case "menu":
							CPanelMenu._item.onDesignData(xmlReader);
							break;
						case "rooms":
							CPanelRooms._item.onDesignData(xmlReader);
							break;
						case "list":
							CPanelList._item.onDesignData(xmlReader);
							break;
						case "devices":
							CPanelDevices._item.onDesignData(xmlReader);
							break;
						case "navigation":
							CPanelNav._item.onDesignData(xmlReader);
							break;
						case "message":
							CPanelMsg._item.onDesignData(xmlReader);
							break;
						case "mytouch":
							CPanelMyTouch._item.onDesignData(xmlReader);
							break;
						case "browser":
							CPanelBrowser._item.onDesignData(xmlReader);
							break;
						case "quads":
							CQuads.onDesignData(xmlReader);
							break;
						case "templates":
							CTemplates._item.readSysTemplateDesign(xmlReader);
							break;
						case "popups":
							CSysPopups.readSysPopupDesign(xmlReader);
							break;
						case "favorites":
							CFavorites._item.onDesignData(xmlReader);
							break;
						case "system":
							CSystem._item.onDesignData(xmlReader);
							break;
						case "reconnect":
							CReconnect._item.onDesignData(xmlReader);
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// Hands each known project element to its owner; menu, rooms and message go to the same
		/// panels as in the design, but through onProjectData.
		/// </summary>
		internal void readProjectData(Stream _xmlStream)
		{
			try
			{
				XmlReader	xmlReader = XmlReader.Create(_xmlStream);
				xmlReader.MoveToContent();
				while(xmlReader.Read())
				{
					if(xmlReader.NodeType == XmlNodeType.Element)
					{
						switch(xmlReader.Name)
						{
						case "menu":
							CPanelMenu._item.onProjectData(xmlReader);
							break;
						case "rooms":
							CPanelRooms._item.onProjectData(xmlReader);
							break;
						case "mytouch":
							CPanelMyTouch._item.onProjectData(xmlReader);
							break;
						case "browsers":
							CPanelBrowser._item.onProjectData(xmlReader);
							break;
						case "message":
							CPanelMsg._item.onProjectData(xmlReader);
							break;
						case "devices":
							CDevices.onProjectData(xmlReader);
							break;
						case "device_groups":
							CDeviceGroups._item.onProjectData(xmlReader);
							break;
						case "tags":
							CTags._item.onProjectData(xmlReader);
							break;
						case "uhren":
							CUhren._item.onProjectData(xmlReader);
							break;
						case "header":
							CPanelStatus._item.onProjectData(xmlReader);
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// An attribute that is missing or not a number throws, so the later values are skipped and
		/// keep their previous values.
		/// </summary>
		private void onScreenData(XmlReader _reader)
		{
			try
			{
				baseWidth = int.Parse(_reader.GetAttribute("width"));
				baseHeight = int.Parse(_reader.GetAttribute("height"));
				screenColor = String2Color(_reader.GetAttribute("color"));
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// Builds the running screen after login: it hides the login popup and keyboard, drops the
		/// splash, sets the background and adds each panel to the canvas before calling its run.
		/// The add order sets the default stacking, with later children drawn above earlier ones.
		/// Plugins register their events once CQuads.run has built them.
		/// </summary>
		public void start()
		{
			try
			{
				CAlphaPopupLogin._item.hide();
				CAlphaPopupLogin._item.clear();
				CTastatur._item.hide();
				if(splashIcon != null)
				{
					clientCanvas.Children.Remove(splashIcon);
					splashIcon.clear();
					splashIcon = null;
				}
				clientCanvas.Background = new SolidColorBrush(screenColor);
				CSystem._item.run();
				CReconnect._item.run(clientCanvas, baseWidth, baseHeight);
				clientCanvas.Children.Add(CPanelMenu._item);
				CPanelMenu._item.run();
				clientCanvas.Children.Add(CPanelRooms._item);
				CPanelRooms._item.run();
				clientCanvas.Children.Add(CPanelList._item);
				CPanelList._item.run();
				clientCanvas.Children.Add(CPanelDevices._item);
				CPanelDevices._item.run();
				CQuads.run(clientCanvas);
				foreach(CQuadInstance plugin in CQuads.quadInstanceList)
				{
					plugin.RegisterEvents();
				}
				if(quadTrennerData != null)
				{
					quadTrenner = CIconVector.create(quadTrennerData, clientCanvas);
				}
				clientCanvas.Children.Add(CPanelMsg._item);
				CPanelMsg._item.run();
				clientCanvas.Children.Add(CPanelMyTouch._item);
				CPanelMyTouch._item.run();
				clientCanvas.Children.Add(CPanelStatus._item);
				CPanelStatus._item.run();
				clientCanvas.Children.Add(CPanelStatusPlugins._item);
				CPanelStatusPlugins._item.run();
				clientCanvas.Children.Add(CPanelNav._item);
				CPanelNav._item.run();
				clientCanvas.Children.Add(CPanelBrowser._item);
				CPanelBrowser._item.run();
				CSysPopups.run(clientCanvas, baseWidth, baseHeight);
				// The idle clock starts now, and clicks only reset it when a timeout is
				// configured.
				lastBtnPress = DateTime.Now;
				if(CConfig.myTouchTimeout > 0)
				{
					clientCanvas.PreviewMouseDown += new MouseButtonEventHandler(onPreviewMouseButtonDown);
				}
				// The timer is started only here, so the idle check and lease check run only after
				// start.
				startZykTimer();
				CPanelMenu._item.doShow(true);
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// Preview events reach the canvas before its children handle them, so any click anywhere
		/// counts as activity.
		/// </summary>
		public void onPreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			lastBtnPress = DateTime.Now;
		}

		/// <summary>
		/// Exit codes that CHomeServer hands to callShutdown, beside 0 close, 1 download failure,
		/// 2 stored login rejected and 4 start failure.
		/// </summary>
		public static class EShutdown
		{
			public const int eNoConnection = 3;
			public const int eConnectionLost = 5;
			public const int eProjectChangedOnHS = 6;
		}

		/// <summary>
		/// Cases that CHomeServer hands to retryLogin; CAlphaPopupLogin.retryLogin reads 1 as a bad user.
		/// </summary>
		public static class ELoginWrong
		{
			public const int eUser = 1;
			public const int ePassword = 2;
		}

		public delegate void dlgDoShutdown(int _code);
		/// <summary>
		/// Can be called from worker threads, so the shutdown is marshalled to the UI dispatcher;
		/// any failure here, including a missing current application, is ignored.
		/// </summary>
		public void callShutdown(int _code)
		{
			try
			{
				CLog.logError("SHUTDOWN...");
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new dlgDoShutdown(doShutdown), _code);
			}
			catch
			{}
		}

		public void doShutdown(int _code)
		{
			Application.Current.Shutdown(_code);
		}

		/// <summary>
		/// Plugins get the halt message before the home server connection is halted.
		/// </summary>
		public void haltClient()
		{
			CQuads.sendHaltPlugin();
			CHomeServer._item.halt();
		}

		public void setPrognose(string _text)
		{
			CPanelStatus._item.setPrognose(_text);
		}

		/// <summary>
		/// Aborts every open popup and plugin action, then brings the quads forward; CPopupCanvas
		/// is the only one checked for null. With design key 2, the status bar gives way to the
		/// status-plugins bar.
		/// </summary>
		public void clearPopups()
		{
			try
			{
				if(CPopupCanvas._item != null)
				{
					CPopupCanvas._item.abort();
				}
				CPopupNum._item.hide();
				CPopupUhrEdit._item.abort();
				CPopupUserEdit._item.abort();
				CFavorites._item.abort();
				CSystem._item.abort();
				CQuads.sendAbortAction();
				CQuads.bringToFront();
				if(CConfig.designKey == 2)
				{
					CPanelStatus._item.doHide();
					CPanelStatusPlugins._item.doShow();
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// With design key 2, a full panel covers the quad area, so the plugins bar is hidden and
		/// the status bar shown; the other show methods below follow the same swap.
		/// </summary>
		public void showDeviceGroup(int _src, CDeviceGroup _deviceGroup)
		{
			CPanelDevices._item.doShow(_src, _deviceGroup);
			CPanelMenu._item.doHide();
			CPanelRooms._item.doHide();
			CPanelList._item.doHide();
			if(CConfig.designKey == 2)
			{
				CPanelStatusPlugins._item.doHide();
				CPanelStatus._item.doShow();
			}
		}

		public void showRoomList(bool _goTop)
		{
			CPanelRooms._item.doShow(_goTop);
			CPanelMenu._item.doHide();
			CPanelDevices._item.doHide();
			CPanelList._item.doHide();
			if(CConfig.designKey == 2)
			{
				CPanelStatusPlugins._item.doHide();
				CPanelStatus._item.doShow();
			}
		}

		/// <summary>
		/// Hides every other main panel, including browser, mytouch and message, before the quads
		/// come forward.
		/// </summary>
		public void showList(CListDataGroup _listDataGroup, CPanelList.dlgOnLineClick _onLineClick, bool _goTop)
		{
			CPanelList._item.doShow(_listDataGroup, _onLineClick, _goTop);
			CPanelRooms._item.doHide();
			CPanelMenu._item.doHide();
			CPanelDevices._item.doHide();
			CPanelMyTouch._item.doHide();
			CPanelBrowser._item.doHide(true);
			CPanelMsg._item.doHide();
			if(CConfig.designKey == 2)
			{
				CQuads.doHide();
				CPanelStatusPlugins._item.doHide();
				CPanelStatus._item.doShow();
			}
			CQuads.bringToFront();
		}

		public void showMenu(bool _goTop)
		{
			CPanelMenu._item.doShow(_goTop);
			CPanelRooms._item.doHide();
			CPanelList._item.doHide();
			CPanelDevices._item.doHide();
			CPanelMyTouch._item.doHide();
			CPanelBrowser._item.doHide(true);
			CPanelMsg._item.doHide();
			if(CConfig.designKey == 2)
			{
				CQuads.doHide();
				CPanelStatusPlugins._item.doHide();
				CPanelStatus._item.doShow();
			}
			CQuads.bringToFront();
		}

		/// <summary>
		/// Returns to the quad view: it clears popups, both local and in the quad environment,
		/// restores the status title and closes the overlays. With design key 2 the main panels are
		/// hidden and the quads and plugins bar shown.
		/// </summary>
		public void hideAll()
		{
			clearPopups();
			CQuadEnvironment._item.clearPopups();
			CPanelStatus._item.recallTitle();
			CPanelMyTouch._item.doHide();
			CPanelBrowser._item.doHide(true);
			CPanelMsg._item.doHide();
			CTastatur._item.hide();
			CSystem._item.endCleanScreen(null, null);
			if(CConfig.designKey == 2)
			{
				CPanelMenu._item.doHide();
				CPanelList._item.doHide();
				CPanelRooms._item.doHide();
				CPanelDevices._item.doHide();
				CPanelStatus._item.doHide();
				CPanelStatusPlugins._item.doShow();
				CQuads.doShow();
			}
		}

		/// <summary>
		/// Like hideAll, but keeps open popups, the keyboard and the clean-screen state, and brings
		/// the quads forward.
		/// </summary>
		public void showQuad()
		{
			CPanelStatus._item.recallTitle();
			CPanelMyTouch._item.doHide();
			CPanelBrowser._item.doHide(true);
			CPanelMsg._item.doHide();
			if(CConfig.designKey == 2)
			{
				CPanelMenu._item.doHide();
				CPanelList._item.doHide();
				CPanelRooms._item.doHide();
				CPanelDevices._item.doHide();
				CPanelStatus._item.doHide();
				CPanelStatusPlugins._item.doShow();
				CQuads.doShow();
			}
			CQuads.bringToFront();
		}

		public void showBrowser(CBrowserItem _item)
		{
			// The quads go behind so the browser panel can cover them; abortBrowser brings them
			// forward again.
			CQuads.bringToBack();
			CPanelBrowser._item.doShow(_item);
		}

		public void abortBrowser()
		{
			CQuads.bringToFront();
		}

		public void showMyTouch()
		{
			CQuads.bringToBack();
			CPanelBrowser._item.doHide(true);
			CPanelMyTouch._item.doShow();
			CPanelMsg._item.doHide();
			if(CConfig.designKey == 2)
			{
				CQuads.doHide();
				CPanelStatusPlugins._item.doHide();
				CPanelStatus._item.doShow();
			}
		}

		public void showMsg()
		{
			CQuads.bringToBack();
			CPanelMsg._item.doShow();
			CPanelBrowser._item.doHide(true);
			CPanelMyTouch._item.doHide();
			if(CConfig.designKey == 2)
			{
				CQuads.doHide();
				CPanelStatusPlugins._item.doHide();
				CPanelStatus._item.doShow();
			}
		}

		/// <summary>
		/// Does nothing when no favourites group exists. The group is shown through the devices
		/// panel with source 9.
		/// </summary>
		public void showFavorites()
		{
			CDeviceGroup	deviceGroup = CFavorites._item._deviceGroup;
			if(deviceGroup != null)
			{
				CPanelDevices._item.doShow(9, deviceGroup);
				CPanelMenu._item.doHide();
				CPanelRooms._item.doHide();
				CPanelList._item.doHide();
				CPanelBrowser._item.doHide(true);
				CPanelMyTouch._item.doHide();
				CPanelMsg._item.doHide();
				if(CConfig.designKey == 2)
				{
					CQuads.doHide();
				}
				CQuads.bringToFront();
				if(CConfig.designKey == 2)
				{
					CPanelStatusPlugins._item.doHide();
					CPanelStatus._item.doShow();
				}
			}
		}

		delegate void dlgSelectTab(int _id, int _pos);
		delegate void dlgShowQuad();
		/// <summary>
		/// Brings a plugin to view: for each quad panel holding it, it clears the screen, shows the
		/// quads and selects the plugin's tab. Invoke is synchronous, so these steps run in this
		/// order even when called from another thread. A plugin held by several panels goes through
		/// this once per panel.
		/// </summary>
		public void onTopAndClearPopups(IQuadContent _instance, int _pos)
		{
			try
			{
				foreach(CPanelQuad panelQuad in CQuads.aPanel)
				{
					if(panelQuad != null && panelQuad.containsPlugin(_instance))
					{
						this.clientCanvas.Dispatcher.Invoke(new dlgShowQuad(hideAll), DispatcherPriority.Normal, null);
						this.clientCanvas.Dispatcher.Invoke(new dlgShowQuad(showQuad), DispatcherPriority.Normal, null);
						dlgSelectTab	selFkt = new dlgSelectTab(panelQuad.selectTab);
						panelQuad.Dispatcher.Invoke(selFkt, DispatcherPriority.Normal, new object[] { _instance._id, _pos });
					}
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// Like onTopAndClearPopups, but leaves popups and overlays in place.
		/// </summary>
		public void quadOnTop(IQuadContent _instance, int _pos)
		{
			try
			{
				foreach(CPanelQuad panelQuad in CQuads.aPanel)
				{
					if(panelQuad != null && panelQuad.containsPlugin(_instance))
					{
						this.clientCanvas.Dispatcher.Invoke(new dlgShowQuad(showQuad), DispatcherPriority.Normal, null);
						dlgSelectTab	selFkt = new dlgSelectTab(panelQuad.selectTab);
						panelQuad.Dispatcher.Invoke(selFkt, DispatcherPriority.Normal, new object[] { _instance._id, _pos });
					}
				}
			}
			catch(Exception ex)
			{
				CLog.logError(ex.ToString());
			}
		}

		/// <summary>
		/// Queues a request to bring a plugin forward later, with priority, lease and position, and
		/// turns the info button on in the status bar and, for design key 2, in the plugins bar.
		/// </summary>
		public void onTopEnqueue(IQuadContent _instance, int _priority, int _lease, int _pos)
		{
			quadQueue.enqueue(_instance, _priority, _lease, _pos);
			CPanelStatus._item.Dispatcher.Invoke(new CPanelStatus.dlgSetInfoBtnActive(CPanelStatus._item.setInfoBtnActive), true);
            if (CConfig.designKey == 2)
            {
                CPanelStatusPlugins._item.Dispatcher.Invoke(new CPanelStatus.dlgSetInfoBtnActive(CPanelStatusPlugins._item.setInfoBtnActive), true);
            }
		}

		/// <summary>
		/// Shows the next queued plugin, if any; the info buttons go off only once the queue is
		/// empty.
		/// </summary>
		public void onTopDequeue()
		{
			int				pos;
			IQuadContent	instance = quadQueue.dequeue(out pos);
			if(instance != null)
			{
				quadOnTop(instance, pos);
			}
			if(quadQueue.count <= 0)
			{
				CPanelStatus._item.Dispatcher.Invoke(new CPanelStatus.dlgSetInfoBtnActive(CPanelStatus._item.setInfoBtnActive), false);
                if (CConfig.designKey == 2)
                {
                    CPanelStatusPlugins._item.Dispatcher.Invoke(new CPanelStatus.dlgSetInfoBtnActive(CPanelStatusPlugins._item.setInfoBtnActive), false);
                }
            }
		}

		/// <summary>
		/// Called on every timer tick; after the queue's lease check, an empty queue turns the info
		/// buttons off.
		/// </summary>
		public void onTopCheckLease()
		{
			quadQueue.checkLease();
			if(quadQueue.count <= 0)
			{
				CPanelStatus._item.Dispatcher.Invoke(new CPanelStatus.dlgSetInfoBtnActive(CPanelStatus._item.setInfoBtnActive), false);
                if (CConfig.designKey == 2)
                {
                    CPanelStatusPlugins._item.Dispatcher.Invoke(new CPanelStatus.dlgSetInfoBtnActive(CPanelStatusPlugins._item.setInfoBtnActive), false);
                }
			}
		}

		/// <summary>
		/// Reads a hex colour from the end of the string: the last two digits are blue, then green,
		/// red and an optional alpha. Example: "FF8000" gives red 255, green 128, blue 0 at full
		/// alpha, and "80FF0000" gives red at alpha 128. A leading '#' in a six-digit value is
		/// never read, because only the last eight characters count. Digits that are not hex throw,
		/// and null gives opaque red.
		/// </summary>
		public static Color String2Color(string _data)
		{
			if(_data != null)
			{
				int		n = _data.Length;
				byte	a = 255;
				byte	r = 0;
				byte	g = 0;
				byte	b = 0;

				if(n >= 2)
				{
					b = byte.Parse(_data.Substring(n - 2, 2), NumberStyles.HexNumber);
				}
				if(n >= 4)
				{
					g = byte.Parse(_data.Substring(n - 4, 2), NumberStyles.HexNumber);
				}
				if(n >= 6)
				{
					r = byte.Parse(_data.Substring(n - 6, 2), NumberStyles.HexNumber);
				}
				if(n >= 8)
				{
					a = byte.Parse(_data.Substring(n - 8, 2), NumberStyles.HexNumber);
				}
				return Color.FromArgb(a, r, g, b);
			}
			else
			{
				return Color.FromRgb(255, 0, 0);
			}
		}
	}
}
