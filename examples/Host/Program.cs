using System;
using System.Windows.Forms;

namespace Host
{
    static class Program
    {
        /// <summary>
        /// Host.exe [image file]: shows the image (or a generated frame) as the camera's live view
        /// with the plug-ins loaded from Plugins/*.icp.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args.Length > 0 ? args[0] : null));
        }
    }
}
