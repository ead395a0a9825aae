/*
 * Holds a typed reference from a parent CMetaObject to a destination object and keeps the
 * destination's usage record in step with it. A link is built with its allowed item types and a
 * filter. It can hold only a pending ID set through SetID, and becomes live through Resolve, which
 * either looks that ID up in the current project or takes an object directly. Each successful
 * Resolve first calls Clear, so the parent is unregistered from any old destination before UsedBy
 * registers it with the new one.
 */
using de.welvavia.config_net.data;
using de.welvavia.config_lib;

namespace de.welvavia.config_net
{
    public class CObjectLink
    {
        private CMetaObject _Parent = null;
        private CMetaObject _Destination = null;
        private int[] _AllowTypes = null;
        private int _DestID = 0;
        private string _Filter = "";

        /// <summary>
        /// The clone shares the same allowed-types array reference, and resolving it calls UsedBy
        /// on the destination a second time for the same parent.
        /// </summary>
        public CObjectLink MyClone()
        {
            CObjectLink clone = new CObjectLink(_Parent, _AllowTypes, _Filter);
            if (_Destination != null)
                clone.Resolve(_Destination);
            return clone;
        }

        public CMetaObject Destination { get { return _Destination; } }
        public string Filter { get { return _Filter; } }

        public int[] GetItemTypes() { return _AllowTypes; }

        public CObjectLink(CMetaObject _parent, int _type)
        {
            Init(_parent, new int[] { _type }, "");
        }

        public CObjectLink(CMetaObject _parent, int _type, string _filter)
        {
            Init(_parent, new int[] { _type }, _filter);
        }

        public CObjectLink(CMetaObject _parent, int[] _types, string _filter)
        {
            Init(_parent, _types, _filter);
        }

        private void Init(CMetaObject _parent, int[] _types, string _filter)
        {
            _Parent = _parent;
            _AllowTypes = _types;
            _Filter = _filter;
        }

        /// <summary>
        /// Linear scan of the allowed types; for types {3, 7}, IsType(7) returns true and IsType(5)
        /// returns false.
        /// </summary>
        public bool IsType(int _type)
        {
            for (int n = 0; n < _AllowTypes.Length; n++)
            {
                if (_AllowTypes[n] == _type)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// NotUsedBy runs before the reference is dropped, so the destination stops listing the
        /// parent as a user.
        /// </summary>
        public void Clear()
        {
            if (_Destination != null)
                _Destination.NotUsedBy(_Parent);
            
            _DestID = 0;
            _Destination = null;
        }

        public void Free()
        {
            Clear();
        }

        public void SetID(int _id)
        {
            _DestID = _id;
        }

        /// <summary>
        /// When the lookup returns null, Resolve(CMetaObject) does nothing, so the previous
        /// destination stays in place.
        /// </summary>
        public void Resolve()
        {
            Resolve(CHsProject.Project.GetItemByType(_DestID, _AllowTypes));
        }

        /// <summary>
        /// The ID is stored before the lookup, so a failed lookup leaves the new ID in place beside
        /// the old destination.
        /// </summary>
        public void Resolve(int _id)
        {
            SetID(_id);
            Resolve();
        }

        public void Resolve(CMetaObject _obj)
        {
            if (_obj != null)
            {
                Clear();
                SetID(_obj.ID);
                _Destination = _obj;
                _obj.UsedBy(_Parent);
            }
        }

        /// <summary>
        /// Reads the resolved destination rather than the pending ID, so a link with an ID set but
        /// never resolved reports 0.
        /// </summary>
        public int GetID()
        {
            if (_Destination != null)
                return _Destination.ID;
            else
                return 0;
        }

        public string GetStringID()
        {
            if (_Destination != null)
                return _Destination.ID.ToString();
            else
                return "0";
        }

        public override string ToString()
        {
            if (_Destination != null)
                return _Destination.ToString();
            else
                return CTranslate.Lng.Translate("#link.no_selection");
        }

        /// <summary>
        /// Rejects null, then types outside the allowed list, and leaves the final decision to the
        /// candidate's own filter check.
        /// </summary>
        public bool CanDrop(CMetaObject _obj)
        {
            if (_obj == null)
                return false;
            if (!IsType(_obj.ItemType))
                return false;
            return _obj.SelectionFilter(Filter);
        }

    }
}
