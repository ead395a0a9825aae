/*
 * Shows icons as clipped, scaled Canvas elements whose image bytes come from one shared archive.
 * CIconPixel.init must run first: it creates the static CIconPixelArchiv and stores the screen
 * scale and scale mode that every icon uses, and addArchiv then registers zip archives with it. An
 * icon gets its box from CIconPixelData strings or constructor arguments. run places it, adds an
 * Image child and loads the named icon, and calcImage sizes and transforms the canvas so the image
 * sits in the box. The archive answers getIcon from a cache, then the image directory, then the
 * zip archives, and hands out a fresh copy of the bytes each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;

namespace hs_client_framework
{
    public class CIconPixelData
    {
        /// <summary>
        /// These are raw attribute strings, and each stays null when its attribute is absent;
        /// CIconPixel.loadData parses them later.
        /// </summary>
        internal string myLeft;
        internal string myTop;
        internal string myWidth;
        internal string myHeight;
        internal string myId;

        public CIconPixelData( XmlReader _xml )
        {
            loadXmlData( _xml );
        }

        private void loadXmlData( XmlReader _xml )
        {
            string value;
            value = _xml.GetAttribute( "left" );
            if( value != null )
            {
                myLeft = value;
            }
            value = _xml.GetAttribute( "top" );
            if( value != null )
            {
                myTop = value;
            }
            value = _xml.GetAttribute( "width" );
            if( value != null )
            {
                myWidth = value;
            }
            value = _xml.GetAttribute( "height" );
            if( value != null )
            {
                myHeight = value;
            }
            value = _xml.GetAttribute( "id" );
            if( value != null )
            {
                myId = value;
            }
        }
    }

    public class CIconPixel : Canvas
    {
        /// <summary>
        /// Shared by every icon and null until init runs, so init has to be called before addArchiv
        /// and before any icon loads an image.
        /// </summary>
        private static CIconPixelArchiv imageArchiv = null;
        /// <summary>
        /// A value of zero or less means there is no screen scale; calcImage applies the scale only
        /// when both values are positive.
        /// </summary>
        private static double scaleWidth = -1.0;
        private static double scaleHeight = -1.0;
        /// <summary>
        /// Mode 0 shows the image at its own size, mode 1 scales it by the larger factor so it
        /// covers the box, and mode 2 uses the smaller factor so it fits inside the box.
        /// </summary>
        private static int scaleImage = 0;
        private static String imageDir = null;

        /// <summary>
        /// An empty or null name means no image, and run then collapses the Image child instead of
        /// loading anything.
        /// </summary>
        private string imageName = "";

        private int myTop;
        private int myLeft;
        private int myWidth;
        private int myHeight;

        private Image myImageLoad;
        /// <summary>
        /// These hold the size of the last image that was laid out; calcImage skips its work when a
        /// new image has the same size. Both start at 0, so the first image is always laid out
        /// unless it has no size.
        /// </summary>
        private double baseWidth;
        private double baseHeight;
        private Canvas myParent;

        public static void init( double _scaleWidth, double _scaleHeight, int _scaleImage, string _imageDir )
        {
            try
            {
                imageArchiv = new CIconPixelArchiv( _imageDir );

                scaleWidth = _scaleWidth;
                scaleHeight = _scaleHeight;
                scaleImage = _scaleImage;
                imageDir = _imageDir;
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        public CIconPixel( CIconPixelData _data)
        {
            loadData( _data );
        }

        public CIconPixel( string _imageName, int _left, int _top, int _width, int _height )
        {
            imageName = _imageName;
            myLeft = _left;
            myTop = _top;
            myWidth = _width;
            myHeight = _height;
        }

        public static void addArchiv( Stream _archData )
        {
            imageArchiv.addArchiv( _archData );
        }

        /// <summary>
        /// The parent is remembered so that clear can detach this canvas. The icon is fully built
        /// before it is added to the parent.
        /// </summary>
        public void run( Canvas _parent )
        {
            myParent = _parent;
            run();            
            _parent.Children.Add( this );
        }

        public void run()
        {
            try
            {
                this.SetValue( Canvas.LeftProperty, ( double )myLeft );
                this.SetValue( Canvas.TopProperty, ( double )myTop );

                // Clipping hides the parts of the image that spill over the box, which happens in
                // mode 1 and, for large images, in mode 0.
                this.ClipToBounds = true;
 
                myImageLoad = new Image();                
                this.Children.Add( myImageLoad );

                if( imageName != null && imageName.Length > 0 )
                {
                    BitmapImage iconImage = new BitmapImage();
                    iconImage.BeginInit();
                    // getIcon returns null when the icon is not found. EndInit then has no source
                    // and throws, and the catch below logs it, so the Image stays empty.
                    iconImage.StreamSource = imageArchiv.getIcon( imageName );
                    iconImage.EndInit();

                    calcImage( iconImage.Width, iconImage.Height );

                    myImageLoad.Source = iconImage;
                }
                else
                {
                    myImageLoad.Visibility = Visibility.Collapsed;
                }

            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        /// <summary>
        /// Works out a scale factor for each axis, sizes this canvas so that after the
        /// ScaleTransform it covers exactly myWidth by myHeight, and centres the image in the
        /// unscaled canvas. Example with a 100x50 box, a 200x200 image, no screen scale and mode 2:
        /// the factors are 0.5 and 0.25, the minimum 0.25 is used, the canvas becomes 400x200 and
        /// is scaled to 100x50, and the image sits at left 100, top 0. Mode 1 uses 0.5 instead,
        /// giving a 200x100 canvas with the image at top -50, clipped.
        /// </summary>
        private void calcImage( double _width, double _height )
        {
            if( baseWidth != _width || baseHeight != _height )
            {
                double width = myWidth;
                double height = myHeight;

                double fWidth = 1.0;
                double fHeight = 1.0;

                if( scaleWidth > 0.0 && scaleHeight > 0.0 )
                {
                    // Factors start at the inverse of the screen scale and are one when no scale
                    // was set, so a scale mode without a screen scale still fits the image.
                    fWidth = 1.0 / scaleWidth;
                    fHeight = 1.0 / scaleHeight;

                    // The box is measured in scaled units here. In modes 1 and 2, with equal width
                    // and height scales, this cancels the inverse factor above, so the final
                    // factor is the same as without a screen scale.
                    width *= scaleWidth;
                    height *= scaleHeight;
                }

                if( scaleImage == 1 )
                {
                    double fWidthNew = ( double )width / _width;
                    double fHeightNew = ( double )height / _height;
                    fWidth *= Math.Max( fWidthNew, fHeightNew );
                    fHeight *= Math.Max( fWidthNew, fHeightNew );
                }
                else if( scaleImage == 2 )
                {
                    double fWidthNew = ( double )width / _width;
                    double fHeightNew = ( double )height / _height;
                    fWidth *= Math.Min( fWidthNew, fHeightNew );
                    fHeight *= Math.Min( fWidthNew, fHeightNew );
                }

                // A factor of zero, for example from a zero box size in mode 2, leaves the canvas
                // at the raw box size with no new transform.
                if( fWidth > 0 && fHeight > 0 )
                {
                    // Dividing by the factor enlarges the canvas, so the scale transform brings it
                    // back down to the box size.
                    this.Width = myWidth / fWidth;
                    this.Height = myHeight / fHeight;
                    this.RenderTransform = new ScaleTransform( fWidth, fHeight );
                }
                else
                {
                    this.Width = myWidth;
                    this.Height = myHeight;
                }

                // The offsets are negative when the image is larger than the canvas; clipping then
                // trims both sides evenly.
                myImageLoad.SetValue( Canvas.TopProperty, ( this.Height - _height ) / 2 );
                myImageLoad.SetValue( Canvas.LeftProperty, ( this.Width - _width ) / 2 );

                baseWidth = _width;
                baseHeight = _height;
            }

        }

        /// <summary>
        /// Detaches the image and, when run(Canvas) was used, removes this canvas from its parent.
        /// After this the _image setter has no Image to update.
        /// </summary>
        public void clear()
        {
            try
            {
                if( myImageLoad != null )
                {
                    this.Children.Remove( myImageLoad );
                    myImageLoad = null;
                }
                if( myParent != null )
                {
                    myParent.Children.Remove( this );
                    myParent = null;
                }
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }

        public string _image
        {
            get { return imageName; }
            // The name is stored before any loading happens. A value set before run is therefore
            // still loaded when run creates the Image, while the update attempted here fails on
            // the missing Image and is logged.
            set
            {
                try
                {
                    if( imageName != value )
                    {
                        imageName = value;

                        if( imageName != null && imageName.Length > 0 )
                        {                            
                            BitmapImage iconImage = new BitmapImage();
                            iconImage.BeginInit();
                            iconImage.StreamSource = imageArchiv.getIcon( imageName );
                            iconImage.EndInit();

                            // The layout is recomputed only when this image's size differs from
                            // the previous one.
                            calcImage( iconImage.Width, (double)iconImage.Height );

                            myImageLoad.Source = iconImage;                            

                            myImageLoad.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            myImageLoad.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                catch( Exception e )
                {
                    CLog.logError( e.ToString() );
                }

            }
        }




        /// <summary>
        /// Fields are parsed in order; a non-numeric value throws and is logged, and the fields
        /// after it keep their defaults. An empty id keeps the name empty, so no image is shown.
        /// </summary>
        private void loadData( CIconPixelData _data )
        {
            try
            {                
                if( _data.myLeft != null )
                {
                    myLeft = int.Parse( _data.myLeft );
                }
                if( _data.myTop != null )
                {
                    myTop = int.Parse( _data.myTop );
                }
                if( _data.myWidth != null )
                {
                    myWidth = int.Parse( _data.myWidth );
                }
                if( _data.myHeight != null )
                {
                    myHeight = int.Parse( _data.myHeight );
                }
                if( _data.myId != null && _data.myId.Length > 0 )
                {
                    imageName = _data.myId;
                }
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }
        
    }

    internal class CIconPixelArchiv
    {
        /// <summary>
        /// This is the search order for icons: the first archive added that contains the name wins.
        /// </summary>
        private List<ZipFile> zipList;        
        /// <summary>
        /// Holds the master copy of each icon's bytes under the exact requested name. These streams
        /// are kept for the life of the archive, and only copies of them leave it.
        /// </summary>
        private Dictionary<string, MemoryStream> cache;

        private string imageDir;

        internal CIconPixelArchiv( string _imageDir )
        {
            imageDir = _imageDir;
            zipList = new List<ZipFile>();            
            cache = new Dictionary<string, MemoryStream>();
        }

        internal void addArchiv( Stream _archData )
        {            
            try
            {
                ZipFile zipFile = new ZipFile( _archData );                
                zipList.Add( zipFile );
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }
        }
        
        /// <summary>
        /// Returns a new MemoryStream positioned at 0, or null when no source has the icon or an
        /// error occurs. Each caller gets its own copy, so a decoder reading or closing it leaves
        /// the cached bytes untouched.
        /// </summary>
        internal Stream getIcon( string _iconName )
        {
            try
            {
                MemoryStream ether = null;

                try
                {
                    if( cache.ContainsKey( _iconName ) )
                    {
                        cache[ _iconName ].Seek( 0, SeekOrigin.Begin );
                        ether = new MemoryStream();
                        cache[ _iconName ].WriteTo( ether );
                    }
                    else
                    {
                        // before we search in zip archiv, we search in directory 
                        if( imageDir != null )
                        {
                            try
                            {
                                string fileName = imageDir + "\\" + _iconName;
           
                                if( File.Exists( fileName ) )
                                {
                                    byte[] data = File.ReadAllBytes( fileName );
                                    MemoryStream entherTemp = new MemoryStream( data );
                                    data = null;
                                    // the image will not destroy, ie memorystream will not closed
                                    cache[ _iconName ] = entherTemp;
                                    cache[_iconName].Seek( 0, SeekOrigin.Begin );
                                    ether = new MemoryStream();
                                    cache[_iconName].WriteTo( ether );
                                }
                            }
                            catch( Exception e )
                            {
                                CLog.logError( e.ToString() );
                            }
                        } // if( imageDir != null )
                        
                        // This branch is also reached when no directory is set, when the file is
                        // missing or when reading it failed.
                        if( ether == null ) // nothing loaded from dir image?
                        {
                            // ok, let us search in zip archiv
                            ZipFile zipFileFound = null;
                            int zipIndex = 0;
                            foreach( ZipFile zipFile in zipList )
                            {
                                // The second argument asks for a case-insensitive match, and -1
                                // means the archive does not hold the name. The cache key is still
                                // the exact requested spelling.
                                zipIndex = zipFile.FindEntry( _iconName, true );
                                if( zipIndex >= 0 )
                                {
                                    zipFileFound = zipFile;
                                    break;
                                }
                            }

                            if( zipFileFound != null )
                            {
                                Stream zipStream = zipFileFound.GetInputStream( zipIndex );
                                // the image will not destroy, ie memorystream will not closed
                                MemoryStream entherTemp = new MemoryStream();
                                // The entry is copied in 10000-byte chunks until Read returns 0 at
                                // its end.
                                byte[] data = new byte[ 10000 ];
                                int read = zipStream.Read( data, 0, 10000 );
                                while( read > 0 )
                                {
                                    entherTemp.Write( data, 0, read );
                                    read = zipStream.Read( data, 0, 10000 );
                                }

                                cache[_iconName] = entherTemp;
                                cache[_iconName].Seek( 0, SeekOrigin.Begin );
                                ether = new MemoryStream();
                                cache[_iconName].WriteTo( ether );                                
                            }
                        }
                    }
                }
                catch( Exception e )
                {
                    CLog.logError( e.ToString() );
                }

                if( ether != null )
                {
                    // WriteTo leaves the copy positioned at its end, so it is rewound before a
                    // decoder reads it.
                    ether.Seek( 0, System.IO.SeekOrigin.Begin );
                    return ether;
                }
            }
            catch( Exception e )
            {
                CLog.logError( e.ToString() );
            }

            return null;
        }
    }
}
