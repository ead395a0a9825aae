/*
 * Holds one plugin instance's settings and a link to its parent plugin, and offers a static linear
 * search for an instance by id.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CPluginInstance
    {
        public Datatypes.CPlugin parentPlugin;
        /// <summary>
        /// Returns the first instance in the list whose id equals _id; a null list or no match both
        /// give null.
        /// </summary>
        public static CPluginInstance getplugininstByID(long _id, List<CPluginInstance> _tpls)
        {
            if (_tpls != null)
            {
                foreach (Datatypes.CPluginInstance ti in _tpls)
                {
                    if (ti.id.Equals(_id)) return ti;
                }
            }
            return null;
        }
        public long id = 0;
        public string parent = "";
        public string caption = "";
        public ulong usergrps = 0;
        public long quad_3_pos = 0;
        public long quad_2_pos = 0;
        public bool visibleInIPhone = false;
        public long coCallPlugIn = 0;
    }
}
