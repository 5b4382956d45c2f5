namespace IXVEVO.Vision.HW.Devices.Video
{
    /// <summary>
    /// This class has the module Return Code.
    /// Range 16000 - 16999
    /// </summary>
    public static class RtnCDevVideo
    {
        /// <summary>
        /// This is the return code for Video Device libraries.
        /// </summary>
        public static int Code
        {
            get
            {
                // Base of this module's code range; callers add an offset, e.g. 16000 + 800000 =
                // 816000 for debug entry messages.
                return 16000;
            }
        }
    }
}
