// STAND-IN: this file stands in for the camera (namespace ImageSource) that the live-view program
// drives. There is no camera here: the device serves one frame, read from an image file or
// generated, and raises its events only when the host or a test asks it to.
using System;
using System.Drawing;

namespace ImageSource
{
    public enum PropertyID
    {
        OVERLAY_RELEASE_RELATIVE
    }

    public class PropertyUpdateEventArgs : EventArgs
    {
        public PropertyUpdateEventArgs( PropertyID id )
        {
            PropertyID = id;
        }

        public PropertyID PropertyID { get; private set; }
    }

    public class VideoCaptureDevice
    {
        public event EventHandler<PropertyUpdateEventArgs> PropertyBeforeChange;
        public event EventHandler<PropertyUpdateEventArgs> PropertyChanged;
        public event EventHandler LiveStarted;
        public event EventHandler DeviceLost;

        /// <summary>
        /// Serves the image in the given file, or a generated frame (a dark rectangle on a light
        /// background) when the file name is null.
        /// </summary>
        public VideoCaptureDevice( string imageFile )
        {
            if ( imageFile != null )
            {
                using ( var image = Image.FromFile( imageFile ) )
                    Frame = new Bitmap( image );
            }
            else
            {
                Frame = new Bitmap( 640, 480 );
                using ( var g = Graphics.FromImage( Frame ) )
                {
                    g.Clear( Color.FromArgb( 220, 220, 220 ) );
                    g.FillRectangle( Brushes.DimGray, 200, 140, 240, 200 );
                }
            }
            DeviceValid = true;
        }

        public Bitmap Frame { get; private set; }

        public bool DeviceValid { get; private set; }

        public Size VideoFormatCurrrent
        {
            get { return Frame.Size; }
        }

        /// <summary>
        /// Acts as if the camera were unplugged.
        /// </summary>
        public void Lose()
        {
            DeviceValid = false;
            DeviceLost?.Invoke( this, EventArgs.Empty );
        }
    }
}
