/*
 * A room record with its floor link and per-device settings for user group, caption and
 * visibility. Each setting is kept twice: once keyed by device id and once keyed by the device
 * object. CFunctionDevice pairs a device id and a device object with a caption, user groups and a
 * visibility flag. Rooms are looked up by id the same way as floors.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes {
    public class CRoom {
        public long id = 0;
        public string text = "";
        public string ftext = "";
        public UInt64 usergroup = 0;
        public CFloor floor = null;
        public long floorID = 0;
        public Dictionary<long, UInt64> deviceIDsToUsergroup = null;
        public Dictionary<CDevice, UInt64> devicesToUsergroup = null;
        public Dictionary<long, string> deviceIDsToCaption = null;
        public Dictionary<CDevice, string> devicesToCaption = null;
        public Dictionary<long, bool> deviceIDsToIphoneVisibility = null;
        public Dictionary<CDevice, bool> devicesToIphoneVisibility = null;
        public string bgimg = "";

        /// <summary>
        /// All six maps start empty. Each id-keyed map and its object-keyed partner are filled
        /// separately, so adding to one does not add to the other.
        /// </summary>
        public CRoom() {
            deviceIDsToUsergroup = new Dictionary<long, ulong>();
            devicesToUsergroup = new Dictionary<CDevice, ulong>();
            deviceIDsToCaption = new Dictionary<long, string>();
            devicesToCaption = new Dictionary<CDevice, string>();
            deviceIDsToIphoneVisibility = new Dictionary<long, bool>();
            devicesToIphoneVisibility = new Dictionary<CDevice, bool>();
        }

        public override string ToString() {
            return text + " [" + id + "]";
        }

        /// <summary>
        /// Returns the first room whose id matches, or null for a null list or no match.
        /// </summary>
        public static CRoom getRoomByID(long _id, List<CRoom> _tpls) {
            if (_tpls != null) {
                foreach (CRoom _tpl in _tpls) {
                    if (_tpl.id.Equals(_id)) {
                        return _tpl;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Keeps both a numeric deviceid and a CDevice reference. Neither is derived from the other in
    /// this class.
    /// </summary>
    public class CFunctionDevice {
        public long id = 0;
        public string caption = "";
        public long deviceid = 0;
        public UInt64 usergrps = 0;
        public CDevice device = null;
        public bool visibleInIPhone = false;
    }

}
