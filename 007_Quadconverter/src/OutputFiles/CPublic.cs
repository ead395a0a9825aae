/*
 * Copies the public folder tree into the upload and lists the copied files in
 * CSystem.filelistPublic, which scanFolder resets before starting.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quadconverter.OutputFiles
{
    class CPublic
    {
        
        public static void scanFolder()
        {
            CSystem.filelistPublic = new List<string>();
            recScanFolder(CConfig.PublicPath);
        }

        public static void recScanFolder(String _folderName)
        {
            DirectoryInfo dir = new DirectoryInfo(_folderName);
            foreach (FileInfo file in dir.GetFiles())
            {
                // The relative part is kept: with PublicPath C:\a\quad\public, the file
                // C:\a\quad\public\img\x.png goes to OutputPath\hsupload\quad\public\img\x.png and
                // is listed as quad\public\img\x.png.
                String newPath = CConfig.OutputPath + @"\hsupload\quad\public" + file.FullName.Replace(CConfig.PublicPath, "");
                CFileIO.checkDirs(newPath);
                file.CopyTo(newPath, true);
                CSystem.filelistPublic.Add(@"quad\public" + file.FullName.Replace(CConfig.PublicPath, ""));
            }
            foreach (DirectoryInfo folder in dir.GetDirectories())
            {
                // Subfolders named like a disabled design are skipped, together with their
                // contents, at any depth.
                if (!(
                    (folder.Name == CReader.nameDesign1 && !CReader.useDesign1) ||
                    (folder.Name == CReader.nameDesign2 && !CReader.useDesign2) ||
                    (folder.Name == CReader.nameDesign3 && !CReader.useDesign3) ||
                    (folder.Name == CReader.nameDesign4 && !CReader.useDesign4)
                    ))
                {
                    recScanFolder(folder.FullName);
                }
            }
        }
    }
}
