/*
 * Writes the timer file from CReader.devices: for each device with a timer, up to TIMER_MAX in
 * device order, one 8115 line, then per template action one 8116 text line and one 8117 line per
 * command. Internal slot IDs become external numbers through the CConvert tables, so those must
 * hold an entry for each slot used. Fields are joined by '|', and the whole list is written in one
 * call at the end.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.OutputFiles
{
    class CTemp
    {
        // set the maximum number of allowed timers
        public static int TIMER_MAX = 200;
        public static void write_timer_txt()
        {
            List<String>    tempOutput      =   new List<String>();
            int             timercnt        =   0;
            foreach(Datatypes.CDevice device in CReader.devices)
            {
                // Devices with a timer are counted even when their template is null, so such a
                // device takes one of the TIMER_MAX places while writing nothing.
                if(device.has_timer && timercnt < TIMER_MAX)
                {
                    timercnt++;
                    if(device.tpl != null)
                    {
                        // Write Timer Line to Command list
                        tempOutput.Add(               "8115" + '|' + device.timer_id.ToString() + '|' + device.timer_id.ToString() + '|' + "0"                              );
                        // Prepare Action counter
                        long acnt =1;
                        // Write all commands
                        foreach(Datatypes.CAction    action in device.tpl.actions)
                        {
                            // write Action Text
                            tempOutput.Add(           "8116" + '|' + device.timer_id.ToString() + '|' + acnt.ToString() + '|' + "\"" + action.text + "\""             );
                            // acnt numbers this device's actions from 1, and every command line
                            // carries the number of its action.
                            foreach(Datatypes.CActionCmd cmd in action.actions)
                            {
                                // ops up to 7 give kind 1, with op 1 written as 1 and others as
                                // op+1, and value "0.0" for ops 5 and 6. Example: op 3 with value
                                // 50 gives "8117|t|a|1|4|ko|50".
                                if(cmd.op <= 7)
                                {
                                    tempOutput.Add(   "8117" + '|' + device.timer_id.ToString() + '|' + acnt.ToString() + '|' + "1"        + '|' + (cmd.op ==1? "1":(cmd.op+1).ToString()) + '|' + CConvert.internalToExternalKOs[device.tplToslotIDs[cmd.slot]].ToString() + '|' + (cmd.op==5||cmd.op==6?"0.0":cmd.value.ToString())  );
                                }
                                else if(cmd.op <= 9 )
                                {
                                    // ops 8 and 9 give kind 2 with subcode 1 or 2 and the slot's
                                    // external sequence number.
                                    tempOutput.Add(   "8117" + '|' + device.timer_id.ToString() + '|' + acnt.ToString() + '|' + "2"        + '|' + (cmd.op-7).ToString() + '|'                              + CConvert.internalToExternalSequences[device.tplToslotIDs[cmd.slot]].ToString()                 );
                                }
                                else if(cmd.op <= 15)
                                {
                                    // ops 10 to 15 give kind 4 with subcode 1 to 6 and the slot's
                                    // external scene number.
                                    tempOutput.Add(   "8117" + '|' + device.timer_id.ToString() + '|' + acnt.ToString() + '|' + "4"        + '|' + (cmd.op-9).ToString() + '|'                              + CConvert.internalToExternalScenes[device.tplToslotIDs[cmd.slot]].ToString()                  );
                                }
                                else
                                {
                                    // Higher ops write kind 1, subcode 2, with the external
                                    // numbers of both the target slot and the source slot; without
                                    // a source, nothing is written.
                                    if(cmd.source != null)
                                    {
                                        tempOutput.Add(   "8117" + '|' + device.timer_id.ToString() + '|' + acnt.ToString() + '|' + "1"        + '|' + "2" + '|' + CConvert.internalToExternalKOs[device.tplToslotIDs[cmd.slot]].ToString() + '|' + CConvert.internalToExternalKOs[device.tplToslotIDs[cmd.source]].ToString()             );
                                    }
                                }
                            }
                            acnt++;
                        }
                    }
                }
                else if(device.has_timer && !(timercnt < TIMER_MAX))
                {
                    // Logged once for each timer device past the limit, and that device's lines
                    // are left out.
                    CLog.logError("Maximum an Zeitschaltuhren überschritten.", CLog.Errortype.fatal, "kfmaxtimers",CLog.Itemtype.timer,0);
                }
            }
            // write all output
            CFileIO.writeToFile(tempOutput, "\\quadconfig\\transfer\\timer.txt");
        }
    }
}
