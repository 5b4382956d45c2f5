namespace IXVEVO.Vision.HW.Devices.Video
{
    using IXVEVO.Vision.Utils.Logging;

    /// <summary>
    /// Single shared instance per process, created when the type is first used; callers reach it
    /// only through GetInstance.
    /// </summary>
    internal class DeviceVideoData
    {
        static DeviceVideoData moduleData = new DeviceVideoData();

        private DeviceVideoData()
        {
            LogOut = new LoggerEngine("IXVEVO.Vision.HW.Devices.Video.DeviceVideoData");
        }

        /// <summary>
        /// This method gets the instance to  data for this module, since the constructor of this class is private.
        /// </summary>
        internal static DeviceVideoData GetInstance()
        {
            return moduleData;
        }

        #region private property
        private ILogger LogOut;
        #endregion
    }
}
