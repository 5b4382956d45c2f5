/*
 * Declares string key constants for video device properties, each value being the constant's name
 * written in PascalCase.
 */
namespace IXVEVO.Vision.HW.Devices.Video
{
    public class PropertyKeys
    {
        public const string CURRENT_RESOLUTION = "CurrentResolution";
        public const string IS_MONITOR = "IsMonitor";
        public const string ACTIVE = "Active";

        public const string MANUFACTURER_NAME = "ManufacturerName";
        /// <summary>
        /// The value keeps the upper-case ID ending, unlike the other keys.
        /// </summary>
        public const string SERIAL_NUMBER_ID = "SerialNumberID";
        public const string USER_FRIENDLY_NAME = "UserFriendlyName";
    }
}
