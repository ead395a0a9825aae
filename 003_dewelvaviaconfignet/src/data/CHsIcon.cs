using System;
using System.Windows.Forms;
using System.IO;

using de.welvavia.config_lib;

namespace de.welvavia.config_net.data
{
    //**********************************************************
    // 
    // **********************************************************
    public class CHsIcon : CMetaObject
    {
        public static int DataType = 17301; // Object Discription

        private string _ClientKey = string.Empty;
        private string _Filename = string.Empty;
        private string _FullPath = string.Empty;
        private string _Key = string.Empty;
        private string _Mime = string.Empty;
        //**********************************************************
        // 
        // **********************************************************
        public CHsIcon()
            : base()
        {
        }
        //**********************************************************
        // 
        // **********************************************************
        public string ClientKey
        {
            get
            {
                return _ClientKey;
            }
        }
        //**********************************************************
        // 
        // **********************************************************
        public string Filename
        {
            get
            {
                return _Filename;
            }
        }
        //**********************************************************
        // 
        // **********************************************************
        public override void LoadFromLine(string[] _line)
        {
            // Expects at least seven fields: type, ID, client key, path part, key, file name,
            // MIME. Fewer fields throw IndexOutOfRangeException, and non-numeric type or ID fields
            // make int.Parse throw.
            _ItemType = int.Parse(_line[0]);
            _ID = int.Parse(_line[1]);
            _PID = 0;
            _GID = 0;
            _ClientKey = _line[2];
            // The item path is client key plus path part, for example "c1\icons".
            SetFullPath(_line[2] + "\\" + _line[3]);
            _Key = _line[4];
            _Filename = _line[5];
            _Mime = _line[6];

            // Example: ProjectPath "C:\p", client "c1" and file "a.png" give C:\p\c1\ico\a.png.
            _FullPath = Path.Combine(_Project.ProjectPath, _line[2] + "\\ico\\" + _line[5] );
        }
        //**********************************************************
        // 
        // **********************************************************
        public override bool HasPreview()
        {
            // A preview is offered whenever a file name is set, even if the file is missing;
            // ShowPreview then does nothing.
            return (_Filename.Length > 0);
        }
        //**********************************************************
        // 
        // **********************************************************
        public override void ShowPreview(object o)
        {
            // Any target other than a PictureBox is ignored.
            if (o is PictureBox)
            {
                if (File.Exists(_FullPath) == false)
                {
                    return;
                }
                // LoadAsync loads in the background and reports load errors through the
                // LoadCompleted event, so this catch only handles exceptions thrown at the moment
                // of the call, by hiding the picture box.
                try
                {
                    ((PictureBox)o).LoadAsync(_FullPath);
                }
                catch (Exception)
                {
                    ((PictureBox)o).Visible = false;
                    return;
                }
            }
        }

    }
}
