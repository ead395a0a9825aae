/*
 * Drives the editing of one timer's event list as a small state machine over a chain of popups,
 * shared as one instance through _item. start opens either the event overview, when the timer
 * already has events, or the editor for a blank event. The popups call back into the public on...
 * methods, and each of these hides the current popup, updates the working event data and shows the
 * next popup. myState records where the flow is (0 idle, 1 overview, 2 new event with no overview
 * behind it, 3 editing from the overview, 4 waiting for a delete confirmation) and decides where a
 * cancel leads. Changes go to the server only when an action is chosen or a delete is confirmed,
 * and finish hands control back through the callback given to start.
 */
using System;
using hs_client_framework;

namespace valbefen
{
    public class CPopupUhrEdit
    {
        /**************************************************************************
         * STATIC DEFS
         * ***********************************************************************/
        static CPopupUhrEdit myItem;

        /// <summary>
        /// Creates the shared instance on first access. CUhrEventData reads the action list through
        /// this instance, so the template of the flow currently started decides the action texts it
        /// shows.
        /// </summary>
        public static CPopupUhrEdit _item { get { if (myItem == null) myItem = new CPopupUhrEdit(); return myItem; } }

        /**************************************************************************
         * DELEGATES
         ***************************************************************************/
        public delegate void DelegateOnFinish(object _parent);

        /**************************************************************************
         * PROPERTIES
         ***************************************************************************/
        private CUhrItem myUhrItem;
        /// <summary>
        /// Source of the action names that are offered after an event is confirmed and that
        /// _actionList returns.
        /// </summary>
        private CTemplateItem myTemplateItem;
        /// <summary>
        /// finish invokes this callback with myParent once, and then clears both.
        /// </summary>
        private DelegateOnFinish myOnFinish;
        private object myParent;
        /// <summary>
        /// Set before each popup is shown, so the callbacks and onUhrChanged know which popup is
        /// active; finish and abort reset it to 0.
        /// </summary>
        private int myState;

        /// <summary>
        /// The event being edited. Its data is parsed into myUhrEventDataInWork, and edits change
        /// only that copy until onActionSelected sends the copy's rebuilt string.
        /// </summary>
        private CUhrEventItem myUhrEventInWork;
        private CUhrEventData myUhrEventDataInWork;
        /// <summary>
        /// Scroll position of the overview, saved each time the overview hands off, so that
        /// returning reopens it at the same line.
        /// </summary>
        private int myAktOverviewTopLine;

        public CUhrItem _uhrItem { get { return myUhrItem; } }

        public String[] _actionList
        {
            get
            {
                // Null when the template has no timer action; CUhrEventData._textAction then shows
                // no action name.
                if (myTemplateItem._timerAction != null)
                    return myTemplateItem._timerAction._action;
                return null;
            }
        }


        /**************************************************************************
         * OVERALL METHODS
         * ***********************************************************************/

        public void start(CUhrItem _uhrItem, CTemplateItem _templateItem, object _parent, DelegateOnFinish _onFinish)
        {
            try
            {
                myAktOverviewTopLine = 0;
                myUhrItem = _uhrItem;
                // Registers for timer changes so an open overview can refresh; finish and abort
                // remove the hook again.
                myUhrItem._onUhrChangedEdit = new CUhrItem.DelegateOnUhrChanged(onUhrChanged);
                myTemplateItem = _templateItem;
                myParent = _parent;
                myOnFinish = _onFinish;
                // With no events there is nothing to list, so the editor opens straight away with
                // a blank event in state 2, and cancelling it ends the whole flow instead of
                // returning to an overview.
                if (myUhrItem._eventCount > 0)
                {
                    myState = 1;
                    CPopupUhrOverview._item.show(this, myUhrItem, myAktOverviewTopLine);
                }
                else
                {
                    myState = 2;
                    myUhrEventInWork = new CUhrEventItem();
                    myUhrEventDataInWork = new CUhrEventData(myUhrEventInWork._binData);
                    CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
                }
            }
            catch (Exception e)
            {
                // The error is only logged: no popup is shown beyond what was reached, and finish
                // is not called.
                CLog.logError(e.ToString());
            }

        }

        private void finish()
        {
            try
            {
                // Unhooks before notifying the parent; the callback gets myParent while the fields
                // still hold their values, and they are cleared only afterwards.
                if (myUhrItem != null)
                    myUhrItem._onUhrChangedEdit = null;
                if (myOnFinish != null)
                    myOnFinish(myParent);
                myOnFinish = null;
                myParent = null;
                myUhrItem = null;
                myState = 0;
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Ends the flow from outside. finish still invokes the finish callback, and then every
        /// popup this flow can open is hidden, whatever state was active.
        /// </summary>
        public void abort()
        {
            finish();
            CPopupUhrDate._item.hide();
            CPopupUhrDateType._item.hide();
            CPopupUhrEvent._item.hide();
            CPopupUhrOverview._item.hide();
            CPopupUhrRange._item.hide();
            CPopupUhrTime._item.hide();
            CPopupRadioList._item.hide();
            CPopupConfirm._item.hide();
            if (myUhrItem != null)
                myUhrItem._onUhrChangedEdit = null;
            myOnFinish = null;
            myParent = null;
            myUhrItem = null;
            myState = 0;
        }

        public void onUhrChanged()
        {
            // Only the overview lists the timer's events, so a change that arrives while an event
            // is being edited is not passed on.
            switch (myState)
            {
                case 1:
                    CPopupUhrOverview._item.onUhrChanged();
                    break;
            }
        }

        /**************************************************************************
         * OVERVIEW CALLBACKS
         * ***********************************************************************/

        public void onOverviewOk()
        {
            // OK and cancel in the overview end the flow the same way, since every change was
            // already sent to the server when it was made.
            CPopupUhrOverview._item.hide();
            finish();
        }

        public void onOverviewAbort()
        {
            CPopupUhrOverview._item.hide();
            finish();
        }

        public void onOverviewEdit(CUhrEventItem _eventItem, int _topLine)
        {
            myAktOverviewTopLine = _topLine;
            myUhrEventInWork = _eventItem;
            // Parses a fresh copy of the event's string, so an edit that is cancelled leaves the
            // event itself untouched.
            myUhrEventDataInWork = new CUhrEventData(myUhrEventInWork._binData);
            CPopupUhrOverview._item.hide();
            // State 3, unlike state 2, makes a cancel in the event editor return to the overview.
            myState = 3;
            CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }
                
        public void onOverviewDelete(CUhrEventItem _eventItem, int _topLine)
        {
            myAktOverviewTopLine = _topLine;
            myUhrEventInWork = _eventItem;
            // State 4 marks the remembered event for deletion; onConfirm checks this state, so
            // only this confirmation acts on it.
            myState = 4;
            CPopupConfirm._item.show("#ConfirmDeleteTimerEventHeader", "#ConfirmDeleteTimerEventBody", new CPopupConfirm.dlgOnConfirm(onConfirm), true);
            CPopupUhrOverview._item.hide();
        }

        public void onOverviewNew(int _topLine)
        {
            myAktOverviewTopLine = _topLine;
            // Takes the same path as editing, but with a blank event; its id decides in
            // onActionSelected which server code is used.
            myState = 3;
            myUhrEventInWork = new CUhrEventItem();
            myUhrEventDataInWork = new CUhrEventData(myUhrEventInWork._binData);
            CPopupUhrOverview._item.hide();
            CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }


        /**************************************************************************
         * ACTION CALLBACK
         * ***********************************************************************/

        public void onActionSelected(int _line)
        {
            CPopupRadioList._item.hide();
            // Choosing an action is the step that saves. The list is 1-based, so a line of 0 or
            // less returns to the event editor and sends nothing.
            if (_line > 0)
            {
                myUhrEventDataInWork._action = _line;

                // An event with id 0 is sent with code 2 and id 0; any other event is sent with
                // code 3 and its own id. The payload is the string rebuilt by joinData.
                if (myUhrEventInWork._id == 0)
                    CHomeServer._item.sendUhrEvent(myUhrItem._key, 2, 0, myUhrEventDataInWork._binData);
                else
                    CHomeServer._item.sendUhrEvent(myUhrItem._key, 3, myUhrEventInWork._id, myUhrEventDataInWork._binData);
                // After saving, a flow that started in state 2 also continues in the overview.
                myState = 1;
                CPopupUhrOverview._item.show(this, myUhrItem, myAktOverviewTopLine);
            }
            else
                CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }

        /**************************************************************************
         * EVENT CALLBACKS
         * ***********************************************************************/
        public void onEventOk(CUhrEventData _eventData)
        {
            CPopupUhrEvent._item.hide();
            String[] items = myTemplateItem._timerAction._action;
            int curLine = myUhrEventDataInWork._action;
            // The current action number is passed as the preselected 1-based line of the list.
            CPopupRadioList._item.show("#uhr_action", items, curLine, new CPopupRadioList.dlgOnFinish(onActionSelected));
        }

        public void onEventAbort()
        {
            CPopupUhrEvent._item.hide();
            // Only a flow that opened directly on a blank event (state 2) ends here; from the
            // overview, cancelling returns to the overview at its saved line.
            if (myState == 2)
                finish();
            else
            {
                myState = 1;
                CPopupUhrOverview._item.show(this, myUhrItem, myAktOverviewTopLine);
            }
        }

        public void onEventEditTime()
        {
            // The header stays empty for a time type outside the five constants.
            String header = "";
            switch(myUhrEventDataInWork._timeType)
            {
                case CUhrEventData.kTimeAbsolute:
                    header = "#please_edit_time";
                    break;
                case CUhrEventData.kTimeSunUpPlus:
                    header = "#please_edit_su_plus";
                    break;
                case CUhrEventData.kTimeSunUpMinus:
                    header = "#please_edit_su_minus";
                    break;
                case CUhrEventData.kTimeSunDownPlus:
                    header = "#please_edit_sd_plus";
                    break;
                case CUhrEventData.kTimeSunDownMinus:
                    header = "#please_edit_sd_minus";
                    break;
            }
            CPopupUhrEvent._item.hide();
            // _aktTime returns a copy, so the working data changes only when onEditTimeFinish gets
            // ok.
            CPopupUhrTime._item.show(new CPopupUhrTime.dlgOnFinish(onEditTimeFinish),myUhrEventDataInWork._aktTime, header);
        }

        public void onEditTimeFinish(bool _ok, int[] _value)
        {
            // The _aktTime setter drops a value that is not exactly four digits long; either way
            // the event editor is reopened.
            if (_ok)
                myUhrEventDataInWork._aktTime = _value;
            CPopupUhrTime._item.hide();
            CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }

        public void onEventEditRandom()
        {
            CPopupUhrEvent._item.hide();
            // The random offset reuses the time popup with its own header and callback.
            CPopupUhrTime._item.show(new CPopupUhrTime.dlgOnFinish(onEditRandomFinish), myUhrEventDataInWork._aktRandom, "#please_edit_random");
        }

        public void onEditRandomFinish(bool _ok, int[] _value)
        {
            if (_ok)
                myUhrEventDataInWork._aktRandom = _value;
            CPopupUhrTime._item.hide();
            CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }

        public void onEventEditAstro()
        {
            CPopupUhrEvent._item.hide();
            String[] astroList = new String[]{ "#uhr_astro_normal", 
                                               "#uhr_astro_su_plus",
                                               "#uhr_astro_su_minus",
                                               "#uhr_astro_sd_plus",
                                               "#uhr_astro_sd_minus"};
            int selected = 1;
            switch (myUhrEventDataInWork._timeType)
            {
                case CUhrEventData.kTimeAbsolute:
                    selected = 1;
                    break;
                case CUhrEventData.kTimeSunUpPlus:
                    selected = 2;
                    break;
                case CUhrEventData.kTimeSunUpMinus:
                    selected = 3;
                    break;
                case CUhrEventData.kTimeSunDownPlus:
                    selected = 4;
                    break;
                case CUhrEventData.kTimeSunDownMinus:
                    selected = 5;
                    break;
            }
            CPopupRadioList._item.show("#uhr_astro", astroList, selected, new CPopupRadioList.dlgOnFinish(onAstroSelected));
        }

        public void onAstroSelected(int _line)
        {
            CPopupRadioList._item.hide();
            // A line outside 1 to 5, such as a cancel, leaves the time type as it was.
            switch (_line)
            {
                case 1:
                    myUhrEventDataInWork._timeType = CUhrEventData.kTimeAbsolute;
                    break;
                case 2:
                    myUhrEventDataInWork._timeType = CUhrEventData.kTimeSunUpPlus;
                    break;
                case 3:
                    myUhrEventDataInWork._timeType = CUhrEventData.kTimeSunUpMinus;
                    break;
                case 4:
                    myUhrEventDataInWork._timeType = CUhrEventData.kTimeSunDownPlus;
                    break;
                case 5:
                    myUhrEventDataInWork._timeType = CUhrEventData.kTimeSunDownMinus;
                    break;
            }
            CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }

        public void onEventEditFilter()
        {
            CPopupUhrEvent._item.hide();
            String[] filterList = new String[]{ "#uhr_filter_immer", 
                                                "#uhr_filter_normal", 
                                                "#uhr_filter_feiertage", 
                                                "#uhr_filter_urlaub", 
                                                "#uhr_filter_nie"};
            int selected = myUhrEventDataInWork._filter + 1;
            CPopupRadioList._item.show("#uhr_filter", filterList, selected, new CPopupRadioList.dlgOnFinish(onFilterSelected));
        }

        public void onFilterSelected(int _line)
        {
            CPopupRadioList._item.hide();
            if(_line > 0)
                myUhrEventDataInWork._filter = _line-1;
            CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }

        public void onEventSelectDateType()
        {
            CPopupUhrEvent._item.hide();
            // The date type popup owns the day choice and calls back onDateTypeEditDate,
            // onDateTypeEditRange or onDateTypeFinish.
            CPopupUhrDateType._item.show(this, myUhrEventDataInWork);
        }
        public void onDateTypeFinish()
        {
            CPopupUhrDateType._item.hide();
            CPopupUhrEvent._item.show(this, myUhrItem, myUhrEventDataInWork);
        }
        public void onDateTypeEditDate()
        {
            CPopupUhrDateType._item.hide();
            CPopupUhrDate._item.show(new CPopupUhrDate.dlgOnFinish(onEditDateFinish), myUhrEventDataInWork._aktDate);
        }
        public void onDateTypeEditRange()
        {
            CPopupUhrDateType._item.hide();
            CPopupUhrRange._item.show(new CPopupUhrRange.dlgOnFinish(onEditRangeFinish), myUhrEventDataInWork._aktRange);
        }

        public void onEditDateFinish(bool _ok, int[] _value)
        {
            if (_ok)
            {
                // Confirming a single date switches the day type to 3 through the setter, which
                // also clears the weekday flags; cancelling keeps both the type and the date.
                myUhrEventDataInWork._dayType = 3;
                myUhrEventDataInWork._aktDate = _value;
            }
            CPopupUhrDate._item.hide();
            // Returns to the date type popup, not to the event editor; onDateTypeFinish reopens
            // the editor from there.
            CPopupUhrDateType._item.show(this, myUhrEventDataInWork);
        }

        public void onEditRangeFinish(bool _ok, int[] _value)
        {
            if (_ok)
            {
                // Same as for a single date, but a confirmed range sets day type 2.
                myUhrEventDataInWork._dayType = 2;
                myUhrEventDataInWork._aktRange = _value;
            }
            CPopupUhrRange._item.hide();
            CPopupUhrDateType._item.show(this, myUhrEventDataInWork);
        }

       /**************************************************************************
        * CONFIRM DELETE
        * ***********************************************************************/
        public void onConfirm(bool _ok)
        {
            CPopupConfirm._item.hide();
            // A confirmation that arrives in any other state is ignored.
            if(myState == 4)
            {
                if (_ok)
                {
                    // Sends code 1 with the event id and an empty payload. Cancelling skips the
                    // send but still returns to the overview.
                    if(myUhrEventInWork != null)
                        CHomeServer._item.sendUhrEvent(myUhrItem._key, 1, myUhrEventInWork._id, "");
                }
                myState = 1;
                CPopupUhrOverview._item.show(this, myUhrItem, myAktOverviewTopLine);
            }
        }
    }
}
