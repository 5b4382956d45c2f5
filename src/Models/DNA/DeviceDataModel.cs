using System.Collections.Generic;

namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// The device's data that the healthcheck record carries.
    /// </summary>
    public class DeviceDataModel
    {
        public string DeviceID { get; set; }
        public string DeviceInstanceID { get; set; }
        public string DeviceName { get; set; }
        public string PNPClass { get; set; }
        public string Manufacturer { get; set; }
        public string Status { get; set; }
        public string ErrorDescription { get; set; }
        public string DUID { get; set; }
        public IDictionary<string, string> Properties { get; set; }
    }

    /// <summary>
    /// A notification sent to the back end.
    /// </summary>
    public class MessageNotify
    {
        public string NotificationType { get; set; }
        public string MessageID { get; set; }
        public string DUID { get; set; }
    }
}
