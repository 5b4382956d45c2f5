using System.Runtime.InteropServices;

namespace IXVEVO.Vision.HW.Cntrl.Video
{
    /// <summary>
    /// A rectangle on the desktop, as Win32 RECT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    /// <summary>
    /// A display size in pixels.
    /// </summary>
    public struct RESOLUTION
    {
        public int width;
        public int height;
    }

    /// <summary>
    /// The display fields of Win32 DEVMODE that the controller reads and writes.
    /// </summary>
    public struct DEVMODESmall
    {
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFrequency;
    }
}
