/*
 * Holds one device: its template, timer settings and the slot IDs its template slots map to, with
 * a lookup by ID.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CDevice
    {
        public Int64                  id = 0;
        public String                 caption = "";
        public CTemplate              tpl = null;
        public bool                   has_timer = false;
        public long                   timer_id = 0;
        /// <summary>
        /// Maps each template slot to a slot ID; CValidator treats 0 as unconnected, and CTemp uses
        /// the value as a key into the CConvert tables.
        /// </summary>
        public Dictionary<CSlot,Int64> tplToslotIDs = null;
        public UInt64                  subtplID = 0;


        public CDevice()
        {
            this.tplToslotIDs = new Dictionary<CSlot,Int64>();
        }

        /// <summary>
        /// Linear search that returns the first device with the ID, or null for a null list or no
        /// match.
        /// </summary>
        public static CDevice getDeviceByID(Int64 _id, List<CDevice> _tpls)
        {
            if (_tpls != null)
            {
                foreach (CDevice item in _tpls)
                {
                    if (item.id.Equals(_id))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

      public override string ToString()
      {
        return caption + " [" + id + "]";
      }

    }
}
