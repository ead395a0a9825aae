/*
 * Data holder for one user: id, caption, login name, password, group mask and four right flags,
 * shown by ToString as "caption [id]".
 */
using System;

namespace Quadconverter.Datatypes
{
    public class CUser
    {
        public long id = 0;
        public String caption = "";
        public String name = "";
        public String pw = "";
        public UInt64 usergrp = 0;
        //rights
        public bool su = false;
        public bool rsy = false;
        public bool rsu = false;
        public bool rno = false;
        
        public CUser()
        {
        }

        public override string ToString()
        {
            return caption + " [" + id + "]";
        }
    }
}
