/*
 * Maps a device slot value linearly onto an integer range, clamped at both ends. onData reads the
 * slot name and both ranges from an element and precomputes their spans, and doCalc reads the
 * current value from the device and converts it.
 */
using System;
using System.Xml;
using System.Diagnostics; //zu Debugzwecken
using System.Windows; //fuer Point
using System.Globalization; //for CultureInfo



using hs_client_framework;



namespace valbefen
{
    class CTemplateSlot
    {
        private string mySlot;

        private int myFrom;
        private int myTo;

        private double myMinValue;
        private double myMaxValue;

        /// <summary>
        /// The spans are fixed at parse time; calling onData again recomputes them.
        /// </summary>
        private int myTargetRange;
        private double myValueRange;


        public CTemplateSlot(XmlReader _xml)
        {
            this.onData(_xml);
        }



        public void onData(XmlReader _xml)
        {
            this.mySlot = _xml.GetAttribute("slot");

            string s;
            s = _xml.GetAttribute("from");
            if (s != null)
            {
                this.myFrom = int.Parse(s);
            }

            s = _xml.GetAttribute("to");
            if (s != null)
            {
                this.myTo = int.Parse(s);
            }

            s = _xml.GetAttribute("min_value");
            if (s != null)
            {
                this.myMinValue = Double.Parse(s, CMain._item.cultureInfoGerman.NumberFormat);
            }

            s = _xml.GetAttribute("max_value");
            if (s != null)
            {
                this.myMaxValue = Double.Parse(s, CMain._item.cultureInfoGerman.NumberFormat);
            }

            this.myTargetRange = this.myTo - this.myFrom;
            this.myValueRange = this.myMaxValue - this.myMinValue;
        }



        /// <summary>
        /// Example: from 0, to 100, min_value 0 and max_value 50 map a value of 20 to 0 + (int)(100
        /// * 20 / 50) = 40, while -3 gives 0 and 60 gives 100. The cast truncates toward zero. A
        /// zero span returns 0 after the clamps, and an exception is logged and also yields 0.
        /// </summary>
        public int doCalc(CDeviceItem _deviceItem)
        {
            try
            {
                double valueNow = _deviceItem.getSlotValue(this.mySlot);
                if (valueNow <= myMinValue)
                {
                    return myFrom;
                }
                if (valueNow >= myMaxValue)
                {
                    return myTo;
                }

                if (this.myTargetRange != 0 && this.myValueRange != 0)
                {
                    int ret = this.myFrom + (int)(this.myTargetRange * (valueNow - this.myMinValue) / this.myValueRange);
                    return ret;
                }
            }
            catch (Exception se)
            {
                CLog.logError(se.ToString());
            }
            return 0;
        }
    }
}
