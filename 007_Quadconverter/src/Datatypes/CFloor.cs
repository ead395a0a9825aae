/*
 * A floor node in a tree of floors and rooms, with lookup of a floor by id in a flat list.
 */
using System.Collections.Generic;

namespace Quadconverter.Datatypes {
    public class CFloor {
        public long id = 0;
        public string text = "";
        public ulong usergroup = 0;
        public List<CFloor> childFloors = null;
        public List<CRoom> childRooms = null;
        public long pidNo = 0;
        public bool isChild = false;

        /// <summary>
        /// Both child lists start empty, so callers can add to them without null checks.
        /// </summary>
        public CFloor() {
            childFloors = new List<CFloor>();
            childRooms = new List<CRoom>();
        }

        public override string ToString() {
            return text + " [" + id + "]";
        }

        /// <summary>
        /// Linear search that returns the first floor with a matching id. It returns null for a
        /// null list or no match, and does not look into child lists.
        /// </summary>
        public static CFloor getFloorByID(long _id, List<CFloor> _tpls) {
            if (_tpls != null) {
                foreach (CFloor _tpl in _tpls) {
                    if (_tpl.id.Equals(_id)) {
                        return _tpl;
                    }
                }
            }
            return null;
        }
    }
}
