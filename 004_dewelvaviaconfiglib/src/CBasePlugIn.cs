/*
 * Holds the metadata shared by installed packages and finds their per-language help and preview
 * files, falling back to the CConfig default language file when the current-language one is
 * missing. FilePath must be set before GetHelpFile or GetPreviewFile is called, since both build
 * their paths under it. Install copies an extracted package folder into a data folder named after
 * InternalID, removes the extracted folder, stores a copy of the archive in the source folder, and
 * only then points FilePath at the new data folder. Subclasses may override Install; install
 * errors are shown in a message box and logged, and the method returns false.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace de.welvavia.config_lib {
	public class CBasePlugIn {

		#region MEMBER ###############################################################
        private string _LngKey          = "";
        /// <summary>
        /// Null until set; Install and GetHelpFile both build paths from it, so it must be set
        /// first.
        /// </summary>
        private string _InternalID      = null;
        private string _Name;
        private string _Version;
        /// <summary>
        /// Null until set; Path.Combine throws on a null path, so the help and preview lookups need
        /// this set beforehand.
        /// </summary>
        private string _FilePath        = null;
        private string _Manufacturer    = string.Empty;
        private string _Contact         = string.Empty;
        private bool   _SupportGIPC     = false;
        #endregion

		#region PROPERTIES
        public string InternalID {
            get { return this._InternalID; }
            set { this._InternalID = value; }
        }
        public string LngKey {
            get { return _LngKey; }
            set { _LngKey = value; }
        }
        public string Name {
            get { return _Name; }
            set { _Name = value; }
        }
        public string Version {
            get { return _Version; }
            set { _Version = value; }
        }
        public string FilePath {
            get { return _FilePath; }
            set { _FilePath = value; }
        }
        public string Manufacturer {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }
        public string Contact {
            get { return _Contact; }
            set { _Contact = value; }
        }
        public bool SupportGIPC {
            get { return this._SupportGIPC; }
            set { this._SupportGIPC = value; }
        }
        #endregion

		#region MEMBER FUNKTIONEN
        /// <summary>
        /// Example: InternalID "x1", LanguageCode "en", DefaultCode "de" gives
        /// FilePath\help\px1_en.chm if it exists, otherwise FilePath\help\px1_de.chm.
        /// </summary>
        public string GetHelpFile() {
            // Template help files
            string file = "";
            string fileDef = "";
            string helpPath = Path.Combine(this.FilePath, "help");
            // The type picks the name prefix: "p" for plugins, "t" for device templates; any other
            // subclass keeps both names empty and gets an empty string back.
            if(this is CPluginTemplate) {
                // Plugin help file
                file = Path.Combine(helpPath, "p" + this.InternalID + "_" + CConfig.LanguageCode + ".chm");
                fileDef = Path.Combine(helpPath, "p" + this.InternalID + "_" + CConfig.DefaultCode + ".chm");
            } else if(this is CDeviceTemplate) {
                // Template help file
                file = Path.Combine(helpPath, "t" + this.InternalID + "_" + CConfig.LanguageCode + ".chm");
                fileDef = Path.Combine(helpPath, "t" + this.InternalID + "_" + CConfig.DefaultCode + ".chm");
            }

            if(File.Exists(file)) return file;
            // The fallback path is returned without checking that it exists.
            return fileDef;
        }

        /// <summary>
        /// Same fallback scheme as GetHelpFile, e.g. FilePath\thumbs\prev_en.png, otherwise
        /// prev_de.png; it applies to every subclass.
        /// </summary>
        public string GetPreviewFile() {
            // Template preview files
            string file = "";
            string fileDef = "";
            string prevFile = Path.Combine(this.FilePath, "thumbs");
            file = Path.Combine(prevFile, "prev_" + CConfig.LanguageCode + ".png");
            fileDef = Path.Combine(prevFile, "prev_" + CConfig.DefaultCode + ".png");

            if (File.Exists(file)) return file;
            return fileDef;
        }

        /// <summary>
        /// Existing files in the destination are overwritten, and the destination folder is created
        /// if missing; subfolders are copied only when _sub is true.
        /// </summary>
        private static void CopyFolder(string _src, string _dest, bool _sub) {
            if (!Directory.Exists(_dest)) Directory.CreateDirectory(_dest);
            string[] files = Directory.GetFiles(_src);
            string sfile;
            foreach (string file in files) {
                sfile = Path.Combine(_dest, Path.GetFileName(file));
                File.Copy(file, sfile, true);
            }

            if (_sub) {
                string[] sdirList = Directory.GetDirectories(_src);
                string sDir;
                foreach (string sd in sdirList) {
                    // GetDirectories returns paths that start with _src, so replacing it gives the
                    // matching path under _dest.
                    sDir = sd.Replace(_src, _dest);
                    CopyFolder(sd, sDir, true);
                }
            }
        }

        /// <summary>
        /// _srcFile is the package archive, _srcPath its extracted folder, _destData the data root
        /// and _destSrc the folder that keeps archives; returns true only if every step up to
        /// FilePath succeeds.
        /// </summary>
        public virtual bool Install(string _srcFile, string _srcPath, string _destData, string _destSrc) {
            bool ret = false;
            string dir = this.InternalID;
            try {

                CopyFolder(_srcPath, Path.Combine(_destData, dir), true);
                // files copied, so cleanup temp dir
                try {
                    // Removing the extracted folder is best effort: a failure is logged and the
                    // install continues.
                    Directory.Delete(_srcPath, true);
                } catch(Exception _ex2) {
                    CLog.Error.Log(_ex2);
                }
                
                // The archive is stored as InternalID plus the archive's extension, e.g. "x1.zip";
                // an old copy is deleted first because File.Copy without overwrite throws when the
                // target exists.
                string sf = Path.Combine(_destSrc, dir + Path.GetExtension(_srcFile));
                if (File.Exists(sf)) File.Delete(sf);
                File.Copy(_srcFile, sf);
                // Set only after all copies succeed, so a failed install leaves FilePath at its
                // earlier value.
                FilePath = Path.Combine(_destData, dir);
                ret = true;
            } catch(Exception _ex) {
                string msg = string.Format(CTranslate.Lng.Translate("#msg.system.copy.error"), _ex.Message);
                MessageBox.Show(msg, CTranslate.Lng.Translate("#msg.error"));
                CLog.Error.Log(_ex);
            }
            return ret;
        }
        #endregion

	}
}
