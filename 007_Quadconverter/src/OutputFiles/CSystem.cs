/*
 * Builds pipe-separated text lines from usergroup dictionaries and from tables held in CConvert
 * and CReader, and hands each list with its fixed path under \hsupload\quad\system to
 * CFileIO.writeToFile. The user_* methods write an id with its group value. The trans_* methods
 * pair an id with the value it maps to in a CConvert lookup table, and they log ids that are
 * missing. The index methods list data files together with group bits. Each method reads only its
 * arguments and that shared static state, so apart from filelist and filelistPublic, which must be
 * set before write_index_fix, the order of calls does not matter.
 */
using System;
using System.Collections.Generic;

namespace Quadconverter.OutputFiles
{
    class CSystem
    {
        public static string user_ko_filename = "\\hsupload\\quad\\system\\user_ko.txt";
        public static string user_arch_filename = "\\hsupload\\quad\\system\\user_arch.txt";
        public static string user_msg_filename = "\\hsupload\\quad\\system\\user_msg.txt";
        public static string user_camarch_filename = "\\hsupload\\quad\\system\\user_camarch.txt";
        public static string user_scene_filename = "\\hsupload\\quad\\system\\user_szene.txt";
        public static string user_sequence_filename = "\\hsupload\\quad\\system\\user_sequenz.txt";
        public static string trans_ko_filename = "\\hsupload\\quad\\system\\trans_ko.txt";
        public static string trans_arch_filename = "\\hsupload\\quad\\system\\trans_arch.txt";
        public static string trans_msg_filename = "\\hsupload\\quad\\system\\trans_msg.txt";
        public static string trans_camarch_filename = "\\hsupload\\quad\\system\\trans_camarch.txt";
        public static string trans_scene_filename = "\\hsupload\\quad\\system\\trans_szene.txt";
        public static string trans_sequence_filename = "\\hsupload\\quad\\system\\trans_sequenz.txt";
        public static string user_stamm_filename = "\\hsupload\\quad\\system\\user_stamm.txt";
        public static string index_var_filename = "\\hsupload\\quad\\system\\index_var.txt";
        public static string index_fix_filename = "\\hsupload\\quad\\system\\index_fix.txt";
        public static string user_uhr_filename = "\\hsupload\\quad\\system\\user_uhr.txt";

        /// <summary>
        /// Paths listed in index_fix with the combined group bits of all users; if this is still
        /// null, the foreach in write_index_fix throws a NullReferenceException.
        /// </summary>
        public static List<string> filelist;
        /// <summary>
        /// Paths listed in index_fix with -1 instead of group bits; the same null rule as filelist
        /// applies.
        /// </summary>
        public static List<string> filelistPublic;

        /// <summary>
        /// Each dictionary key l becomes one line, key|group|group, where key comes from a reverse
        /// lookup. Every entry of CConvert.internalToExternalKOs is scanned, and the last key whose
        /// value equals l is kept. With no match, ex_id stays 0 and the line starts with 0. The
        /// cost grows with the number of KOs times the size of the table.
        /// </summary>
        public static void write_user_ko(Dictionary<long, ulong> _KOsToUsergrps)
        {
            List<string> lines = new List<string>();
            
            foreach (long l in _KOsToUsergrps.Keys)
            {
                long ex_id = 0;
                foreach (long exks in CConvert.internalToExternalKOs.Keys)
                {
                    if (CConvert.internalToExternalKOs[exks] == l) ex_id = exks;
                }
                // The group value fills both the second and the third column.
                lines.Add(string.Join("|", new string[] { ex_id.ToString(), _KOsToUsergrps[l].ToString(), _KOsToUsergrps[l].ToString() }));
            }
            CFileIO.writeToFile(lines, user_ko_filename);
        }

        /// <summary>
        /// Archive ids are written as given, with no table lookup; write_user_msg,
        /// write_user_camarch, write_user_scenes and write_user_sequences use the same
        /// id|group|group layout, each with its own path.
        /// </summary>
        public static void write_user_arch(Dictionary<long, ulong> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[] { l.ToString(), _ArchsToUsergrps[l].ToString(), _ArchsToUsergrps[l].ToString() }));
            }
            CFileIO.writeToFile(lines, user_arch_filename);
        }

        public static void write_user_msg(Dictionary<long, ulong> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[] { l.ToString(), _ArchsToUsergrps[l].ToString(), _ArchsToUsergrps[l].ToString() }));
            }
            CFileIO.writeToFile(lines, user_msg_filename);
        }

        public static void write_user_camarch(Dictionary<long, ulong> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[] { l.ToString(), _ArchsToUsergrps[l].ToString(), _ArchsToUsergrps[l].ToString() }));
            }
            CFileIO.writeToFile(lines, user_camarch_filename);
        }

        public static void write_user_scenes(Dictionary<long, ulong> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[] { l.ToString(), _ArchsToUsergrps[l].ToString(), _ArchsToUsergrps[l].ToString() }));
            }
            CFileIO.writeToFile(lines, user_scene_filename);
        }

        public static void write_user_sequences(Dictionary<long, ulong> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _ArchsToUsergrps.Keys)
            {
                lines.Add(string.Join("|", new string[] { l.ToString(), _ArchsToUsergrps[l].ToString(), _ArchsToUsergrps[l].ToString() }));
            }
            CFileIO.writeToFile(lines, user_sequence_filename);
        }

        /// <summary>
        /// Uses the same reverse lookup as write_user_ko, but the line is key|l, the found key
        /// followed by the dictionary key; the group values are not written.
        /// </summary>
        public static void write_trans_ko(Dictionary<long, ulong> _KOsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _KOsToUsergrps.Keys)
            {
                long ex_id = 0;
                foreach (long exks in CConvert.internalToExternalKOs.Keys)
                {
                    if (CConvert.internalToExternalKOs[exks] == l) ex_id = exks;
                }
                lines.Add(string.Join("|", new string[] { ex_id.ToString(), l.ToString() }));
            }
            CFileIO.writeToFile(lines, trans_ko_filename);
        }

        /// <summary>
        /// Dictionary keys are reduced to archive numbers by integer division by 100 and
        /// deduplicated in first-seen order. Keys 1203 and 1257 both give archive 12, so only one
        /// line is written for them.
        /// </summary>
        public static void write_trans_arch(Dictionary<long, ulong> _ArchsToUsergrps)
        {
            List<string> lines = new List<string>();
            List<long> archs = new List<long>();
            long l2;
            foreach (long l in _ArchsToUsergrps.Keys)
            {
                l2 = l / 100;
                if (!archs.Contains(l2))
                {
                    archs.Add(l2);
                }
            }
            foreach (long l3 in archs)
            {
                l2 = l3;
                // A missing archive is logged as fatal with code kfarcnf2 and skipped; the loop
                // continues, and the file is still written with the lines that were found.
                if (CConvert.internalToExternalArchives.ContainsKey(l2))
                {
                    lines.Add(string.Join("|", new string[] { l2.ToString(), CConvert.internalToExternalArchives[l2].ToString() }));
                }
                else
                {
                    CLog.logError("Konnte Archiv " + l2.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfarcnf2", CLog.Itemtype.archiv, l2);
                }
            }
            CFileIO.writeToFile(lines, trans_arch_filename);
        }

        public static void write_trans_msg(Dictionary<long, ulong> _MsgsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _MsgsToUsergrps.Keys)
            {
                // Unknown message archive ids are logged as fatal with code kfmsgnf2 and left out
                // of the file.
                if (CConvert.internalToExternalMsgs.ContainsKey(l))
                {
                    lines.Add(string.Join("|", new string[] { l.ToString(), CConvert.internalToExternalMsgs[l].ToString() }));
                }
                else
                {
                    CLog.logError("Konnte Nachrichtenarchiv " + l.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfmsgnf2", CLog.Itemtype.msgarchiv, l);
                }
            }
            CFileIO.writeToFile(lines, trans_msg_filename);
        }

        public static void write_trans_camarch(Dictionary<long, ulong> _MsgsToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _MsgsToUsergrps.Keys)
            {
                // Ids without an entry in the table are left out, with no log entry, unlike the
                // other trans_* methods.
                if (CConvert.internalToExternalCamArchs.ContainsKey(l))
                {
                    lines.Add(string.Join("|", new string[] { l.ToString(), CConvert.internalToExternalCamArchs[l].ToString() }));
                }
            }
            CFileIO.writeToFile(lines, trans_camarch_filename);
        }

        public static void write_trans_scene(Dictionary<long, ulong> _ScenesToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _ScenesToUsergrps.Keys)
            {
                // Missing scenes are logged under code kfscenf with no item type and left out.
                if (CConvert.internalToExternalScenes.ContainsKey(l))
                {
                    lines.Add(string.Join("|", new string[] { l.ToString(), CConvert.internalToExternalScenes[l].ToString() }));
                }
                else
                {
                    CLog.logError("Konnte Szene " + l.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfscenf", CLog.Itemtype.none, l);
                }
            }
            CFileIO.writeToFile(lines, trans_scene_filename);
        }

        public static void write_trans_sequence(Dictionary<long, ulong> _SequencesToUsergrps)
        {
            List<string> lines = new List<string>();

            foreach (long l in _SequencesToUsergrps.Keys)
            {
                // Missing sequences are logged under code kfseqnf and left out; the file is
                // written either way.
                if (CConvert.internalToExternalSequences.ContainsKey(l))
                {
                    lines.Add(string.Join("|", new string[] { l.ToString(), CConvert.internalToExternalSequences[l].ToString() }));
                }
                else
                {
                    CLog.logError("Konnte Sequenz " + l.ToString() + " nicht finden.", CLog.Errortype.fatal, "kfseqnf", CLog.Itemtype.none, l);
                }
            }
            CFileIO.writeToFile(lines, trans_sequence_filename);
        }

        /// <summary>
        /// One line per user, in list order: quoted name, quoted password, group number, then the
        /// su, rsu, rsy and rno flags as 1 or 0.
        /// </summary>
        public static void write_user_stamm(List<global::Quadconverter.Datatypes.CUser> _users)
        {
            List<string> lines = new List<string>();

            foreach (global::Quadconverter.Datatypes.CUser u in _users)
            {
                lines.Add(string.Join("|", new string[] {"\"" + u.name + "\"", "\"" + u.pw + "\"", u.usergrp.ToString(), u.su ? "1":"0", u.rsu ? "1":"0", u.rsy ? "1":"0", u.rno ? "1":"0" }));
            }
            CFileIO.writeToFile(lines, user_stamm_filename);
        }

        /// <summary>
        /// For each distinct usergroup, in order of first appearance, two lines are added: the
        /// favorites XML path and the urls XML path. Each carries 2^g shifted right once, which is
        /// bit g-1. Group 3 gives 8 &gt;&gt; 1 = 4, for example "favorites/usergroup_3.xml"|4|4,
        /// and group 0 gives 1 &gt;&gt; 1 = 0.
        /// </summary>
        public static void write_index_var(List<global::Quadconverter.Datatypes.CUser> _users)
        {
            List<ulong> usergrps = new List<ulong>();
            List<string> lines = new List<string>();
            foreach (global::Quadconverter.Datatypes.CUser u in _users)
            {
                if (!usergrps.Contains(u.usergrp))
                {
                    lines.Add(string.Join("|", new string[] { "\"favorites/usergroup_" + u.usergrp.ToString() + ".xml\"", ((ulong)Math.Pow(2, u.usergrp) >>1).ToString(), ((ulong)Math.Pow(2, u.usergrp) >> 1).ToString() }));
                    lines.Add(string.Join("|", new string[] { "\"urls/usergroup_" + u.usergrp.ToString() + ".xml\"", ((ulong)Math.Pow(2, u.usergrp) >> 1).ToString(), ((ulong)Math.Pow(2, u.usergrp) >> 1).ToString() }));
                    usergrps.Add(u.usergrp);
                }
            }
            // Every plugin instance in CReader.pluginInstances adds a line, whether or not any
            // user has its group, and its own usergrps value is written unchanged.
            foreach (Datatypes.CPluginInstance pi in CReader.pluginInstances)
            {
                lines.Add(string.Join("|", new string[] { "\"plugins/userdef/userdef" + pi.id.ToString() + ".dat\"", pi.usergrps.ToString(), pi.usergrps.ToString()}));
            }
            CFileIO.writeToFile(lines, index_var_filename);
        }

        /// <summary>
        /// Each user's bit (2^g &gt;&gt; 1) is ORed into one value, so users in groups 1 and 3 give
        /// 1 | 4 = 5, and duplicate groups change nothing.
        /// </summary>
        public static void write_index_fix(List<global::Quadconverter.Datatypes.CUser> _users)
        {
            ulong grps = 0;
            List<string> lines = new List<string>();
            foreach (global::Quadconverter.Datatypes.CUser u in _users)
            {
                grps |= ((ulong)Math.Pow(2, u.usergrp)>> 1);
            }
            string s;
            foreach(string f in filelist)
            {
                s = f;
                // A path such as \hsupload\quad\system\x.txt becomes "quad/system/x.txt"|5: each
                // \hsupload\ is removed, then every backslash becomes a slash.
                lines.Add("\"" + s.Replace("\\hsupload\\","").Replace('\\','/') + "\"|" + grps.ToString());
            }
            foreach(string f in filelistPublic)
            {
                s = f;
                // Public files get the same path rewrite but -1 in place of the group bits.
                lines.Add("\"" + s.Replace("\\hsupload\\", "").Replace('\\', '/') + "\"|-1");
            }
            CFileIO.writeToFile(lines, index_fix_filename);
        }

        /// <summary>
        /// Only devices that have has_timer set and whose timer_id has an entry in
        /// CConvert.timerToUsergroups give a line, timer_id|group|group. All other devices are
        /// skipped silently, and two devices sharing a timer_id give two identical lines.
        /// </summary>
        public static void write_user_uhr()
        {
            List<string> lines = new List<string>();
            foreach (Datatypes.CDevice d in CReader.devices)
            {
                if (d.has_timer)
                {
                    if (CConvert.timerToUsergroups.ContainsKey(d.timer_id))
                    {
                        lines.Add(string.Join("|", new string[] { d.timer_id.ToString(), CConvert.timerToUsergroups[d.timer_id].ToString(), CConvert.timerToUsergroups[d.timer_id].ToString() }));
                    }
                }
            }
            CFileIO.writeToFile(lines, user_uhr_filename);
        }
    }
}
