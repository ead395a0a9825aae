/*
 * A popup that lets the user choose how an event's day is set: by kEventTypeUhr (no day shown), by
 * a single date, or by a range. onDesignData first reads the layout and child elements from XML,
 * and run builds the canvas tree and click areas from that data once. show then binds the master
 * editor and event data, sets the view through calcView and adds the popup to the display canvas;
 * hide unbinds both and removes it. Clicks come back through onKeyDown as kInput ids, which either
 * call the master or reset the day type locally. Every caller shares the one instance from _item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Xml;

namespace valbefen
	{
	public class CPopupUhrDateType : Canvas, hs_client_framework.IPopupBase
		{
		/// <summary>
		/// Ids handed to each CPopupClickArea in run; onKeyDown receives them back as _key and
		/// dispatches on them.
		/// </summary>
		private const int                                       kInputBack = 1;
		private const int                                       kInputDate = 3;
		private const int                                       kInputRange = 4;
		private const int                                       kInputEdit = 5;
		private const int                                       kInputDelete = 6;

		/// <summary>
		/// Values compared with myEventData._dayType in calcView and onEdit; any other value
		/// matches no branch and leaves the view as it was.
		/// </summary>
		private const int                                       kEventTypeUhr = 1;
		private const int                                       kEventTypeRange = 2;
		private const int                                       kEventTypeDate = 3;

		private static CPopupUhrDateType                        myItem = null;
		/// <summary>
		/// Created on first access, so onDesignData, run and show all act on the same object and
		/// share its fields.
		/// </summary>
		public static CPopupUhrDateType   _item
		    {
		    get
		    	{
		        if (myItem == null)
		        	{
		            myItem = new CPopupUhrDateType();
		            }
		        return myItem;
		    	}
		    }
		/// <summary>
		/// Position and size of baseCanvas inside the popup, read from the top, left, width and
		/// height attributes; the popup itself spans the whole base area given to run.
		/// </summary>
		public int                                           	myTop = 0;
		public int                                           	myLeft = 0;
		public int                                           	myWidth = 0;
		public int                                           	myHeight = 0;
		public string                                          	myBgIcon = "";
        /// <summary>
        /// Filled from each "line" element in onDesignData and turned into iconLine in run, one
        /// icon per entry.
        /// </summary>
        private List<hs_client_framework.CIconVectorData>       iconLineData = new List<hs_client_framework.CIconVectorData>();
        private List<hs_client_framework.CIconVector>           iconLine = new List<hs_client_framework.CIconVector>();
        private Canvas                                          baseCanvas;
		private hs_client_framework.CIconVector			        bgIcon;

		private hs_client_framework.CPopupClickAreaData		    clickBackData;
		private hs_client_framework.CPopupClickArea			    clickBack;

		private hs_client_framework.CPopupClickAreaData		    clickEditData;
		private hs_client_framework.CPopupClickArea			    clickEdit;

		private hs_client_framework.CPopupClickAreaData		    clickDeleteData;
		private hs_client_framework.CPopupClickArea			    clickDelete;

		private hs_client_framework.CTextData                   titleData;
		private hs_client_framework.CText                       myTitle;

		private hs_client_framework.CTextData                   displayData;
		private hs_client_framework.CText                       myDisplay;

		private hs_client_framework.CPopupClickAreaData		    clickDateData;
		private hs_client_framework.CPopupClickArea			    clickDate;

		private hs_client_framework.CPopupClickAreaData		    clickRangeData;
		private hs_client_framework.CPopupClickArea			    clickRange;

		/// <summary>
		/// Set by run; show and hide add or remove the popup only when this is non-null.
		/// </summary>
		private Canvas                                              displayCanvas;
		/// <summary>
		/// Valid only between show and hide, which sets both back to null; the click handlers read
		/// them.
		/// </summary>
		private CPopupUhrEdit                                       myMaster;
        private CUhrEventData                                       myEventData;

		public                                              CPopupUhrDateType()
			{
			}
		
		/// <summary>
		/// int.Parse throws on a missing or non-numeric attribute; the catch logs it, the remaining
		/// size fields keep their defaults and no child elements are read. A repeated child element
		/// replaces the earlier data, except "line", which accumulates; unknown element names are
		/// skipped.
		/// </summary>
		public void                                         onDesignData(XmlReader _xml)
		    {
		    try
		    	{
		    	myTop       = int.Parse(_xml.GetAttribute("top"));
		    	myLeft      = int.Parse(_xml.GetAttribute("left"));
		    	myWidth     = int.Parse(_xml.GetAttribute("width"));
		    	myHeight    = int.Parse(_xml.GetAttribute("height"));
		    	myBgIcon    = _xml.GetAttribute("ico");
				// An empty element has no end tag, so reading on would walk into the following
				// sibling elements.
				if (_xml.IsEmptyElement == false)
					{
					string xmlName = _xml.Name;
					while (_xml.Read())
						{
						// Reading stops at the end tag whose name matches the element this method
						// was called on.
						if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == xmlName)
							break;
						else if (_xml.NodeType == XmlNodeType.Element)
						    {
						    switch (_xml.Name)
						        {
                                case "title":
                                    titleData				= new hs_client_framework.CTextData(_xml);
                                    break;

                                case "display":
                                    displayData 			= new hs_client_framework.CTextData(_xml);
                                    break;

								case "click_back":
									clickBackData	        = new hs_client_framework.CPopupClickAreaData(_xml);
									break;

								case "click_edit":
									clickEditData	        = new hs_client_framework.CPopupClickAreaData(_xml);
									break;

								case "click_delete":
									clickDeleteData	        = new hs_client_framework.CPopupClickAreaData(_xml);
									break;

								case "click_date":
									clickDateData	        = new hs_client_framework.CPopupClickAreaData(_xml);
									break;

								case "click_range":
									clickRangeData	        = new hs_client_framework.CPopupClickAreaData(_xml);
									break;
								
								case "line":
								    iconLineData.Add(new hs_client_framework.CIconVectorData(_xml));
								    break;
						        }
						    }
						}
					}
		        }
		    catch (Exception ex)
		    	{
		        hs_client_framework.CLog.logError(ex.ToString());
		        }
			}

		public void							run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
			{
			try
				{
				displayCanvas	        = _displayCanvas;
				// The popup covers the whole base area at 0,0, while its visible content sits in
				// baseCanvas at myTop/myLeft.
				Width			        = _baseWidth;
				Height			        = _baseHeight;
				SetValue(Canvas.TopProperty, (double)0);
				SetValue(Canvas.LeftProperty, (double)0);
                
                // A transparent brush, unlike a null background, makes WPF hit-test the whole
                // popup area, so clicks outside baseCanvas land on the popup and not on what lies
                // beneath it.
                Background              = new SolidColorBrush(Color.FromArgb(0,0,0,0));

                baseCanvas              = new Canvas();
                baseCanvas.Width        = myWidth;
                baseCanvas.Height       = myHeight;
                baseCanvas.SetValue(Canvas.TopProperty, (double)myTop);
                baseCanvas.SetValue(Canvas.LeftProperty, (double)myLeft);

                bgIcon	                = hs_client_framework.CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
				foreach (hs_client_framework.CIconVectorData iconData in iconLineData)
				    iconLine.Add(hs_client_framework.CIconVector.create(iconData, baseCanvas));

				myTitle                 = hs_client_framework.CText.create(titleData, baseCanvas);
				myDisplay               = hs_client_framework.CText.create(displayData, baseCanvas);

				// Each click area gets this popup and its kInput id; onKeyDown later receives that
				// id.
				clickBack               = hs_client_framework.CPopupClickArea.create(this, clickBackData, baseCanvas, kInputBack);
				clickDate               = hs_client_framework.CPopupClickArea.create(this, clickDateData, baseCanvas, kInputDate);
				clickRange              = hs_client_framework.CPopupClickArea.create(this, clickRangeData, baseCanvas, kInputRange);
                clickEdit               = hs_client_framework.CPopupClickArea.create(this, clickEditData, baseCanvas, kInputEdit);
                clickDelete             = hs_client_framework.CPopupClickArea.create(this, clickDeleteData, baseCanvas, kInputDelete);

				Children.Add(baseCanvas);
				// The three handlers below have empty bodies.
				MouseLeftButtonDown		+= new MouseButtonEventHandler(this_MouseLeftButtonDown);
				MouseLeftButtonUp		+= new MouseButtonEventHandler(this_MouseLeftButtonUp);
				MouseLeave				+= new MouseEventHandler(this_MouseLeave);
				}
			catch (Exception ex)
				{
				hs_client_framework.CLog.logError(ex.ToString());
				}
			}

		/// <summary>
		/// calcView runs before the popup is added, so it is first shown with the right states. If
		/// _eventData is null, calcView throws inside its own try and logs the error, and the popup
		/// is still shown. A second show without hide makes Children.Add throw, which is caught and
		/// logged here.
		/// </summary>
		public void							show(CPopupUhrEdit _master, CUhrEventData _eventData)
			{
			try
				{
                myMaster            = _master;
                myEventData         = _eventData;
                calcView();
				if (displayCanvas != null)
					{
					displayCanvas.Children.Add(this);
					Visibility	    = Visibility.Visible;
					}
				}
			catch (Exception ex)
				{
				hs_client_framework.CLog.logError(ex.ToString());
				}
			}

		public void							hide()
			{
			try
				{
                myMaster            = null;
                myEventData         = null;
				Visibility	        = Visibility.Hidden;
				// The Contains check lets hide be called safely when the popup is not on the
				// display canvas.
				if ((displayCanvas != null) && (displayCanvas.Children.Contains(this) == true))
					displayCanvas.Children.Remove(this);
				}
			catch (Exception ex)
				{
				hs_client_framework.CLog.logError(ex.ToString());
				}
			}

        /// <summary>
        /// Maps _dayType onto the controls. For example, with type 2 (kEventTypeRange) the display
        /// shows _textRange, the range area gets its selected state, the date area loses it, and
        /// edit and delete become visible. With kEventTypeUhr the display, edit and delete are all
        /// hidden and neither area is selected.
        /// </summary>
        private void                        calcView()
            {
            try
                {
                if (myEventData._dayType == kEventTypeUhr)
                    {
                    clickDate._secState     = false;
                    clickRange._secState    = false;
                    myDisplay._visible	    = false;
                    clickEdit._visible	    = false;
                    clickDelete._visible	= false;
                    }
                else if (myEventData._dayType == kEventTypeRange)
                    {
                    myDisplay._text         = myEventData._textRange;
                    clickDate._secState     = false;
                    clickRange._secState    = true;
                    myDisplay._visible	    = true;
                    clickEdit._visible	    = true;
                    clickDelete._visible	= true;
                    }
                else if (myEventData._dayType == kEventTypeDate)
                    {
                    myDisplay._text         = myEventData._textDay;
                    clickDate._secState     = true;
                    clickRange._secState    = false;
                    myDisplay._visible	    = true;
                    clickEdit._visible	    = true;
                    clickDelete._visible	= true;
                    }
                }
		    catch (Exception ex)
		        {
		        hs_client_framework.CLog.logError(ex.ToString());
		        }
            }

        /// <summary>
        /// The Back area only notifies the master; the popup does not hide itself here.
        /// </summary>
        private void                        onOk()
            {
            myMaster.onDateTypeFinish();
            }
        /// <summary>
        /// Edit follows the current type. Under kEventTypeUhr nothing happens, and calcView hides
        /// the edit area in that state anyway.
        /// </summary>
        private void                        onEdit()
            {
            if (myEventData._dayType == kEventTypeDate)
                myMaster.onDateTypeEditDate();
            else if (myEventData._dayType == kEventTypeRange)
                myMaster.onDateTypeEditRange();
            }

        /// <summary>
        /// Delete does not call the master. It sets the event data's day type back to kEventTypeUhr
        /// and redraws, which hides the display, edit and delete areas.
        /// </summary>
        private void                        onDelete()
            {
            myEventData._dayType = kEventTypeUhr;
            calcView();
            }

        private void                        onDate()
            {
            myMaster.onDateTypeEditDate();
            }

        private void                        onRange()
            {
            myMaster.onDateTypeEditRange();
            }

        /// <summary>
        /// With _isPrimary true all five ids are handled. Otherwise only the date and range ids
        /// are, so back, edit and delete do nothing.
        /// </summary>
        public void                                         onKeyDown(int _key, bool _isPrimary)
			{
            if (_isPrimary == true)
                {
                switch (_key)
                    {
                    default:
                        break;

                    case kInputBack:
                        onOk();
                        break;

                    case kInputDate:
                        onDate();
                        break;

                    case kInputRange:
                        onRange();
                        break;

                    case kInputEdit:
                        onEdit();
                        break;

                    case kInputDelete:
                        onDelete();
                        break;
                    }
                }
            else
                {
                switch (_key)
                    {
                    default:
                        break;

                    case kInputDate:
                        onDate();
                        break;

                    case kInputRange:
                        onRange();
                        break;
                    }
                }
			}

		/// <summary>
		/// Key releases are ignored; all actions happen in onKeyDown.
		/// </summary>
		public void										    onKeyUp(int _key, bool _isPrimary)
		    {
		    }

		/// <summary>
		/// Subscribed in run but empty; clicks are handled through the click areas and onKeyDown.
		/// </summary>
		public void                                         this_MouseLeftButtonDown(object sender, MouseEventArgs e)
			{
			}

		public void                                         this_MouseLeftButtonUp(object sender, MouseEventArgs e)
			{
			}

		public void                                         this_MouseLeave(object sender, EventArgs e)
			{
			}
		}
	}
