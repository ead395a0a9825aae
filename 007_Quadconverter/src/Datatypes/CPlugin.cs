/*
 * Describes one plugin, including the designs it supports and how many instances a user group may
 * see, with a lookup by id.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CPlugin
    {
        public String           version         =  "";
        public String           id              =  "";
        public String           name            =  "";
        public String           namespc         =  "";
        public bool             remanent        =  false;
        public List<String>     designs         =  null;
        public String           masterID        =  "";
        /// <summary>
        /// Limit on how many instances of this plugin one user group may see; 0 or less turns the
        /// CValidator check off.
        /// </summary>
        public Int32            instanceCount   =  0;
        public bool             hasIcons_zip    =  true;

        public CPlugin()
        {
            this.designs = new List<String>();
        }

        /// <summary>
        /// Returns the first plugin whose id equals the argument, or null.
        /// </summary>
        public static CPlugin getpluginByID(String _id, List<CPlugin> _tpls)
        {
            if (_tpls != null)
            {
                foreach (CPlugin item in _tpls)
                {
                    if (item.id.Equals(_id))
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }
}
