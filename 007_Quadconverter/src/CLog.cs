/*
 * Logs every message to the main form and appends it, after a timestamp line, to an info or an
 * error file. init must run first to set and truncate both files; until then logInfo reaches only
 * the form. Each error is also stored in experteList as a six-field record, which
 * CProject.writeStatus later writes out, and it raises CProject.globalStatus. All logError
 * overloads funnel into the six-argument form, which turns numeric ids into strings and uses an
 * empty string when no opt value is given.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quadconverter
{
    class CLog
    {
        private static String myErrPath = null;
        private static String myInfoPath = null;
        /// <summary>
        /// Created by init; each record holds the error type as a number, then the key, message,
        /// item type name, id and optional value, in that order.
        /// </summary>
        public static List<String[]> experteList;

        public static void init(String _errorPath, String _infoPath)
        {
            myErrPath = _errorPath;
            // File.Create truncates an existing file, so each run starts with empty logs.
            File.Create(myErrPath).Close();
            myInfoPath = _infoPath;
            File.Create(myInfoPath).Close();
            logInfo("STARTING...");
            logInfo("Quadtransfer Version: " + CConfig.Version);
            experteList = new List<string[]>();
        }

        public static void logError(String _msg, Errortype _errortype, String _key, Itemtype _type, long _id)
        {
            logError(_msg, _errortype, _key, _type, _id.ToString(), "");
        }
        public static void logError(String _msg, Errortype _errortype, String _key, Itemtype _type, long _id, String _opt)
        {
            logError(_msg, _errortype, _key, _type, _id.ToString(), _opt);
        }
        public static void logError(String _msg, Errortype _errortype, String _key, Itemtype _type, String _id)
        {
            logError(_msg, _errortype, _key, _type, _id, "");
        }

        public enum Errortype
        {
            info = 0,
            warning = 1,
            fatal = 2
        };

        /// <summary>
        /// The name is written as "itemtype" (e.g. "user"); the configuration tool maps only some
        /// of these names ("user", "usergrp") to its item types.
        /// </summary>
        public enum Itemtype
        {
            none = 0,
            action,
            actioncmd,
            device,
            floor,
            function,
            functiondevice,
            menu,
            myTouchButton,
            myTouchButtons,
            plugin,
            pluginInstance,
            room,
            slot,
            template,
            timer,
            user,
            archiv,
            msgarchiv,
            browser
        };

        public static void logError(String _msg, Errortype _errortype, String _key, Itemtype _type, String _id, String _opt)
        {
            // CR, LF and '|' in the message are replaced by spaces, so each record's text stays on
            // one line; the error type is stored as its number, e.g. warning as "1".
            experteList.Add(new string[6] { ((int)_errortype).ToString(), _key, _msg.Replace('\r', ' ').Replace('\n', ' ').Replace('|', ' '), _type.ToString(), _id, _opt });
            String typStr = "";
            // A warning raises the status from 0 to 1 only, and a fatal error always sets 2, so
            // the status never goes back down; info leaves it unchanged.
            if (_errortype == Errortype.warning)
            {
                if (OutputFiles.CProject.globalStatus == 0)
                {
                    OutputFiles.CProject.globalStatus = 1;
                }
                typStr = "WARNING: ";
            }
            if (_errortype == Errortype.fatal)
            {
                OutputFiles.CProject.globalStatus = 2;
                typStr = "FATAL ERROR: ";
            }
            Form1.form.writeStr(typStr + _msg, (int)_errortype);
            // Failures while writing the file are swallowed so that logging does not abort a
            // conversion; the form call above is outside this guard.
            try
            {
                if (myErrPath != null && myErrPath.Length > 0)
                {
                    lock (myErrPath)
                    {
                        StreamWriter sw = File.AppendText(myErrPath);
                        try
                        {
                            sw.WriteLine("---------- " + DateTime.Now.ToString());
                            sw.WriteLine(_msg);
                        }
                        finally
                        {
                            sw.Close();
                        }
                    }
                }
            }
            catch
            {
                // just catching possible access exception within every thread 
            }
        }

        public static void logInfo(String _msg)
        {
            Form1.form.writeStr(_msg, 0);
            try
            {
                if (myInfoPath != null && myInfoPath.Length > 0)
                {
                    lock (myInfoPath)
                    {
                        using (StreamWriter sw = File.AppendText(myInfoPath))
                        {
                            sw.WriteLine("---------- " + DateTime.Now.ToString());
                            sw.WriteLine(_msg);
                            sw.Flush();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // just catching possible access exception within every thread 
            }
        }
    }
}
