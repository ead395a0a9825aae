/*
 * Data holder for a function and its function devices, with a lookup by id.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CFunction
    {
        public String id = "";
        public String caption = "";
        public String path = "";
        public bool useroomtext = false;
		public String bgimg = "";
		
        public List<CFunctionDevice> functiondevices;

        public CFunction()
        {
            functiondevices = new List<CFunctionDevice>();
        }

        /// <summary>
        /// Returns the first entry whose id equals _id by case-sensitive comparison, or null when
        /// the list is null or has no match.
        /// </summary>
        public static CFunction getFunctionByID(String _id, List<CFunction> _tpls)
        {
            if (_tpls != null)
            {
                foreach (CFunction tpl in _tpls)
                {
                    if (tpl.id.Equals(_id))
                    {
                        return tpl;
                    }
                }
            }
            return null;
        }
    }
}
