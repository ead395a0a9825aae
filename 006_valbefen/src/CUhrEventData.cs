/*
 * Holds one timer event decoded from its fixed-position digit string, and rebuilds that string
 * after editing. splitData fills the day pattern, time type, time, random offset, filter and
 * action from the string. The internal properties let the editor popups change these values, and
 * the _text properties render them through CTranslate, parsing the digit arrays as dates and times
 * with a German culture. Reading _binData calls joinData, which writes the fields back in the same
 * layout and copies the characters it does not model from the last string kept in binData. Dates
 * are stored in the string as yy MM dd but held in the arrays as dd MM yy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using hs_client_framework;

namespace valbefen
{
    public class CUhrEventData
    {
        /**************************************************************************
         * STATIC DEFS
         * ***********************************************************************/
        private static IFormatProvider culture = new System.Globalization.CultureInfo("de-DE", true); 


        // type of time entry
        public const int kTimeAbsolute = 0;
        /// <summary>
        /// The string's time code follows this order: 10 to 13 without a random offset and 20 to 23
        /// with one, while kTimeAbsolute is coded 1 or 2.
        /// </summary>
        public const int kTimeSunUpMinus = 1;
        public const int kTimeSunUpPlus = 2;
        public const int kTimeSunDownMinus = 3;
        public const int kTimeSunDownPlus = 4;

        /**************************************************************************
         * PROPERTIES
         * ***********************************************************************/
        private String binData;

        /// <summary>
        /// 1 means a weekday pattern, 2 a date range and 3 a single date; for other values the day
        /// fields carry nothing.
        /// </summary>
        private int dayType;
        private int timeType;
        /// <summary>
        /// Ranges from 0 to 4, indexing the filter names used in _textDate and in the editor's
        /// filter list.
        /// </summary>
        private int filter;
        /// <summary>
        /// A 1-based index into the template's action list; 0 names no action.
        /// </summary>
        private int action;

        /// <summary>
        /// Taken from the time code when parsing and recomputed by _aktRandom. It decides whether
        /// the random digits are parsed and which family of codes joinData writes.
        /// </summary>
        private bool hasRandom;

        // day active in week (dayType = 1)
        private bool activeMonday;
        private bool activeTuesday;
        private bool activeWednesday;
        private bool activeThursday;
        private bool activeFriday;
        private bool activeSaturday;
        private bool activeSunday;

        /// <summary>
        /// Each slot holds one digit: the time as H H m m, the date as d d M M y y, the range as a
        /// start and then an end date in that order, and the random offset as H H m m. In a date
        /// slot, -1 marks a '*' wildcard from the string.
        /// </summary>
        private int[] aktTime = new int[4];
        private int[] aktDate = new int[6];
        private int[] aktRange = new int[12];
        private int[] aktRandom = new int[4];

        /**************************************************************************
         * METHODS SETTING INTERNAL PROPERTIES
         * ***********************************************************************/
 
        internal int _dayType
        {
            get { return dayType; }
            set
            {
                dayType = value;
                // Leaving the weekday pattern clears all seven flags, so switching back to type 1
                // starts with no day selected. splitData writes the field directly, without this
                // step.
                if (dayType != 1)
                {
                    activeMonday = false;
                    activeTuesday = false;
                    activeWednesday = false;
                    activeThursday = false;
                    activeFriday = false;
                    activeSaturday = false;
                    activeSunday = false;
                }
            }
        }
        internal int _filter
        {
            get { return filter; }
            set { filter = value; }
        }
        internal int _action
        {
            get { return action; }
            set { action = value; }
        }
        internal int _timeType
        {
            get { return timeType; }
            set { timeType = value; }
        }

        internal bool _activeMonday
        {
            get { return activeMonday; }
            set { activeMonday = value;}
        }
        internal bool _activeTuesday
        {
            get { return activeTuesday; }
            set { activeTuesday = value; }
        }
        internal bool _activeWednesday
        {
            get { return activeWednesday; }
            set { activeWednesday = value; }
        }
        internal bool _activeThursday
        {
            get { return activeThursday; }
            set { activeThursday = value; }
        }
        internal bool _activeFriday
        {
            get { return activeFriday; }
            set { activeFriday = value; }
        }
        internal bool _activeSaturday
        {
            get { return activeSaturday; }
            set { activeSaturday = value; }
        }
        internal bool _activeSunday
        {
            get { return activeSunday; }
            set { activeSunday = value; }
        }

        internal int[] _aktTime
        {
            // Getters return clones, so callers can edit a copy without changing this object.
            // Setters keep the passed array itself and silently ignore an array of the wrong
            // length.
            get { return (int[])aktTime.Clone(); }
            set { if(value.Length == 4) aktTime = value; }
        }
        internal int[] _aktRandom
        {
            get { return (int[])aktRandom.Clone(); }
            set
            {
                if (value.Length == 4)
                {
                    aktRandom = value;
                    // Any nonzero digit turns random on; for example, 0,0,1,5 gives true and
                    // 0,0,0,0 gives false.
                    hasRandom = (aktRandom[0] + aktRandom[1] + aktRandom[2] + aktRandom[3]) > 0;
                }
            }
        }
        internal int[] _aktDate
        {
            get { return (int[])aktDate.Clone(); }
            set { if (value.Length == 6) aktDate = value; }
        }
        internal int[] _aktRange
        {
            get { return (int[])aktRange.Clone(); }
            set { if (value.Length == 12) aktRange = value; }
        }

        internal bool _hasRandom
        {
            get { return hasRandom; }
        }
        
        /**************************************************************************
         * METHODS RETURNING TEXT REPREASANTATIONS OF INTERNAL VALUES
         * ***********************************************************************/
        internal String _aktTimeAsText
        {
            // Joins the digits without formatting; for example, 0,7,3,0 gives 07:30.
            get { return aktTime[0].ToString() + aktTime[1].ToString() + ":" + aktTime[2].ToString() + aktTime[3].ToString(); }
        }

        internal String _binData
        {
            // Reading rebuilds the string from the fields. Writing parses the string again and
            // also keeps it raw for the characters joinData copies.
            get { return joinData(); }
            set 
            { 
                binData = value;
                splitData(value);
            }
        }

        internal String _textAction
        {
            get
            {
                String[] items = CPopupUhrEdit._item._actionList;
                // Action 2 shows the second entry; 0, a value past the end or a missing list gives
                // an empty text.
                if (items != null && action > 0 && action <= items.Length)
                    return items[action - 1];
                return "";
            }
        }

        internal String _textRange
        {
            get
            {
                String ret = "";
                try
                {
                    String formatDate = CTranslate.translate("#formatDate");
                    DateTime parsedDate = DateTime.MinValue;
                    if (aktRange.Length == 12)
                    {
                        // The slots are joined into dd.MM.yy, parsed and reformatted with the
                        // translated date format; for example, 1,4,0,3,2,5 reads as 14.03.25. A
                        // date that does not parse is left out, so the result can be just the
                        // dash.
                        if (DateTime.TryParseExact(aktRange[0].ToString() + aktRange[1].ToString() + "." + aktRange[2].ToString() + aktRange[3].ToString() + "." + aktRange[4].ToString() + aktRange[5].ToString(), "dd.MM.yy", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out parsedDate))
                            ret = parsedDate.ToString(formatDate);
                        ret += "-";
                        if (DateTime.TryParseExact(aktRange[6].ToString() + aktRange[7].ToString() + "." + aktRange[8].ToString() + aktRange[9].ToString() + "." + aktRange[10].ToString() + aktRange[11].ToString(), "dd.MM.yy", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out parsedDate))
                            ret += parsedDate.ToString(formatDate);
                    }
                }
                catch (Exception w)
                {
                    CLog.logError(w.ToString());
                }
                return ret;
            }
        }

        internal String _textDay
        {
            get
            {
                String ret = "";
                try
                {
                    String formatDate = CTranslate.translate("#formatDate");
                    DateTime parsedDate = DateTime.MinValue;
                    if (aktDate.Length == 6)
                    {
                        // A wildcard slot becomes "-1" in the joined text, which cannot match
                        // dd.MM.yy, so a date with '*' shows as empty.
                        if (DateTime.TryParseExact(aktDate[0].ToString() + aktDate[1].ToString() + "." + aktDate[2].ToString() + aktDate[3].ToString() + "." + aktDate[4].ToString() + aktDate[5].ToString(), "dd.MM.yy", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out parsedDate))
                            ret = parsedDate.ToString(formatDate);
                    }
                }
                catch (Exception w)
                {
                    CLog.logError(w.ToString());
                }
                return ret;
            }
        }

        internal String _textDate
        {
            get
            {
                String ret = "";
                try
                {
                    if (dayType == 1)
                    {
                        if (activeMonday)
                            ret += CTranslate.translate("#mo") + ", ";
                        if (activeTuesday)
                            ret += CTranslate.translate("#tu") + ", ";
                        if (activeWednesday)
                            ret += CTranslate.translate("#we") + ", ";
                        if (activeThursday)
                            ret += CTranslate.translate("#th") + ", ";
                        if (activeFriday)
                            ret += CTranslate.translate("#fr") + ", ";
                        if (activeSaturday)
                            ret += CTranslate.translate("#sa") + ", ";
                        if (activeSunday)
                            ret += CTranslate.translate("#su") + ", ";
                        // Drops the final ", " left by the last selected day.
                        if (ret.Length > 0)
                            ret = ret.Remove(ret.Length-2);
                    }
                    else if (dayType == 2)
                        ret = _textRange;
                    else if(dayType == 3)
                        ret = _textDay;

                    // The separator is appended for every day type, even when the day part is
                    // empty; a filter outside 0 to 4 adds nothing after it.
                    ret += " / ";

                    switch (filter)
                    {
                        case 0:
                            ret += CTranslate.translate("#short_filter_immer");
                            break;
                        case 1:
                            ret += CTranslate.translate("#short_filter_normal");
                            break;
                        case 2:
                            ret += CTranslate.translate("#short_filter_feiertage");
                            break;
                        case 3:
                            ret += CTranslate.translate("#short_filter_urlaub");
                            break;
                        case 4:
                            ret += CTranslate.translate("#short_filter_nie");
                            break;
                    }
                }
                catch (Exception e)
                {
                    CLog.logError(e.ToString());
                }
                return ret;
            }
        }

        internal String _textRandom
        {
            get
            {
                String ret = "";
                try
                {
                    if (aktRandom.Length == 4)
                    {
                        String formatTime = CTranslate.translate("#formatTime");
                        DateTime parsedDate = DateTime.MinValue;
                        // Empty when the digits do not form a valid HH:mm; for example, 2,5,0,0
                        // gives nothing.
                        if (DateTime.TryParseExact(aktRandom[0].ToString() + aktRandom[1].ToString() + ":" + aktRandom[2].ToString() + aktRandom[3].ToString(), "HH:mm", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out parsedDate))
                            ret = parsedDate.ToString(formatTime);
                    }
                }
                catch (Exception w)
                {
                    CLog.logError(w.ToString());
                }
                return ret;
            }
        }

        internal String _textTime
        {
            get
            {
                String ret = "";
                try
                {
                    // Builds the label for the time type, then the time in the translated format,
                    // and then the random offset only when hasRandom is set.
                    switch (timeType)
                    {
                        case kTimeAbsolute:
                            ret += CTranslate.translate("#short_time_absolute");
                            break;
                        case kTimeSunDownMinus:
                            ret += CTranslate.translate("#short_time_sdminus");
                            break;
                        case kTimeSunDownPlus:
                            ret += CTranslate.translate("#short_time_sdplus");
                            break;
                        case kTimeSunUpMinus:
                            ret += CTranslate.translate("#short_time_suminus");
                            break;
                        case kTimeSunUpPlus:
                            ret += CTranslate.translate("#short_time_suplus");
                            break;
                    }

                    String formatTime = CTranslate.translate("#formatTime");
                    DateTime parsedDate = DateTime.MinValue;
                    if (aktTime.Length == 4)
                    {

                        if (DateTime.TryParseExact(aktTime[0].ToString() + aktTime[1].ToString() + ":" + aktTime[2].ToString() + aktTime[3].ToString(), "HH:mm", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out parsedDate))
                            ret += parsedDate.ToString(formatTime);
                    }

                    if (hasRandom)
                    {
                        ret += " / " + CTranslate.translate("#short_time_random");
                        if (aktRandom.Length == 4)
                        {
                            if (DateTime.TryParseExact(aktRandom[0].ToString() + aktRandom[1].ToString() + ":" + aktRandom[2].ToString() + aktRandom[3].ToString(), "HH:mm", culture, System.Globalization.DateTimeStyles.AllowLeadingWhite, out parsedDate))
                                ret += parsedDate.ToString(formatTime);
                        }
                    }
                }
                catch (Exception e)
                {
                    CLog.logError(e.ToString());
                }
                return ret;
            }
        }

        /**************************************************************************
         * CONSTRUCTORS / SPLITTING / JOINING
         * ***********************************************************************/
        public CUhrEventData()
        {

        }

        public CUhrEventData(String _binData)
        {
            binData = _binData;
            splitData(_binData);
        }

        /// <summary>
        /// Reads the string by character index. Index 0 is the day type. For type 1, 1 to 7 are the
        /// weekday flags, Monday first; for type 3, 1 to 6 are one yyMMdd date; for type 2, 1 to 6
        /// and 7 to 12 are the start and end dates. Then 13 to 14 hold the time code, 15 to 18 the
        /// HHmm time, 19 to 22 the random offset, 23 the filter, and 25 onward the action.
        /// </summary>
        private void splitData(String _binData)
        {
            // The string needs at least 26 characters, because the action is parsed from index 25
            // on. A shorter string makes Substring or int.Parse throw, and so does a non-digit
            // where a number is read.
            dayType = int.Parse(_binData.Substring(0, 1));
            if (dayType == 1)
            {
                activeMonday = (_binData.Substring(1, 1) == "1");
                activeTuesday = (_binData.Substring(2, 1) == "1");
                activeWednesday = (_binData.Substring(3, 1) == "1");
                activeThursday = (_binData.Substring(4, 1) == "1");
                activeFriday = (_binData.Substring(5, 1) == "1");
                activeSaturday = (_binData.Substring(6, 1) == "1");
                activeSunday = (_binData.Substring(7, 1) == "1");
            }
            else if (dayType == 3)
            {
                // The string holds yyMMdd but the array holds ddMMyy, so characters 5 to 6 fill
                // slots 0 to 1, 3 to 4 fill slots 2 to 3, and 1 to 2 fill slots 4 to 5. For
                // example, "3250314" gives 1,4,0,3,2,5. Each '*' becomes -1 in its own slot.
                if (_binData.Substring(5, 1) == "*")
                    aktDate[0] = -1;
                else
                    aktDate[0] = int.Parse(_binData.Substring(5, 1));

                if (_binData.Substring(6, 1) == "*")
                    aktDate[1] = -1;
                else
                    aktDate[1] = int.Parse(_binData.Substring(6, 1));

                if (_binData.Substring(3, 1) == "*")
                    aktDate[2] = -1;
                else
                    aktDate[2] = int.Parse(_binData.Substring(3, 1));

                if (_binData.Substring(4, 1) == "*")
                    aktDate[3] = -1;
                else
                    aktDate[3] = int.Parse(_binData.Substring(4, 1));

                if (_binData.Substring(1, 1) == "*")
                    aktDate[4] = -1;
                else
                    aktDate[4] = int.Parse(_binData.Substring(1, 1));

                if (_binData.Substring(2, 1) == "*")
                    aktDate[5] = -1;
                else
                    aktDate[5] = int.Parse(_binData.Substring(2, 1));
            }
            else if (dayType == 2)
            {
                // Applies the same reordering to the start date (1 to 6) and the end date (7 to
                // 12); here every character must be a digit.
                aktRange[0] = int.Parse(_binData.Substring(5, 1));
                aktRange[1] = int.Parse(_binData.Substring(6, 1));
                aktRange[2] = int.Parse(_binData.Substring(3, 1));
                aktRange[3] = int.Parse(_binData.Substring(4, 1));
                aktRange[4] = int.Parse(_binData.Substring(1, 1));
                aktRange[5] = int.Parse(_binData.Substring(2, 1));
                aktRange[6] = int.Parse(_binData.Substring(11, 1));
                aktRange[7] = int.Parse(_binData.Substring(12, 1));
                aktRange[8] = int.Parse(_binData.Substring(9, 1));
                aktRange[9] = int.Parse(_binData.Substring(10, 1));
                aktRange[10] = int.Parse(_binData.Substring(7, 1));
                aktRange[11] = int.Parse(_binData.Substring(8, 1));

            }
            // These defaults stay when the code at 13 is none of the listed values.
            timeType = kTimeAbsolute;
            hasRandom = false;

            // For example, code 21 is sun-up plus with a random offset, and code 12 is sun-down
            // minus without one.
            int tempType = int.Parse(_binData.Substring(13, 2));
            switch (tempType)
            {
                case 1:
                    timeType = kTimeAbsolute;
                    hasRandom = false;
                    break;
                case 2:
                    timeType = kTimeAbsolute;
                    hasRandom = true;
                    break;
                case 10:
                    timeType = kTimeSunUpMinus;
                    hasRandom = false;
                    break;
                case 11:
                    timeType = kTimeSunUpPlus;
                    hasRandom = false;
                    break;
                case 12:
                    timeType = kTimeSunDownMinus;
                    hasRandom = false;
                    break;
                case 13:
                    timeType = kTimeSunDownPlus;
                    hasRandom = false;
                    break;
                case 20:
                    timeType = kTimeSunUpMinus;
                    hasRandom = true;
                    break;
                case 21:
                    timeType = kTimeSunUpPlus;
                    hasRandom = true;
                    break;
                case 22:
                    timeType = kTimeSunDownMinus;
                    hasRandom = true;
                    break;
                case 23:
                    timeType = kTimeSunDownPlus;
                    hasRandom = true;
                    break;
                default:
                    break;
            }
            // The random digits are read only for codes with random; otherwise the offset is
            // zeroed, whatever characters 19 to 22 hold.
            if (hasRandom)
            {
                aktRandom[0] = int.Parse(_binData.Substring(19, 1));
                aktRandom[1] = int.Parse(_binData.Substring(20, 1));
                aktRandom[2] = int.Parse(_binData.Substring(21, 1));
                aktRandom[3] = int.Parse(_binData.Substring(22, 1));
            }
            else
            {
                aktRandom[0] = 0;
                aktRandom[1] = 0;
                aktRandom[2] = 0;
                aktRandom[3] = 0;
            }
            aktTime[0] = int.Parse(_binData.Substring(15, 1));
            aktTime[1] = int.Parse(_binData.Substring(16, 1));
            aktTime[2] = int.Parse(_binData.Substring(17, 1));
            aktTime[3] = int.Parse(_binData.Substring(18, 1));

            // The filter is one digit at 23. Character 24 is skipped here and kept only through
            // binData. The action takes all remaining characters, so it can exceed 9.
            filter = int.Parse(_binData.Substring(23, 1));
            action = int.Parse(_binData.Substring(25));
        }

        /// <summary>
        /// Writes the fields back in the layout splitData reads. The characters the fields do not
        /// hold are copied from binData: 8 to 12 for weekdays, 7 to 12 for a single date, and 24 in
        /// every case. binData must therefore hold a string of at least 25 characters.
        /// </summary>
        private String joinData()
        {
            String ret = dayType.ToString().PadLeft(1, '0');
            if (dayType == 1)
            {
                ret = ret + (activeMonday ? "1" : "0")
                        + (activeTuesday ? "1" : "0")
                        + (activeWednesday ? "1" : "0")
                        + (activeThursday ? "1" : "0")
                        + (activeFriday ? "1" : "0")
                        + (activeSaturday ? "1" : "0")
                        + (activeSunday ? "1" : "0")
                        + binData.Substring(8, 5);
            }
            else if (dayType == 3)
            {
                // Only the first slot of each pair is tested; a wildcard writes "**" for the whole
                // pair, in year, month, day order.
                if (aktDate[4] < 0)
                    ret += "**";
                else
                    ret = ret + aktDate[4].ToString() + aktDate[5].ToString();
                if (aktDate[2] < 0)
                    ret += "**";
                else
                    ret = ret + aktDate[2].ToString() + aktDate[3].ToString();
                if (aktDate[0] < 0)
                    ret += "**";
                else
                    ret = ret + aktDate[0].ToString() + aktDate[1].ToString();
                ret += binData.Substring(7, 6);
            }
            else if (dayType == 2)
            {
                // Reverses the reordering done in splitData; for example, a start of 1,4,0,3,2,5
                // is written as 250314.
                ret = ret
                    + aktRange[4].ToString() + aktRange[5].ToString()
                    + aktRange[2].ToString() + aktRange[3].ToString()
                    + aktRange[0].ToString() + aktRange[1].ToString()
                    + aktRange[10].ToString() + aktRange[11].ToString()
                    + aktRange[8].ToString() + aktRange[9].ToString()
                    + aktRange[6].ToString() + aktRange[7].ToString();
            }

            // The inverse of the table in splitData: sun-down plus with random gives 23, and
            // absolute without random gives 1, padded to 01. An unknown time type writes 00.
            int tempType = 0;
            if (hasRandom)
            {
                switch (timeType)
                {
                    case kTimeAbsolute:
                        tempType = 2;
                        break;
                    case kTimeSunUpMinus:
                        tempType = 20;
                        break;
                    case kTimeSunUpPlus:
                        tempType = 21;
                        break;
                    case kTimeSunDownMinus:
                        tempType = 22;
                        break;
                    case kTimeSunDownPlus:
                        tempType = 23;
                        break;
                }
            }
            else
            {
                switch (timeType)
                {
                    case kTimeAbsolute:
                        tempType = 1;
                        break;
                    case kTimeSunUpMinus:
                        tempType = 10;
                        break;
                    case kTimeSunUpPlus:
                        tempType = 11;
                        break;
                    case kTimeSunDownMinus:
                        tempType = 12;
                        break;
                    case kTimeSunDownPlus:
                        tempType = 13;
                        break;
                }
            }
            ret = ret + tempType.ToString().PadLeft(2, '0')
                    + aktTime[0].ToString()
                    + aktTime[1].ToString()
                    + aktTime[2].ToString()
                    + aktTime[3].ToString();
            // The random digits are written even when random is off, as zeros, which keeps the
            // filter at 23 and the action at 25.
            ret = ret + aktRandom[0].ToString()
                    + aktRandom[1].ToString()
                    + aktRandom[2].ToString()
                    + aktRandom[3].ToString();
            ret += filter.ToString();
            ret += binData.Substring(24, 1);
            ret += action.ToString();
            return ret;
        }

        /**************************************************************************
         * TIME EDIT
         * ***********************************************************************/

        internal void aktTimeUp()
        {
            // Steps the time one minute forward digit by digit with carries, wrapping after 23:59
            // to 00:00; for example, 09:59 becomes 10:00 and 19:59 becomes 20:00. The hour units
            // may reach 9 while the tens are below 2, but only 3 once the tens are 2.
            if (aktTime[3] < 9)
                aktTime[3]++;
            else
            {
                aktTime[3] = 0;
                if (aktTime[2] < 5)
                    aktTime[2]++;
                else
                {
                    aktTime[2] = 0;
                    if (aktTime[0] < 2)
                    {
                        if (aktTime[1] < 9)
                            aktTime[1]++;
                        else
                        {
                            aktTime[0]++;
                            aktTime[1] = 0;
                        }
                    }
                    else
                    {
                        if (aktTime[1] < 3)
                            aktTime[1]++;
                        else
                        {
                            aktTime[0] = 0;
                            aktTime[1] = 0;
                        }
                    }
                }
            }
        }
        internal void aktTimeDown()
        {
            // Steps one minute back, mirroring aktTimeUp: 10:00 becomes 09:59, 20:00 becomes
            // 19:59, and 00:00 wraps to 23:59.
            if (aktTime[3] > 0)
                aktTime[3]--;
            else
            {
                aktTime[3] = 9;
                if (aktTime[2] > 0)
                    aktTime[2]--;
                else
                {
                    aktTime[2] = 5;
                    if (aktTime[1] > 0)
                        aktTime[1]--;
                    else
                    {
                        if(aktTime[0] > 0)
                        {
                            aktTime[1] = 9;
                            aktTime[0]--;
                        }
                        else
                        {
                            aktTime[1] = 3;
                            aktTime[0] = 2;
                        }
                    }
                }
            }
        }

    }
}
