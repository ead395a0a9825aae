/*
 * Pairs an action text with its command list; CTemp writes one numbered timer action per instance.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.Datatypes
{
    public class CAction
    {
        public String           text = "";
        public List<CActionCmd> actions = null;

        public CAction()
        {
            actions = new List<CActionCmd>();
        }
    }
}
