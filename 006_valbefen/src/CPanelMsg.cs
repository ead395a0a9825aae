/*
 * Provides a freehand drawing board, held as one lazily created instance: while the left mouse
 * button is held over the panel, pointer movements become line segments, red unless the design
 * sets a stroke color, on an inner canvas. onDesignData must run before run, which builds the
 * background, the inner board and the delete button from the design data, hooks the mouse handlers
 * and leaves the panel hidden until doShow. Whenever the segment count reaches one, CPanelStatus
 * is told that a message exists, and the delete button clears all segments and resets that status.
 * At most 3000 segments are kept, with the oldest dropped first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Xml;
using System.Windows.Shapes;
using System.Windows.Media;
using hs_client_framework;
using System.Windows.Documents;




namespace valbefen
{
    public class CPanelMsg : Canvas
    {


        private static CPanelMsg myItem;


        public static CPanelMsg _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CPanelMsg();
                }
                return myItem;
            }
        }




        public CPanelMsg()
        {
            myLineList = new List<Line>();


        }


        private int myLeft;
        private int myTop;
        private int myWidth;
        private int myHeight;


        private String myIcoBgName;
        private CIconVector myIcoBg;

        private Color myBgColor = Color.FromArgb(0, 0, 0, 0);

        /// <summary>
        /// oldPoint is where the next segment starts and mouseWasDown says whether it is valid.
        /// Both are set on button down or on entering with the button held, and the flag is cleared
        /// on button up or on leaving.
        /// </summary>
        private Point oldPoint;
        private Boolean mouseWasDown;

        private Color myStrokeColor = Color.FromArgb(255, 255, 0, 0);

        /// <summary>
        /// Mirrors the segments on myBoard in drawing order, so the oldest one can be found and
        /// removed when the cap is reached.
        /// </summary>
        private List<Line> myLineList;

        private String myTitle;

        /// <summary>
        /// Static, so the delete button layout read by onDesignData is the one run uses.
        /// </summary>
        private static CButtonData dataBtnDelete;

        private CButton myBtnDelete;
        private Canvas myBoard;

        /// <summary>
        /// left, top, width and height must be valid integers, or int.Parse throws, and nothing in
        /// this method catches it. color and stroke are optional; without them the background stays
        /// transparent and the stroke opaque red.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            myLeft = int.Parse(_xml.GetAttribute("left"));
            myTop = int.Parse(_xml.GetAttribute("top"));
            myWidth = int.Parse(_xml.GetAttribute("width"));
            myHeight = int.Parse(_xml.GetAttribute("height"));

            myIcoBgName = _xml.GetAttribute("ico_bg");

            myTitle = _xml.GetAttribute("title");


            String myColor = _xml.GetAttribute("color");
            if (myColor != null)
            {
                myBgColor = CMain.String2Color(myColor);
            }
            myColor = _xml.GetAttribute("stroke");
            if (myColor != null)
            {
                myStrokeColor = CMain.String2Color(myColor);
            }

            Width = myWidth;
            Height = myHeight;
            // Canvas.Left and Canvas.Top are double-typed attached properties, which is why the
            // ints are cast; a boxed int would be rejected by SetValue.
            SetValue(Canvas.LeftProperty, (Double)myLeft);
            SetValue(Canvas.TopProperty, (Double)myTop);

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
                            case "delete_btn":
                                dataBtnDelete = new CButtonData(_xml);
                                break;
                        }
                    }
                }
            }
        }




        public void onProjectData(XmlReader _xml)
        {}
        /// <summary>
        /// Builds the visuals from the design data and subscribes the mouse handlers. The panel
        /// ends up hidden, so doShow is needed before anything can be drawn.
        /// </summary>
        public void run()
        {
            try
            {
                Background = new SolidColorBrush(myBgColor);

                if (myIcoBgName != null && myIcoBgName.Length > 0)
                {
                    // The background icon covers the whole panel and is created only when a name
                    // was configured.
                    myIcoBg = CIconVector.create(myIcoBgName, myWidth, myHeight, this);
                }

                myBoard = new Canvas();
                myBoard.Width = myWidth;
                myBoard.Height = myHeight;
                myBoard.SetValue(Canvas.TopProperty, 0.0);
                myBoard.SetValue(Canvas.LeftProperty, 0.0);

                this.Children.Add(myBoard);

                myBtnDelete = CButton.create(dataBtnDelete, this, onDeleteClick);




                this.MouseLeftButtonDown += onMouseLeftButtonDown;
                this.MouseLeftButtonUp += onMouseLeftButtonUp;
                this.MouseLeave += onMouseLeave;
                this.MouseEnter += onMouseEnter;
                this.MouseMove += onMouseMove;

                Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        /// <summary>
        /// Acts only when the panel is not yet visible, so repeated calls do not set the status
        /// title again.
        /// </summary>
        public void doShow()
        {
            if (Visibility != Visibility.Visible)
            {
                CPanelStatus._item.setTitle(myTitle, false);
                Visibility = Visibility.Visible;
            }
        }
        public void doHide()
        {
            if (Visibility != Visibility.Hidden)
            {
                Visibility = Visibility.Hidden;
            }
        }



        public void onMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                mouseWasDown = true;

                oldPoint = e.GetPosition(this);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
        public void onMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseWasDown = false;
        }

        /// <summary>
        /// Entering with the button already held starts a new stroke at the entry point, so the
        /// place where the pointer left and the place where it came back are not joined by a line.
        /// </summary>
        public void onMouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    mouseWasDown = true;

                    oldPoint = e.GetPosition(this);
                }
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }

        public void onMouseLeave(object sender, MouseEventArgs e)
        {
            mouseWasDown = false;
        }

        /// <summary>
        /// A segment is added only once the pointer has moved at least 5 units on either axis from
        /// oldPoint. Smaller moves leave oldPoint where it is, so they add up. For example, from
        /// (10,10), a move to (12,13) draws nothing, and a following move to (15,12) draws one
        /// segment from (10,10) to (15,12).
        /// </summary>
        public void onMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point mouseCurr = e.GetPosition(this);

                    if (mouseWasDown)
                    {
                        if (Math.Abs(mouseCurr.X - oldPoint.X) >= 5 || Math.Abs(mouseCurr.Y - oldPoint.Y) >= 5)
                        {
                            Line line = new Line();
                            line.X1 = oldPoint.X;
                            line.Y1 = oldPoint.Y;
                            line.X2 = mouseCurr.X;
                            line.Y2 = mouseCurr.Y;
                            line.StrokeThickness = 3;
                            line.Stroke = new SolidColorBrush(myStrokeColor);

                            myBoard.Children.Add(line);
                            myLineList.Add(line);

                            // Reaches 1 on the first segment after a start or a delete, which is
                            // when the status message is switched on.
                            if (myLineList.Count == 1)
                            {

                                CPanelStatus._item.setStatusMessage(true);
                            }

                            // Caps the drawing at 3000 segments: when a new one makes 3001, the
                            // oldest is removed from both the list and the board.
                            if (myLineList.Count > 3000)
                            {
                                line = myLineList[0];
                                myLineList.RemoveAt(0);
                                myBoard.Children.Remove(line);
                                line = null;
                            }

                            oldPoint = mouseCurr;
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
        /// Empties both the list and the board, then tells CPanelStatus that no message remains;
        /// the next segment drawn switches it on again.
        /// </summary>
        public void onDeleteClick()
        {
            try
            {
                if (myLineList != null)
                {
                    myLineList.Clear();
                }
                myBoard.Children.Clear();
                CPanelStatus._item.setStatusMessage(false);
            }
            catch (Exception ex)
            {
                CLog.logError(ex.ToString());
            }
        }
    }
}
