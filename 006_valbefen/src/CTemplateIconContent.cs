/*
 * Maps one value range to an icon name. onDesignData reads the bounds from a case element, and
 * check tests a value against them, where each bound is open, exclusive or inclusive.
 */
using System;
using System.Xml;
using System.Diagnostics; //zu Debugzwecken
using System.Windows; //fuer Point
using System.Globalization; //for CultureInfo



using hs_client_framework;



namespace valbefen
{ 
    class CTemplateIconContent
    {
        public string myIconName;
        public double myFrom;
        public double myTo;
        /// <summary>
        /// Example: from 10 with type 2 accepts the value 10; with type 1 it does not.
        /// </summary>
        public int myFromType; //0 = nicht begrenzt, 1 = mit grenze, 2 = mit grenze inklusive
        public int myToType; //0 = nicht begrenzt, 1 = mit grenze, 2 = mit grenze inklusive



        /// <summary>
        /// Both bounds must pass. Example: from 10 type 2 and to 20 type 1 match 10 and 15 but not
        /// 20; with both types 0 every value matches.
        /// </summary>
        public bool check(double _value)
        {
            bool ret = false;
            if (this.myFromType == 0 ||
                (this.myFromType == 1 && _value > this.myFrom || this.myFromType == 2 && _value >= this.myFrom))
            {
                if (this.myToType == 0 ||
                    (this.myToType == 1 && _value < this.myTo || this.myToType == 2 && _value <= this.myTo))
                {
                    ret = true;
                }
            }
            return ret;
        }


        /// <summary>
        /// A bound given without its type defaults to 1 (exclusive), and a missing bound stays type
        /// 0, which check ignores. Numbers are parsed with the NumberFormat of
        /// CMain._item.cultureInfoGerman, not the thread culture.
        /// </summary>
        public void onDesignData(XmlReader _xml)
        {
            myIconName = _xml.GetAttribute("ico");
            string f;
            f = _xml.GetAttribute("from");
            if (f != null)
            {
                myFrom = Double.Parse(f, CMain._item.cultureInfoGerman.NumberFormat);
                myFromType = 1;

                f = _xml.GetAttribute("from_type");
                if (f != null)
                {
                    myFromType = int.Parse(f);
                }
            }

            f = _xml.GetAttribute("to");
            if (f != null)
            {
                myTo = Double.Parse(f, CMain._item.cultureInfoGerman.NumberFormat);
                myToType = 1;

                f = _xml.GetAttribute("to_type");
                if (f != null)
                {
                    myToType = int.Parse(f);
                }
            }
        }
    }
}
