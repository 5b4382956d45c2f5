/*
 * Holds a device's properties in one ItemProperties list of name and value pairs, filled from WMI
 * data, from dictionaries or from another item. Each named property reads and writes a single
 * entry of that list through a cached slot number. FindProperty trusts that slot only while the
 * entry there still has the name, and otherwise searches by name. The protected handlers keep the
 * latest event as ResultItem and pass it on through LogEventSender, which is how listeners hear
 * this item's results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Microsoft.Win32;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// A device found on the machine, with its properties as WMI gives them.
    /// </summary>
    public class DeviceItem : IDeviceItem
    {
        #region private fields
        /// <summary>
        /// Each _index field caches a property's slot in DeviceProperties; -1 means not yet looked up.
        /// </summary>
        private int deviceID_index = -1;
        private int deviceInstanceID_index = -1;
        private int deviceName_index = -1;
        private int pnpClass_index = -1;
        private int manufacturer_index = -1;
        private int status_index = -1;
        private int errorDescription_index = -1;
        private int duid_index = -1;
        #endregion

        #region Properties
        public IntPtr DevHandle { get; set; }
        public LogItem ResultItem { get; set; } = new LogItem();
        public ItemProperties DeviceProperties { get; set; } = new ItemProperties();
        /// <summary>
        /// The item's listeners hear its results through this sender.
        /// </summary>
        public LoggerEventSvc LogEventSender { get; set; } = new LoggerEventSvc();

        public string DeviceID
        {
            // Getters pass the cached slot but never update it, so until a setter runs each read
            // searches by name.
            get { return GetPropertyByIndex(deviceID_index, "DeviceID"); }
            set { deviceID_index = SetPropertyByIndex(deviceID_index, "DeviceID", value); }
        }

        public string DeviceInstanceID
        {
            // Stored under the name PNPDeviceID, not DeviceInstanceID.
            get { return GetPropertyByIndex(deviceInstanceID_index, "PNPDeviceID"); }
            set { deviceInstanceID_index = SetPropertyByIndex(deviceInstanceID_index, "PNPDeviceID", value); }
        }

        public string DeviceName
        {
            get { return GetPropertyByIndex(deviceName_index, "DeviceName"); }
            set { deviceName_index = SetPropertyByIndex(deviceName_index, "DeviceName", value); }
        }

        public string PNPClass
        {
            get { return GetPropertyByIndex(pnpClass_index, "PNPClass"); }
            set { pnpClass_index = SetPropertyByIndex(pnpClass_index, "PNPClass", value); }
        }

        public string Manufacturer
        {
            get { return GetPropertyByIndex(manufacturer_index, "Manufacturer"); }
            set { manufacturer_index = SetPropertyByIndex(manufacturer_index, "Manufacturer", value); }
        }

        public string Status
        {
            get { return GetPropertyByIndex(status_index, "Status"); }
            set { status_index = SetPropertyByIndex(status_index, "Status", value); }
        }

        public string ErrorDescription
        {
            get { return GetPropertyByIndex(errorDescription_index, "ErrorDescription"); }
            set { errorDescription_index = SetPropertyByIndex(errorDescription_index, "ErrorDescription", value); }
        }

        public string DUID
        {
            get { return GetPropertyByIndex(duid_index, "DUID"); }
            set { duid_index = SetPropertyByIndex(duid_index, "DUID", value); }
        }
        #endregion

        #region property bag access
        /// <summary>
        /// The value in the cached slot when it still holds that name, else by name; "" when absent.
        /// </summary>
        public string GetPropertyByIndex(int index, string name)
        {
            return ItemProperties.AsText(FindProperty(index, name)?.Value);
        }

        /// <summary>
        /// Writes the value in the cached slot when it still holds that name, else by name, and
        /// returns the slot.
        /// </summary>
        public int SetPropertyByIndex(int index, string name, string value)
        {
            // The caller must store the returned slot back, as the property setters do.
            return StoreProperty(index, name, value);
        }

        public string[] GetPropertyArrayByIndex(int index, string name)
        {
            // No entry, or a value that is not a string array, gives an empty array.
            return FindProperty(index, name)?.Value as string[] ?? new string[0];
        }

        public int SetPropertyArrayByIndex(int index, string name, string[] value)
        {
            return StoreProperty(index, name, value);
        }

        private PropertyItem FindProperty(int index, string name)
        {
            // The slot is trusted only while it holds that name; after Copy or Clear replaces the
            // list, or the list changes order, the search by name takes over.
            if (index >= 0 && index < DeviceProperties.Count && DeviceProperties[index].Name == name)
            {
                return DeviceProperties[index];
            }
            // With duplicate names the first entry wins.
            return DeviceProperties.Find(item => item.Name == name);
        }

        private int StoreProperty(int index, string name, object value)
        {
            PropertyItem found = FindProperty(index, name);
            if (found == null)
            {
                // A missing name is appended, so its slot is the last index.
                DeviceProperties.Add(new PropertyItem(name, value));
                return DeviceProperties.Count - 1;
            }
            found.Value = value;
            // The slot where the entry was found, which may differ from the cached one passed in.
            return DeviceProperties.IndexOf(found);
        }

        public bool PropertyExists(string name)
        {
            // Names must match exactly, case included.
            return DeviceProperties.Exists(item => item.Name == name);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Copies the properties and the device handle; false when given nothing.
        /// </summary>
        public bool Copy(IDeviceItem inComing)
        {
            if (inComing == null)
            {
                // Given nothing, the item is left unchanged.
                return false;
            }
            // A fresh list, so adding or removing entries on one item later does not touch the
            // other; ResultItem and LogEventSender are not copied.
            DeviceProperties = new ItemProperties();
            DeviceProperties.AddRange(inComing.DeviceProperties.Select(item => new PropertyItem(item.Name, item.Value)));
            DevHandle = inComing.DevHandle;
            return true;
        }

        public void Clear()
        {
            // Listeners on LogEventSender stay attached; the cached slots are not reset, but
            // FindProperty's name check covers them.
            DeviceProperties = new ItemProperties();
            DevHandle = IntPtr.Zero;
            ResultItem = new LogItem();
        }

        public void ParseAndFillFromCIMData(ItemProperties inComing)
        {
            // Nothing is removed here; each incoming item goes through UpdateOrAdd.
            foreach (PropertyItem item in inComing)
            {
                DeviceProperties.UpdateOrAdd(new PropertyItem(item.Name, item.Value));
            }
        }

        public void ParseAndFillFromDictionaryData(IDictionary<string, string> inComingDictionary)
        {
            foreach (KeyValuePair<string, string> pair in inComingDictionary)
            {
                DeviceProperties.UpdateOrAdd(new PropertyItem(pair.Key, pair.Value));
            }
        }

        public IDictionary<string, string> ReturnDataAsDictionary()
        {
            var result = new Dictionary<string, string>();
            foreach (PropertyItem item in DeviceProperties)
            {
                // The indexer overwrites, so of entries with the same name the last one's text is
                // kept.
                result[item.Name] = ItemProperties.AsText(item.Value);
            }
            return result;
        }

        /// <summary>
        /// Re-reads this device's Win32_PnPEntity instance through WMI into the properties.
        /// </summary>
        public void GetDeviceProperties()
        {
            // Scans every Win32_PnPEntity and merges each one whose DeviceID equals this item's,
            // so each call costs a full WMI query.
            foreach (ManagementObject device in new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity").Get())
            {
                if (Convert.ToString(device["DeviceID"]) == DeviceID)
                {
                    ParseAndFillFromCIMData(new ItemProperties(device));
                }
            }
        }

        /// <summary>
        /// A value under HKLM\SYSTEM\CurrentControlSet\Enum\DeviceInstanceID, null when absent.
        /// </summary>
        public object GetDeviceInstanceIDPathRegistryValue(string name)
        {
            // OpenSubKey gives null when the key is missing, which key?. turns into a null result;
            // the key is closed on leaving.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + DeviceInstanceID))
            {
                return key?.GetValue(name);
            }
        }

        public DeviceDataModel ConvertToJsonModel()
        {
            // The named fields are read through their getters, and Properties repeats every entry
            // as text, those fields included.
            return new DeviceDataModel
            {
                DeviceID = DeviceID,
                DeviceInstanceID = DeviceInstanceID,
                DeviceName = DeviceName,
                PNPClass = PNPClass,
                Manufacturer = Manufacturer,
                Status = Status,
                ErrorDescription = ErrorDescription,
                DUID = DUID,
                Properties = ReturnDataAsDictionary()
            };
        }
        #endregion

        #region log event handlers
        /// <summary>
        /// The event's LogItem becomes the result, and the event is passed on to this item's listeners.
        /// </summary>
        protected void OnNotify(object sender, LoggerEventArgs e)
        {
            // Any severity replaces ResultItem, so it holds the most recent event whatever its
            // kind.
            ResultItem = e.Item;
            LogEventSender.OnNotify(e);
        }

        protected void OnError(object sender, LoggerEventArgs e)
        {
            ResultItem = e.Item;
            LogEventSender.OnError(e);
        }

        protected void OnWarning(object sender, LoggerEventArgs e)
        {
            ResultItem = e.Item;
            LogEventSender.OnWarning(e);
        }
        #endregion
    }
}
