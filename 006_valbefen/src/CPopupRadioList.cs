/*
 * Shows a list of text lines from which the user picks one, page by page, through one lazily
 * created instance. onDesignData reads the layout and the repeated click_line, border and mark
 * elements. run builds one click area per click_line, with codes from 11 up, plus OK, Escape, Next
 * and Prev with codes 1 to 4, all of them reporting back through onKeyDown. show stores the lines,
 * the 1-based selection and a callback, picks the page, redraws it through calcView and adds the
 * popup to the display canvas, and hide undoes that. OK hands the selection to the callback and
 * Escape hands it 0; neither of them hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using hs_client_framework;
using System.Windows;
using System.Xml;

namespace valbefen
{
    public class CPopupRadioList : Canvas, IPopupBase
    {
        #region singleton
        /// <summary>
        /// Created on the first read of _item and returned unchanged on every later read.
        /// </summary>
        private static CPopupRadioList myItem;


        public static CPopupRadioList _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPopupRadioList();
                }
                return myItem;
            }
        }
        #endregion



        public CPopupRadioList()
        {
            clickLineDataList = new List<CPopupClickAreaData>();
            clickLineList = new List<CPopupClickArea>();

            borderDataList = new List<CIconVectorData>();
            borderList = new List<CIconVector>();

            markDataList = new List<CIconVectorData>();
            markList = new List<CIconVector>();
        }

        /// <summary>
        /// Position and size of the visible box inside the popup, read from the design; the popup
        /// itself spans the whole base area given to run.
        /// </summary>
        public int myTop;
        public int myLeft;
        public int myWidth;
        public int myHeight;
        public String myBgIcon = "";

        private Canvas baseCanvas;

        private CIconVector bgIcon;

        private CPopupClickAreaData clickOkData;
        private CPopupClickArea clickOk;
        private CPopupClickAreaData clickEscData;
        private CPopupClickArea clickEsc;

        private CTextData titleData;
        private CText myTitle;

        private CPopupClickAreaData clickNextData;
        private CPopupClickArea clickNext;

        private CPopupClickAreaData clickPrevData;
        private CPopupClickArea clickPrev;

        /// <summary>
        /// clickLineList and markList are built in design order, and calcView uses the same index i
        /// for a line area and its mark, so the i-th mark is the one shown for the i-th line area.
        /// </summary>
        private List<CPopupClickAreaData> clickLineDataList;
        private List<CPopupClickArea> clickLineList;

        private List<CIconVectorData> borderDataList;
        private List<CIconVector> borderList;

        private List<CIconVectorData> markDataList;
        private List<CIconVector> markList;

        /// <summary>
        /// Zero-based index in myLines of the line shown in the first line area. It moves in steps
        /// of the line area count, which is one page.
        /// </summary>
        private int topLine;








        /// <summary>
        /// Reads the attributes of the popup element, then its children up to the matching end tag.
        /// Single elements such as title or click_ok overwrite earlier ones, while click_line,
        /// border and mark append, so their order in the XML sets their order in the lists. Errors,
        /// a missing or non-numeric size attribute among them, are logged and end the read at that
        /// point.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            try
            {
                myTop = int.Parse(_xml.GetAttribute("top"));
                myLeft = int.Parse(_xml.GetAttribute("left"));
                myWidth = int.Parse(_xml.GetAttribute("width"));
                myHeight = int.Parse(_xml.GetAttribute("height"));

                myBgIcon = _xml.GetAttribute("ico");

                if (!_xml.IsEmptyElement)
                {
                    String nodeName = _xml.Name;
                    while (_xml.Read())
                    {
                        if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == nodeName)
                        {
                            break;
                        }
                        if (_xml.NodeType == XmlNodeType.Element)
                        {
                            switch (_xml.Name)
                            {
                                case "title":
                                    titleData = new CTextData(_xml);
                                    break;

                                case "click_ok":
                                    clickOkData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_esc":
                                    clickEscData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_next":
                                    clickNextData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_prev":
                                    clickPrevData = new CPopupClickAreaData(_xml);
                                    break;
                                case "click_line":
                                    CPopupClickAreaData clickLineData = new CPopupClickAreaData(_xml);
                                    clickLineDataList.Add(clickLineData);
                                    break;

                                case "border":
                                    CIconVectorData border = new CIconVectorData(_xml);
                                    borderDataList.Add(border);
                                    break;
                                case "mark":
                                    CIconVectorData mark = new CIconVectorData(_xml);
                                    markDataList.Add(mark);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Call once, after onDesignData. It sizes the popup to the whole base area with a
        /// transparent brush, which still takes mouse hits outside the inner box, and builds every
        /// control inside baseCanvas.
        /// </summary>
        public void run(Canvas _displayCanvas, int _baseWidth, int _baseHeight)
        {
            try
            {
                displayCanvas = _displayCanvas;

                Width = _baseWidth;
                Height = _baseHeight;

                SetValue(Canvas.TopProperty, 0.0);
                SetValue(Canvas.LeftProperty, 0.0);
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));



                baseCanvas = new Canvas();
                baseCanvas.Width = myWidth;
                baseCanvas.Height = myHeight;
                baseCanvas.SetValue(Canvas.TopProperty, (Double)myTop);
                baseCanvas.SetValue(Canvas.LeftProperty, (Double)myLeft);

                bgIcon = CIconVector.create(myBgIcon, myWidth, myHeight, baseCanvas);
                myTitle = CText.create(titleData, baseCanvas);

                clickOk = CPopupClickArea.create(this, clickOkData, baseCanvas, 1);
                clickEsc = CPopupClickArea.create(this, clickEscData, baseCanvas, 2);
                clickNext = CPopupClickArea.create(this, clickNextData, baseCanvas, 3);
                clickPrev = CPopupClickArea.create(this, clickPrevData, baseCanvas, 4);




                foreach (CIconVectorData clickBorder in borderDataList)
                {
                    CIconVector myBorder = CIconVector.create(clickBorder, baseCanvas);
                    borderList.Add(myBorder);
                }

                foreach (CIconVectorData clickMark in markDataList)
                {
                    CIconVector myMark = CIconVector.create(clickMark, baseCanvas);
                    markList.Add(myMark);
                    // Marks start hidden; calcView shows only the one next to the selected line.
                    myMark._visible = false;
                }

                // Line areas get codes from 11 up, so onKeyDown can subtract 10 to get a 1-based
                // position on the page without clashing with the codes 1 to 4 of the buttons.
                int i = 11;
                foreach (CPopupClickAreaData clickLine in clickLineDataList)
                {
                    CPopupClickArea myListPosition = CPopupClickArea.create(this, clickLine, baseCanvas, i);
                    clickLineList.Add(myListPosition);
                    i++;
                }








                Children.Add(baseCanvas);
                MouseLeftButtonDown += this_MouseLeftButtonDown;
                MouseLeftButtonUp += this_MouseLeftButtonUp;
                MouseLeave += this_MouseLeave;
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }


        private Canvas displayCanvas;

        /// <summary>
        /// _selectedLine is 1-based, and 0 means nothing is selected, which puts OK into its
        /// secondary state. _lines must not be null, because calcView reads its length. The popup
        /// is added to displayCanvas here, and since a WPF element can have only one parent, hide
        /// has to run before the next show.
        /// </summary>
        public void show(String _title, String[] _lines, int _selectedLine, dlgOnFinish _onFinish)
        {
            try
            {
                myLines = _lines;
                mySelectedLine = _selectedLine;
                myOnFinish = _onFinish;

                myTitle._text = _title;
                // Opens on the page that holds the selection, with one line per click_line area.
                // For example, with 4 areas selection 6 gives (6-1)/4=1 and topLine 4.
                if (mySelectedLine > 0 && clickLineList.Count > 0)
                {
                    int _p = (mySelectedLine - 1) / clickLineList.Count;
                    topLine = _p * clickLineList.Count;
                }
                else
                {
                    topLine = 0;
                }
                calcView();

                if (displayCanvas != null)
                {
                    displayCanvas.Children.Add(this);
                    this.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Resets the stored lines, selection and callback and takes the popup off the display
        /// canvas if it is there; the controls built by run stay in place for the next show.
        /// </summary>
        public void hide()
        {
            try
            {
                myLines = null;
                mySelectedLine = 0;
                myOnFinish = null;
                this.Visibility = Visibility.Hidden;

                if (displayCanvas != null)
                {
                    if (displayCanvas.Children.Contains(this))
                    {
                        displayCanvas.Children.Remove(this);
                    }
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }


        private void calcView()
        {
            try
            {
                int myLineCount = myLines.Length;
              

                for (int i = 0; i < clickLineList.Count; i++)
                {
                    CPopupClickArea myLine = clickLineList[i];
                    if (topLine + i < myLineCount)
                    {
                        myLine._text = myLines[topLine + i];
                        if (mySelectedLine == topLine + i + 1)
                        {
                            markList[i]._visible = true;
                        }
                        else
                        {
                            markList[i]._visible = false;
                        }
                    }
                    else
                    {
                        myLine._text = null;
                        markList[i]._visible = false;
                    }
                }

                // The secondary state marks Prev on the first page, Next on the last page and OK
                // when nothing is selected.
                if (topLine == 0)
                {
                    clickPrev._secState = true;
                }
                else
                {
                    clickPrev._secState = false;
                }
                // For example, 10 lines and 4 areas give a limit of 6, so topLine 8 counts as the
                // last page while topLine 4 does not.
                if (topLine >= myLineCount - clickLineList.Count)
                {
                    clickNext._secState = true;
                }
                else
                {
                    clickNext._secState = false;
                }

                if (mySelectedLine == 0)
                {
                    clickOk._secState = true;
                }
                else
                {
                    clickOk._secState = false;
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Reports 0, the same value that means no selection; a null callback makes this do
        /// nothing.
        /// </summary>
        private void onAbort()
        {
            if (myOnFinish != null)
            {
                myOnFinish(0);
            }
        }

        private void onOk()
        {
            if (myOnFinish != null)
            {
                myOnFinish(mySelectedLine);
            }
        }

        private void onLineClick(int _line)
        {
            if (topLine + _line <= myLines.Length)
            {
                mySelectedLine = topLine + _line;
                calcView();
            }
        }
        /// <summary>
        /// Moves on one page while lines follow the current page; with 10 lines and 4 areas,
        /// topLine goes from 0 to 4 to 8 and stops there.
        /// </summary>
        private void onNext()
        {
            int myLineCount = myLines.Length;

            if (topLine < myLineCount - clickLineList.Count)
            {
                topLine = topLine + clickLineList.Count;
                calcView();
            }
        }
        /// <summary>
        /// Goes back one page and stops at 0; with 4 areas, topLine 4 returns to 0.
        /// </summary>
        private void onPrev()
        {
            if (topLine > 0)
            {
                topLine = topLine - clickLineList.Count;
                if (topLine < 0)
                {
                    topLine = 0;
                }

                calcView();
            }
        }


        /// <summary>
        /// State of the current show call: the lines as given, the 1-based selection with 0 for
        /// none, and the callback. hide resets all three.
        /// </summary>
        private String[] myLines;
        private int mySelectedLine = 0;
        private dlgOnFinish myOnFinish;


        private int viewLinesCount;

        #region IPopupBase Member

        /// <summary>
        /// Primary events act on every code: 1 is OK, 2 Escape, 3 the next page, 4 the previous
        /// page, and any other code is taken as a line area code. Non-primary events ignore codes 1
        /// to 4 but still select lines, so a line is selected on either kind of event.
        /// </summary>
        public void onKeyDown(int _key, bool _isPrimary)
        {
            if (_isPrimary)
            {
                switch (_key)
                {
                    case 1:
                        onOk();
                        break;
                    case 2:
                        onAbort();
                        break;
                    case 3:
                        onNext();
                        break;
                    case 4:
                        onPrev();
                        break;
                    default:
                        onLineClick(_key - 10);
                        break;
                }
            }
            else
            {
                switch (_key)
                {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                    default:
                        onLineClick(_key - 10);
                        break;
                }
            }
        }

        public void onKeyUp(int _key, bool _isPrimary)
        {
        }

        public void this_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {}

        public void this_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {}

        public void this_MouseLeave(object sender, EventArgs e)
        {}


        #endregion

        /// <summary>
        /// Receives the 1-based selected line on OK, or 0 on Escape.
        /// </summary>
        public delegate void dlgOnFinish(int _line);
    }
}
