/*
 * Data holder for a slot with id, text and type, printed as "text [id]".
 */
using System;

namespace Quadconverter.Datatypes
{
    public class CSlot
    {
        public enum Slottype { st_ko_num = 0, st_ko_text = 1, st_scene = 2, st_sequence = 3 };
        public String id = "";
        public String text = "";
        public Slottype type = Slottype.st_ko_num;

        public CSlot() { }

        /// <summary>
        /// Matches the lowercased name, so "SEQ" gives st_sequence and "ko_alpha" gives st_ko_text;
        /// any other name leaves type unchanged, which is st_ko_num by default.
        /// </summary>
        public void SetSlottype(string _str)
        {
            String helpStr = _str.ToLower();
            switch (helpStr)
            {
                case "ko_num": type = Slottype.st_ko_num; break;
                case "ko_alpha": type = Slottype.st_ko_text; break;
                case "scene": type = Slottype.st_scene; break;
                case "seq": type = Slottype.st_sequence; break;
            }
        }

        public override string ToString()
        {
            return text + " [" + id + "]";
        }
    }
}
