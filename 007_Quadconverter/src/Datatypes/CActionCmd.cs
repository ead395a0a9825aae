/*
 * Holds one action command: an opcode in op, a slot id, slot and source references and a numeric
 * value. SetCommand fills op either from a numeric string, swapping codes 12 with 13 and 14 with
 * 15, or from a keyword matched without regard to case.
 */
using System;
using Quadconverter.Datatypes;

namespace Quadconverter.Datatypes {
    public class CActionCmd {
        public int op = 0;
        public string slot_id = "";
        public CSlot slot = null;
        public CSlot source = null;
        public double value = 0;

        public CActionCmd() {
        }

        /// <summary>
        /// Numeric input: "13" is stored as 12, "12" as 13, "14" as 15 and "15" as 14; any other
        /// number is kept as parsed.
        /// </summary>
        public void SetCommand(string _str) {
            if (int.TryParse(_str, out op)) {
                if (op == 13) op = 12;
                else if (op == 12) op = 13;
                else if (op == 15) op = 14;
                else if (op == 14) op = 15;
            }
            else {
                // A failed TryParse has already set op to 0, so an unknown keyword leaves op at 0.
                // A null _str reaches ToLower here and throws.
                switch (_str.ToLower()) {
                    case "set":
                        op = 1;
                        break;

                    case "toggle":
                        op = 2;
                        break;

                    case "step_up":
                        op = 3;
                        break;

                    case "step_down":
                        op = 4;
                        break;

                    case "list_up":
                        op = 5;
                        break;

                    case "list_down":
                        op = 6;
                        break;

                    case "add_value":
                        op = 7;
                        break;

                    case "seq_start":
                        op = 8;
                        break;

                    case "seq_stop":
                        op = 9;
                        break;

                    case "sc_learn":
                        op = 10;
                        break;

                    case "sc_recall":
                        op = 11;
                        break;

                    // The offset and list keywords take the swapped codes, so numeric "12" ends on
                    // the same op as "sc_offset_up" and numeric "14" on the same op as
                    // "sc_list_up".
                    case "sc_offset_up":
                        op = 13;
                        break;

                    case "sc_offset_down":
                        op = 12;
                        break;

                    case "sc_list_up":
                        op = 15;
                        break;

                    case "sc_list_down":
                        op = 14;
                        break;

                    case "copy":
                        op = 16;
                        break;
                }
            }
        }
    }
}
