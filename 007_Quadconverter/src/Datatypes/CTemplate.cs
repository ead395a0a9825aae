/*
 * Describes a device template: its slots, the designs it offers and the actions written out for
 * timers, with lookup by id and equality by id.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CTemplate
    {
        public String               caption           = "";
        public String               name              = "";
        public String               id                = "";
        public String               internalID        = "";
        public List<CSlot>          slots             = null;
        /// <summary>
        /// CValidator warns when a design that is in use is missing from this list.
        /// </summary>
        public List<String>         designs           = null;
        /// <summary>
        /// CTemp writes each action in list order as a numbered timer action for devices using this
        /// template.
        /// </summary>
        public List<CAction>        actions           = null;
        public Int32                subTemplates      = 0;
        public bool                 has_timer         = false;

        public CTemplate()
        {
            this.slots    = new List<CSlot>();
            this.designs  = new List<String>();
            this.actions  = new List<CAction>();
        }

        public static CTemplate getTemplateByID(String _id, List<CTemplate> _tpls)
        {
            if(_tpls != null)
            {
                foreach(CTemplate item in _tpls)
                {
                    if(item.id.Equals(_id))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Two templates are equal when their id strings match, so List.Contains and similar calls
        /// treat templates with the same id as one; obj must be a CTemplate, or the cast throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            return id == ((CTemplate)obj).id;
        }

        public override string ToString()
        {
            return caption + " [" + id + "]";
        }
    }
}
