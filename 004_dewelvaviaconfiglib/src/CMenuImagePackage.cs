/*
 * Installs a menu image package by merging its XAML files into the icons.zip archives of the
 * client design folders, then copies preview images, the language and version files, and the
 * archive itself. Files in the package's xaml folder go to every design_* folder under
 * CConfig.ClientPath, while files in a package design_* folder go only to the client folder with
 * the same name. Each target archive is extracted to a random temp folder, the new files overwrite
 * entries of the same name, and the folder is packed into a .tmp file that replaces the original
 * once a .bak copy has been made. Any failure outside the archive-copy step is shown, logged and
 * gives false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace de.welvavia.config_lib {
    public class CMenuImagePackage : CBasePlugIn {
        #region OVERRIDES

        /// <summary>
        /// Unlike the base Install, this does not copy the whole extracted folder and does not
        /// delete it.
        /// </summary>
        public override bool Install(string _srcFile, string _srcPath, string _destData, string _destSrc) {
            // install image
            
            bool ret = false;
            string dir = this.InternalID;
            string destPath = "";
            string src = "";
            try {

                // Copy package to data
            	destPath = Path.Combine(_destData, dir);
            	// The data folder is created here and filled only with config_lang.xml and
            	// version.xml further down.
            	Directory.CreateDirectory(destPath);
            	
                // Copy images to client
                List<CFileCopyItem> copyList = new List<CFileCopyItem>();

                List<string> clientDirs = new List<string>();
                // GetDirectories returns paths that already start with ClientPath.
                string[] clientDirList = Directory.GetDirectories(CConfig.ClientPath, "design_*");
                foreach(string iDir in clientDirList) {
                	clientDirs.Add(iDir);
                }

                // Maps each target icons.zip path to the XAML files it receives, so each archive
                // is rebuilt once even when both the xaml folder and a design folder point to it.
                Dictionary<string, List<string>> copyDict = new Dictionary<string, List<string>>();

                // search xaml
                src = Path.Combine(_srcPath, "xaml");
                if(Directory.Exists(src)) {
	                // Only files whose names start with InternalID are taken, e.g. with InternalID
	                // "m1", "m1_home.xaml" matches but "other.xaml" does not.
	                string[] xam = Directory.GetFiles(src, dir + "*.xaml");
	                
	                foreach(string x in xam) {
	                	// from xaml to all icon.zips
	                	string fii = Path.GetFileName(x);
                        foreach(string iDir in clientDirs) {
                             string zipFile = Path.Combine(iDir, "icons.zip");
                             if(!copyDict.ContainsKey(zipFile)) copyDict.Add(zipFile, new List<string>());
                             copyDict[zipFile].Add(x);
                        }
                    }
                }


                
                // search design_((res)(_x.x))
                string[] dirs = Directory.GetDirectories(_srcPath, "design_*");
                foreach(string dr in dirs) {
                    if(dr.CompareTo(".") == 0) continue;
                    if(dr.CompareTo("..") == 0) continue;
                    if(dr.CompareTo("xaml") == 0) continue;
                    string[] xmls = Directory.GetFiles(dr, dir + "*.xaml");
                    foreach(string xml in xmls) {
                        FileInfo fi = new FileInfo(xml);
                        DirectoryInfo di = new DirectoryInfo(dr);
                        // The target is chosen by folder name, e.g. package folder design_hd maps
                        // to ClientPath\design_hd\icons.zip.
                        string zipFile = Path.Combine(Path.Combine(CConfig.ClientPath, di.Name), "icons.zip");
                        if(!copyDict.ContainsKey(zipFile)) copyDict.Add(zipFile, new List<string>());
                        copyDict[zipFile].Add(xml);
                    }
                }

                foreach(string key in copyDict.Keys) {
                    string tmpDir2 = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    if(Directory.Exists(tmpDir2)) Directory.Delete(tmpDir2, true);
                    if(!Directory.Exists(tmpDir2)) Directory.CreateDirectory(tmpDir2);

                    FastZip fz2 = new FastZip();
                    fz2.ExtractZip(key, tmpDir2, "");
                    Console.WriteLine("ZIP:{0}", key);

                    foreach(string x in copyDict[key]) {
                        string name = Path.GetFileName(x);
                        Console.WriteLine("*** File:{0} //// {1}", x, name);
                        // Overwrite is true, so a package file replaces an extracted entry of the
                        // same name.
                        File.Copy(x, Path.Combine(tmpDir2, name), true);
                    }


                    // Stale .tmp and .bak files from earlier runs are removed first; a failure
                    // here is only logged.
                    string tmpFi = key + ".tmp";
                    if(File.Exists(tmpFi)) {
                        try {
                            File.Delete(tmpFi);
                        } catch(Exception _ex) {
                            CLog.Error.Log(_ex);
                        }
                    }
                    // .bak
                    string bakFi = key + ".bak";
                    if(File.Exists(bakFi)) {
                        try {
                            File.Delete(bakFi);
                        } catch(Exception _ex) {
                            CLog.Error.Log(_ex);
                        }
                    }
                    File.Copy(key, bakFi, true);
                    // With recurse false, only files lying directly in the temp folder are packed
                    // into the new archive.
                    fz2.CreateZip(tmpFi, tmpDir2, false, "");
                    File.Copy(key, bakFi, true);
                    // The original is replaced only after the new archive has been fully written,
                    // and the .bak file keeps the previous contents.
                    File.Copy(tmpFi, key, true);
                    try {
                        File.Delete(tmpFi);
                    } catch(Exception _ex) {
                        CLog.Error.Log(_ex);
                    }

                }






                
                // copy preview images to client path
                src = Path.Combine(_srcPath, "preview_de");
                // preview_de and preview_en must exist in the package, because Directory.GetFiles
                // throws for a missing folder and that aborts the install.
                string[] preDeList = Directory.GetFiles(src);
                foreach(string p in preDeList) {
                    destPath = Path.Combine(Path.Combine(CConfig.BasePath, "client\\preview\\de\\menu\\"), Path.GetFileName(p));
                    File.Copy(p, destPath, true);
                }
                src = Path.Combine(_srcPath, "preview_en");
                preDeList = Directory.GetFiles(src);
                foreach(string p in preDeList) {
                    destPath = Path.Combine(Path.Combine(CConfig.BasePath, "client\\preview\\en\\menu\\"), Path.GetFileName(p));
                    File.Copy(p, destPath, true);
                }

                // copy language and version files
                src = Path.Combine(_srcPath, "config_lang.xml");
                destPath = Path.Combine(Path.Combine(_destData, dir), "config_lang.xml");
                // config_lang.xml and version.xml are required; File.Copy throws if either is
                // missing.
                File.Copy(src, destPath, true);
                src = Path.Combine(_srcPath, "version.xml");
                destPath = Path.Combine(Path.Combine(_destData, dir), "version.xml");
                File.Copy(src, destPath, true);

                // copy zip file to sources
                try{
                    src = Path.Combine(_destSrc, dir + Path.GetExtension(_srcFile));
	                if (File.Exists(src)) File.Delete(src);
					File.Copy(_srcFile, src);
                } catch(Exception _ex){
                	CLog.Error.Log(_ex);
                }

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
