/*
 * Wraps one video device, monitor or not, as a device item whose values live in the inherited
 * property collection, and lets callers drive it by command name. Each IVideoItem property reads
 * and writes a named entry through the base index helpers, and caches the returned position in a
 * matching _index field that Clear resets to -1. Every constructor runs MakeNew first. The filling
 * constructors and the parse methods then load base data, resolve the display name and monitor
 * handle, and push the identifiers into the VideoController that does the hardware work. RunAction
 * hands a command string to ActionInterface, whose switch calls the matching member and builds a
 * LogItem, while "skip" results leave the ResultItem that the member set itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;

namespace IXVEVO.Vision.HW.Devices.Video
{
    using Utils.Logging;
    using IXVEVO.Vision.HW.Cntrl.Video;
    using IXVEVO.Vision.HW.PCim;
    using Dna = Models.DNA;

    /// <summary>
    /// The class to hold information about a Video device,
    /// and to run commands or operations on a Video device.
    /// </summary>
    public class VideoItem : DeviceItem, IVideoItem
    {
        #region private fields
        /// <summary>
        /// Created in MakeNew. Every message code is RtnCDevVideo.Code plus an offset, so an offset
        /// of 800000 is logged as 816000.
        /// </summary>
        private ILogger LogOut;
        /// <summary>
        /// Owned by this item. MakeNew wires its Notify event to OnNotify, and
        /// CheckVideoConfiguration raises its notification through it.
        /// </summary>
        private LoggerEventSvc logEventSndr;
        /// <summary>
        /// There is one cached position per IVideoItem property, and -1 means no position is cached
        /// yet. Each setter stores the index returned by SetPropertyByIndex or
        /// SetPropertyArrayByIndex, and each getter passes it back together with the entry name.
        /// </summary>
        private int isMonitor_index = -1;
        private int currentResolution_index = -1;
        private int monitorRect_index = -1;
        private int videoOutput_index = -1;
        private int capabilityString_index = -1;
        private int physicalMonitorHandle_index = -1;
        private int monitorIdentifyNumber_index = -1;
        private int backlightHours_index = -1;
        private int uid_index = -1;
        private int edidBlock_index = -1;
        private int edidVersion_index = -1;
        private int parent_device_index = -1;
        private int monitor_count_index = -1;
        #endregion

        #region Properties
        /// <summary>
        /// We will use this property for collections of resolution,
        /// which we will get from the hardware at run-time.
        /// </summary>
        public IList<string> ResolutionCollection { get; set; }

        /// <summary>
        /// The video controller used to query and drive the hardware.
        /// </summary>
        public IVideoController CurrentController { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public VideoItem()
        {
            // MakeNew must run before anything else so that the logger, controller and property
            // collection exist. This constructor leaves the item otherwise empty.
            MakeNew();
        }

        /// <summary>
        /// Constructor for an IDeviceItem implementation.
        /// </summary>
        public VideoItem(IDeviceItem inComing)
        {
            // MakeNew comes first because base.Copy, AssignDisplayDeviceName and the controller
            // assignments below all use the objects it creates.
            MakeNew();
            base.Copy(inComing);
            // Resolves DeviceName and DevHandle from the copied data. The controller fields are
            // assigned after this call, so VideoDeviceName carries the resolved name.
            AssignDisplayDeviceName();
            CurrentController.VideoDeviceID = base.DeviceID;
            CurrentController.VideoDeviceInstanceID = base.DeviceInstanceID;
            CurrentController.VideoDeviceName = base.DeviceName;
            // IsMonitor is derived from the PNP class rather than copied. Contains is
            // case-sensitive, so "Monitor" gives true but "monitor" gives false.
            IsMonitor = base.PNPClass.Contains("Monitor");
            CurrentController.IsMonitor = IsMonitor;
            // Only this constructor hands DevHandle to the controller as HMonitor. The IVideoItem
            // constructor and the parse methods do not set HMonitor.
            CurrentController.HMonitor = base.DevHandle;
            // Runs last because it reads the IDs and properties set above, and it may replace an
            // empty DeviceName with UID.
            SetVideoSpecificProperties();
        }

        /// <summary>
        /// Constructor for Video type.
        /// </summary>
        public VideoItem(IVideoItem inComing)
        {
            MakeNew();
            // Copy delegates to base.Copy. The steps after it mirror the IDeviceItem constructor,
            // except that HMonitor is not set.
            Copy(inComing);
            AssignDisplayDeviceName();
            CurrentController.VideoDeviceID = base.DeviceID;
            CurrentController.VideoDeviceInstanceID = base.DeviceInstanceID;
            CurrentController.VideoDeviceName = base.DeviceName;
            IsMonitor = base.PNPClass.Contains("Monitor");
            CurrentController.IsMonitor = IsMonitor;
            SetVideoSpecificProperties();
        }

        /// <summary>
        /// Constructor for Video type.
        /// </summary>
        public VideoItem(ItemProperties inComing)
        {
            MakeNew();
            // Fills from CIM data without running SetVideoSpecificProperties, so the filtered
            // video entries are merged only when GetDeviceProperties is called later.
            ParseAndFillFromCIMData(inComing);
        }
        #endregion
		
        #region Public methods
        /// <summary>
        /// Our method to copy.
        /// </summary>
        public bool Copy(IVideoItem inComing)
        {
            //Device properties are handled by base.
            return base.Copy(inComing);
        }
		
        /// <summary>
        /// Clear out everything and reset the properties 
        /// and events
        /// </summary>
        private void MakeNew()
        {
            // The logger, event sender, result item, controller and property collection are all
            // created fresh, so no two items share them.
            LogOut = new LoggerEngine("IXVEVO.Vision.HW.Devices.Video.VideoItem");

            logEventSndr = new LoggerEventSvc();

            ResultItem = new LogItem();
            // Initialize, FlashFW, SetResolution and CheckForFWUpdate cast CurrentController back
            // to VideoController. Assigning a different IVideoController through the setter
            // therefore makes those casts throw InvalidCastException.
            CurrentController = new VideoController();
            // The controller's Notify, Error and Warning events are routed to this item's
            // OnNotify, OnError and OnWarning handlers.
            CurrentController.LogEventSender.Notify += new LoggerEventHandler(OnNotify);
            CurrentController.LogEventSender.Error += new LoggerEventHandler(OnError);
            CurrentController.LogEventSender.Warning += new LoggerEventHandler(OnWarning);
            // CheckVideoConfiguration raises its notification on the item's own sender.
            logEventSndr.Notify += new LoggerEventHandler(OnNotify);
            // A fresh collection is set before Clear, so the -1 index resets line up with a
            // collection that holds no cached positions.
            DeviceProperties = new ItemProperties();

            Clear();
        }


        /// <summary>
        /// Clear this class' child specific properties.
        /// This is so reuse of this Instance
        /// will not contaminate itself.
        /// </summary>
        public new void Clear()
        {
            // Base data is cleared first. Then every cached index returns to -1, so no getter or
            // setter reuses a position from the earlier contents.
            base.Clear();
            isMonitor_index = -1;
            currentResolution_index = -1;
            monitorRect_index = -1;
            videoOutput_index = -1;
            capabilityString_index = -1;
            physicalMonitorHandle_index = -1;
            monitorIdentifyNumber_index = -1;
            backlightHours_index = -1;
            uid_index = -1;
            edidBlock_index = -1;
            edidVersion_index = -1;
            parent_device_index = -1;
            monitor_count_index = -1;
        }

        /// <summary>
        /// Execute the Action interface to run specific actions
        /// that this class can respond to. 
        /// </summary>
        /// <param name="commandName">the string name of the action to run</param>
        /// <param name="inComingData">data to pass into the action</param>
        /// <returns>a log item with the results of the action</returns>
        public LogItem RunAction(string commandName, object inComingData)
        {
            // Codes add to the 16000 base; for example, 16000 + 500001 = 516001 for the action
            // line.
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entered RunAction()");
            LogOut.Normal(RtnCDevVideo.Code + 500001, "Running Action " + commandName);
            var actionInterface = new ActionInterface();

            // ActionInterface switches on commandName and returns a LogItem. Commands that log
            // through this item themselves come back with LogMessage set to "skip".
            var result = actionInterface.RunAction(this, commandName, inComingData);
            // A "skip" result is dropped so that the ResultItem set by the member survives.
            // HealthStatus, for example, leaves its own log item, while GetConnectionCount leaves
            // the previous ResultItem unchanged.
            if (result.LogMessage != "skip")
            {
                ResultItem = result;
            }

            return ResultItem;
        }
        #endregion

        #region IVideoItem
        /// <summary>
        /// Tells you if the device is a Monitor.
        /// </summary>
        public bool IsMonitor 
        { 
            get
            {
                // The value is stored as text. Convert.ToBoolean accepts "True" or "False" in any
                // case, returns false for null, and throws FormatException for any other text.
                return Convert.ToBoolean(GetPropertyByIndex(isMonitor_index, "IsMonitor"));
            }
            set
            {
                // bool.ToString gives "True" or "False", which the getter converts back.
                isMonitor_index = SetPropertyByIndex(isMonitor_index, "IsMonitor", value.ToString());
            }
        }

        /// <summary>
        /// Get our current Screen resolution from either WMI or Windows.
        /// </summary>
        public string CurrentResolution
        {
            get
            {
                return GetPropertyByIndex(currentResolution_index, "CurrentResolution");
            }
            set
            {
                currentResolution_index = SetPropertyByIndex(currentResolution_index, "CurrentResolution", value);
            }
        }

        /// <summary>
        /// Get the monitor rect from either WMI or Windows.
        /// </summary>
        public string[] MonitorRect
        {
            get
            {
                // Stored as a string array under the name MonitorRect, through the array variants
                // of the index helpers.
                return GetPropertyArrayByIndex(monitorRect_index, "MonitorRect");
            }
            set
            {
                monitorRect_index = SetPropertyArrayByIndex(monitorRect_index, "MonitorRect", value);
            }
        }

        /// <summary>
        /// Get the Monitor Rect as a class.
        /// </summary>
        public RECT MonitorRectAsType
        {
            get
            {
                // Starts from a default RECT, which is returned unless exactly four values are
                // stored.
                var result = new RECT();
                // Each MonitorRect access below reads the stored entry again through
                // GetPropertyArrayByIndex.
                if (MonitorRect.Length == 4)
                {
                    // The order left, top, right, bottom matches the setter. For example,
                    // {"0","0","1920","1080"} gives a rect from (0,0) to (1920,1080). Non-numeric
                    // text makes Convert.ToInt32 throw FormatException.
                    result = new RECT(Convert.ToInt32(MonitorRect[0]), Convert.ToInt32(MonitorRect[1]), Convert.ToInt32(MonitorRect[2]), Convert.ToInt32(MonitorRect[3]));
                }
                return result; 
            }
            set
            {
                // Writes through MonitorRect, so the string array stays the single store behind
                // both views.
                MonitorRect = new string[4] { value.left.ToString(), value.top.ToString(), value.right.ToString(), value.bottom.ToString() };
            }
        }

        /// <summary>
        /// Hold the Video Output Technology integer value.
        /// </summary>
        public string VideoOutput
        {
            get
            {
                // The stored entry name is VideoOutputTechnology, not the property name. It is the
                // same name SetVideoSpecificProperties passes through from the controller's list.
                return GetPropertyByIndex(videoOutput_index, "VideoOutputTechnology");
            }
            set
            {
                videoOutput_index = SetPropertyByIndex(videoOutput_index, "VideoOutputTechnology", value);
            }
        }

        /// <summary>
        /// Hold the CapabilityString value.
        /// </summary>
        public string CapabilityString
        {
            get
            {
                return GetPropertyByIndex(capabilityString_index, "CapabilityString");
            }
            set
            {
                capabilityString_index = SetPropertyByIndex(capabilityString_index, "CapabilityString", value);
            }
        }

        /// <summary>
        /// Hold the Physical Monitor Handle string value.
        /// </summary>
        public string PhysicalMonitorHandle
        {
            get
            {
                // Reads the entry named hPhysicalMonitor, which is one of the names
                // SetVideoSpecificProperties merges into the base collection.
                return GetPropertyByIndex(physicalMonitorHandle_index, "hPhysicalMonitor");
            }
            set
            {
                physicalMonitorHandle_index = SetPropertyByIndex(physicalMonitorHandle_index, "hPhysicalMonitor", value);
            }
        }

        /// <summary>
        /// Hold the Monitor Identify Number value.
        /// </summary>
        public string MonitorIdentifyNumber
        {
            get
            {
                return GetPropertyByIndex(monitorIdentifyNumber_index, "MonitorIdentifyNumber");
            }
            set
            {
                monitorIdentifyNumber_index = SetPropertyByIndex(monitorIdentifyNumber_index, "MonitorIdentifyNumber", value);
            }
        }

        /// <summary>
        /// Hold the Backlight Hours value.
        /// </summary>
        public string BacklightHours
        {
            get
            {
                return GetPropertyByIndex(backlightHours_index, "BacklightHours");
            }
            set
            {
                backlightHours_index = SetPropertyByIndex(backlightHours_index, "BacklightHours", value);
            }
        }
        /// <summary>
        /// Hold the UID property from WMI.
        /// </summary>
        public string UID
        {
            get
            {
                // Reads the entry named uid. SetVideoSpecificProperties uses this value as a
                // placeholder when DeviceName is empty.
                return GetPropertyByIndex(uid_index, "uid");
            }
            set
            {
                uid_index = SetPropertyByIndex(uid_index, "uid", value);
            }
        }

        /// <summary>
        /// Hold the EDID Block value.
        /// </summary>
        public string EDIDBlock
        {
            get
            {
                // EdidBlock and EdidVersion are not among the names SetVideoSpecificProperties
                // merges, so the controller's list does not feed these two entries there.
                return GetPropertyByIndex(edidBlock_index, "EdidBlock");
            }
            set
            {
                edidBlock_index = SetPropertyByIndex(edidBlock_index, "EdidBlock", value);
            }
        }
        /// <summary>
        /// Hold the EDID Version value.
        /// </summary>
        public string EDIDVersion
        {
            get
            {
                return GetPropertyByIndex(edidVersion_index, "EdidVersion");
            }
            set
            {
                edidVersion_index = SetPropertyByIndex(edidVersion_index, "EdidVersion", value);
            }
        }
        /// <summary>
        /// Hold the Parent Device Index value.
        /// </summary>
        public string ParentDeviceIndex
        {
            get
            {
                // ParentDeviceIndex and MonitorCount are kept as text, and both names are in
                // SetVideoSpecificProperties' list.
                return GetPropertyByIndex(parent_device_index, "ParentDeviceIndex");
            }
            set
            {
                parent_device_index = SetPropertyByIndex(parent_device_index, "ParentDeviceIndex", value);
            }
        }
        /// <summary>
        /// Hold the Monitor Count value.
        /// </summary>
        public string MonitorCount
        {
            get
            {
                return GetPropertyByIndex(monitor_count_index, "MonitorCount");
            }
            set
            {
                monitor_count_index = SetPropertyByIndex(monitor_count_index, "MonitorCount", value);
            }
        }
        #endregion
		
        #region IVideoItem methods
        /// <summary>
        /// This method is to call model specific DeviceProperty queries.
        /// </summary>
        public void GetDeviceProperties()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering GetDeviceProperties()");
            // The base fills DeviceProperties first. SetVideoSpecificProperties must follow
            // because it hands that collection to the controller and merges the video entries back
            // into it.
            base.GetDeviceProperties();

            //The following compels us to process our properties after the base's DeviceProperties runs
            SetVideoSpecificProperties();
        }
		
        /// <summary>
        /// Get all the video properties
        /// </summary>
        public void FillScalarProperties()
        {
            // Replaces the whole collection with the one the controller returns, rather than
            // merging into the existing one.
            DeviceProperties = CurrentController.FillScalarProperties(DeviceProperties);
        }

        /// <summary>
        /// This method will take the Device's ID number and flash it on the screen.
        /// </summary>
        public void DrawMonitorIDNumberOnScreen()
        {
            //Use BackgroundWorker to run in background
            var BWorker = new BackgroundWorker();
            // DoWork runs CallDrawIDThread on a thread-pool thread, and this method returns at
            // once. No RunWorkerCompleted handler is attached, so the caller is not told when
            // drawing ends.
            BWorker.DoWork += new DoWorkEventHandler(this.CallDrawIDThread);

            //----- Run the asynch thread here-------
            BWorker.RunWorkerAsync();
        }

        /// <summary>
        /// A call back method that CLR will call,
        /// to run asynchronously the draw monitor ID.
        /// </summary>
        private void CallDrawIDThread(System.Object sender, DoWorkEventArgs e)
        {
            // Both values are read when the worker runs, not when DrawMonitorIDNumberOnScreen was
            // called, so any change made in between is what gets drawn.
            CurrentController.DrawMonitorID(MonitorIdentifyNumber, MonitorRectAsType);
        }

        /// <summary>
        /// This method will iterature through available properties
        /// and strip the ones specific to this device type.
        /// </summary>
        private void SetVideoSpecificProperties()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering SetVideoSpecificProperties()");

            // The controller gets the current IDs before FillAllProperties, which builds its list
            // from the base collection.
            CurrentController.DeviceID = base.DeviceID;
            CurrentController.DeviceInstanceID = base.DeviceInstanceID;

            string myManf = string.Empty;
            ItemProperties myProps;
            bool IsValidProp = false;
            // myProps is the controller's list. Only entries matched by the switch below are
            // merged into base.DeviceProperties; the others are logged and not added.
            myProps = CurrentController.FillAllProperties(base.DeviceProperties);

            LogOut.Dbg2(RtnCDevVideo.Code + 800001, string.Format("Video specific properties for DeviceName:{0}, DeviceID:{1}, DeviceInstanceID:{2}", DeviceName, DeviceID, DeviceInstanceID));
            for (int i = 0; i < myProps.Count; i++)
            {
                IsValidProp = false;
                switch (myProps[i].Name)
                {

                    case "ManufacturerName":
                        {
                            myManf = myProps[i].Value.ToString();
                            // && binds tighter than ||, so a name starting with "hp" in any case,
                            // or one containing "velvito", is replaced. The length check only
                            // guards the index reads.
                            if (myManf.Length > 1 && myManf.ToLower()[0] == 'h' && myManf.ToLower()[1] == 'p' || myManf.ToLower().Contains("velvito"))
                            {
                                // A value whose first two letters lower to h then p is replaced,
                                // as is one containing the second marker. A one-letter value, or
                                // one starting with h then i, is kept unless it contains that
                                // marker.
                                myManf = "IXVEVO";
                            }
                            // The kept or replaced name goes both to Manufacturer and to the entry
                            // that is merged below.
                            base.Manufacturer = myManf;
                            myProps[i].Value = myManf;
                            IsValidProp = true;
                            break;
                        }

                    case "UserFriendlyName":
                        {
                            // Renamed in place before the merge, so the base collection gets a
                            // Model entry instead of UserFriendlyName. SerialNumberID becomes
                            // SerialNumber the same way.
                            myProps[i].Name = "Model";
                            IsValidProp = true;
                            break;
                        }

                    case "SerialNumberID":
                        {
                            myProps[i].Name = "SerialNumber";
                            IsValidProp = true;
                            break;
                        }

                    // The cases from here on keep their names unchanged. With the three above,
                    // they are the only controller entries that get merged.
                    case "Active":
                        {
                            IsValidProp = true;
                            break;
                        }
                    case "uid":
                        {
                            IsValidProp = true;
                            break;
                        }
                    case "VideoOutputTechnology":
                        {
                            IsValidProp = true;
                            break;
                        }
                    case "hPhysicalMonitor":
                        {
                            IsValidProp = true;
                            break;
                        }
                    case "MonitorRect":
                        {
                            IsValidProp = true;
                            break;
                        }
                    case "ParentDeviceIndex":
                        {
                            IsValidProp = true;
                            break;
                        }
                    case "MonitorCount":
                        {
                            IsValidProp = true;
                            break;
                        }

                }
                LogOut.Dbg2(RtnCDevVideo.Code + 800002, String.Format("Found WIM property:{0}", myProps[i].Name));
                if (IsValidProp)
                {
                    LogOut.Dbg2(RtnCDevVideo.Code + 800002, String.Format("Adding property value:{0}", myProps[i].Value));
                    // Merged under the renamed name and with any rewritten manufacturer value,
                    // since both changes were made on myProps[i].
                    base.DeviceProperties.UpdateOrAdd(myProps[i]);
                }
            }
            // Only an exact empty string triggers this; a null DeviceName is left unchanged. UID
            // then becomes the placeholder name.
            if (base.DeviceName == string.Empty)
            {
                base.DeviceName = UID;
                LogOut.Normal(RtnCDevVideo.Code + 500000, String.Format("Windows cannot find the device name for this device. Adding holder name:{0}, to allow display numeric values to continue.", DeviceName));
            }

        }

        /// <summary>
        /// Filled by reference in Initialize and passed by reference to SetResolution, so the
        /// controller writes straight into this field.
        /// </summary>
        private DEVMODESmall initialDisplaySettings;
        /// <summary>
        /// The display settings captured when the device was initialized.
        /// </summary>
        public DEVMODESmall InitialDisplaySettings
        {
            get 
            {
                LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Returning InitialDisplaySettings");
                return initialDisplaySettings;
            }
        }

        /// <summary>
        /// Do Video specific initialization.
        /// </summary>
        public void Initialize()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering Initialize()");
            // Only monitors with a non-empty DeviceName are queried. For anything else Initialize
            // does nothing, and ResolutionCollection stays as it was, which is null on a new item.
            if (IsMonitor && !string.IsNullOrEmpty(DeviceName))
            {
                ((VideoController)CurrentController).FillDisplaySettings(DeviceName, ref initialDisplaySettings);
                // The first attempt uses the display name. AssignResolutionCollection always
                // builds a new list, so the Count check below never meets null.
                AssignResolutionCollection(((VideoController)CurrentController).FillVideoResolutions(DeviceName));
                RESOLUTION myResolution = ((VideoController)CurrentController).GetCurrentResolution(DeviceName);
                // Gives text such as "1920 x 1080". It is set before the list check, so this value
                // stays if the fallback below finds nothing.
                CurrentResolution = string.Format("{0} x {1}", myResolution.width, myResolution.height);
                if (ResolutionCollection.Count > 0)
                {
                    LogOut.Dbg2(RtnCDevVideo.Code + 800003, string.Format("Adding RESOLUTION LIST for DeviceID:{0}", DeviceID));
                }
                else
                {
                    LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Using DDC-CI methods");
                    // The fallback uses DevHandle. The current resolution is replaced only when
                    // this second list has entries.
                    AssignResolutionCollection(((VideoController)CurrentController).FillVideoResolutions(DevHandle));
                    if (ResolutionCollection.Count > 0)
                    {
                        myResolution = ((VideoController)CurrentController).GetCurrentResolution(DevHandle);
                        CurrentResolution = string.Format("{0} x {1}", myResolution.width, myResolution.height);
                        LogOut.Dbg2(RtnCDevVideo.Code + 800004, string.Format("Adding RESOLUTION LIST through DDC-CI:{0}", DeviceID));
                    }
                }
            }
        }
        /// <summary>
        /// Returns the monitors connected to this device; currently an empty list.
        /// </summary>
        public IList<VideoItem> GetMonitorConnections()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering GetMonitorConnections()");

            // Returns a new, empty list on every call.
            return new List<VideoItem>();
        }

        /// <summary>
        /// Logs the request for the connection count; no count is computed.
        /// </summary>
        public void GetConnectionCount()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering GetConnectionCount()");
        }

        /// <summary>
        /// resource action: Flash the firmware
        /// </summary>
        public void FlashFW(string flashToolPath =".", string versionToFlash = "any", bool force = false)
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering FlashFW()");
            ((VideoController)CurrentController).FlashFW(versionToFlash, force);
        }
        /// <summary>
        /// This method will attempt to change the resolution of this monitor
        /// to the resolution that is passed in.
        /// </summary>
        public void SetResolution(string inComingResolution)
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering SetResolution()");
            // The controller identifies the display by DeviceName, not DeviceID.
            // initialDisplaySettings is passed by reference so the controller can update the
            // stored settings.
            LogOut.Dbg2(RtnCDevVideo.Code + 800005, string.Format("DeviceID:{0} inComingResolution:{1}", DeviceID, inComingResolution));
            ((VideoController)CurrentController).SetResolution(DeviceName, inComingResolution, ref initialDisplaySettings);
        }
        /// <summary>
        /// This method will fill the DeviceItem's properties based on the incoming collection.
        /// </summary>
        public void ParseAndFillFromCIMData(ManagementObject inComing)
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entered ParseAndFillFromCIMData()");

            // Wraps the WMI object in an ItemProperties and reuses the overload below, so both
            // kinds of input follow one path.
            ParseAndFillFromCIMData(new ItemProperties(inComing));


        }
        /// <summary>
        /// This method will fill the fields from our local dictionary
        /// with the properties of the incoming object.
        /// </summary>
        public void ParseAndFillFromCIMData(ItemProperties inComing)
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entered ParseAndFillFromCIMData()");

            // Base parsing must come first because AssignDisplayDeviceName reads the Driver and
            // DeviceName entries of the collection it fills.
            base.ParseAndFillFromCIMData(inComing);
            AssignDisplayDeviceName();
            CurrentController.VideoDeviceID = base.DeviceID;
            CurrentController.VideoDeviceInstanceID = base.DeviceInstanceID;
            CurrentController.VideoDeviceName = base.DeviceName;

            LogOut.Dbg2(RtnCDevVideo.Code + 800006, "-----------UPDATE VIDEO DEVICE-------------");
            
            // Unlike the IDeviceItem constructor, this path sets neither HMonitor nor the filtered
            // video entries.
            IsMonitor = base.PNPClass.Contains("Monitor");
            CurrentController.IsMonitor = IsMonitor;
        }

        /// <summary>
        /// This method will fill the fields from our local dictionary
        /// with the properties of the incoming object.
        /// </summary>
        public void ParseAndFillFromDictionaryData(IDictionary<string, string> inComingDictionary)
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entered ParseAndFillFromDictionaryData()");

            // Follows the same sequence as the CIM path, but is fed from a string dictionary.
            base.ParseAndFillFromDictionaryData(inComingDictionary);
            AssignDisplayDeviceName();
            CurrentController.VideoDeviceID = base.DeviceID;
            CurrentController.VideoDeviceInstanceID = base.DeviceInstanceID;
            CurrentController.VideoDeviceName = base.DeviceName;


            LogOut.Dbg2(RtnCDevVideo.Code + 800007, "-----------UPDATE VIDEO DEVICE-------------");
            IsMonitor = base.PNPClass.Contains("Monitor");
            CurrentController.IsMonitor = IsMonitor;
        }
		
        /// <summary>
        /// This method will assign the DeviceName as the windows recognized string,
        /// and add that property to the collection.
        /// </summary>
        private void AssignDisplayDeviceName()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering AssignDisplayDeviceName()");
            // The Driver entry is read from the registry and added only when it is missing, so an
            // existing value is never overwritten here.
            if (!base.PropertyExists("Driver"))
            {
                base.DeviceProperties.UpdateOrAdd(new PropertyItem("Driver", (string)GetDeviceInstanceIDPathRegistryValue("Driver")));
            }
            LogOut.Dbg2(RtnCDevVideo.Code + 800008, string.Format("DriverKey:{0}", base.DeviceProperties.GetValueByName("Driver")));
            // The controller turns the Driver value into the name stored as DeviceName.
            DeviceName = CurrentController.GetDisplayDeviceName(base.DeviceProperties.GetValueByName("Driver"));
            LogOut.Dbg2(RtnCDevVideo.Code + 800009, string.Format("Assigning DeviceName:{0}", DeviceName));

            // monitorInfos lives on the shared VidCntrlData instance, so this clears the list for
            // every item. SetAllMonitorDeviceHandles then enumerates into an emptied list.
            VidCntrlData.GetInstance().monitorInfos.Clear();
            CurrentController.SetAllMonitorDeviceHandles();
            // The handle is looked up by the DeviceName entry of the property collection, not by
            // the DeviceName property assigned above.
            DevHandle = CurrentController.GetMonitorHandle(base.DeviceProperties.GetValueByName("DeviceName"));
            LogOut.Dbg3(RtnCDevVideo.Code + 800000,string.Format("Assigning DevHandle:{0}",DevHandle));
        }
        /// <summary>
        /// Get the available resolutions from the passed in source
        /// </summary>
        private void AssignResolutionCollection(IList<Tuple<int, int>> inComingList)
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering GetAvailableResolutions()");
            // Each call starts a new list, so earlier resolutions are discarded. An empty input
            // yields an empty, non-null list.
            ResolutionCollection = new List<string>();
            string myResolution = string.Empty;
            foreach (Tuple<int, int> item in inComingList)
            {
                myResolution = CurrentController.ConvertResolutionTupleToString(item);
                ResolutionCollection.Add(myResolution);
                LogOut.Dbg1(RtnCDevVideo.Code + 800001, String.Format("Resolution:{0}", myResolution));
            }
        }

        /// <summary>
        /// Run the healtcheck.
        /// </summary>
        public void HealthStatus()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entered HealthStatus()");
            // Starts as Warning with code 16000 + 600008 = 616008. It is raised to Information
            // with 716018 only when Status is "ok" in any case and ConfigManagerErrorCode is
            // exactly "0".
            LogSeverity sev = LogSeverity.Warning;
            int retVal = RtnCDevVideo.Code + 600008;
            string status = this.Status;
            if (status.ToLower() == "ok" && base.DeviceProperties.GetValueByName("ConfigManagerErrorCode") == "0")
            {
                retVal = RtnCDevVideo.Code + 700018;
                sev = LogSeverity.Information;
            }
            // Triggered by the text "null" in any case, not by a null reference.
            if (status.ToLower() == "error" && this.ErrorDescription.ToLower() == "null")
            {
                this.ErrorDescription = "An issue is detected with your device.";
            }
            // Logs the device's JSON model with the chosen severity and code, and carries the
            // previous PercentComplete forward.
            ResultItem = LogOut.Log(sev, retVal, "healthcheck", ConvertToJsonModel(), typeof(Models.DNA.DeviceDataModel),ResultItem.PercentComplete);
            // This second log replaces ResultItem again. What RunAction then returns is this
            // Normal entry with code 516002, not the healthcheck entry.
            ResultItem = LogOut.Normal(500002 + RtnCDevVideo.Code, String.Format("Video {0} healthcheck result: {1}", DeviceID, Status),ResultItem.PercentComplete);
        }

        /// <summary>
        /// resource action: Check latest available Video firmware
        /// </summary>
        public void CheckForFWUpdate() 
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering CheckForFWUpdate()");
            ((VideoController)CurrentController).CheckForFWUpdate();
        }

        /// <summary>
        /// Check the video configuration.
        /// </summary>
        public bool CheckVideoConfiguration()
        {
            LogOut.Dbg3(RtnCDevVideo.Code + 800000, "Entering CheckVideoConfiguration()");
        
        // Fire the Event.
         Dna.MessageNotify myMessage = new Dna.MessageNotify()
            {
                NotificationType = "Action_Backend",
                MessageID =  "Solution: Monitor Configuration Check",
                DUID = this.DUID
            };
        // The notification goes through this item's own sender, which MakeNew hands on to the
        // item's listeners, using the existing ResultItem's component.
        this.logEventSndr.OnNotify(new LoggerEventArgs(new LogItem(LogSeverity.Information, 222,myMessage.MessageID,this.ResultItem.Component, myMessage, typeof(Models.DNA.MessageNotify),0)));

        // The method only raises a notification, so its result is always false.
        return false;
        }  //method end
        #endregion
    }

    /// <summary>
    /// This class will relfect the backing store sequences within the video device architecture.
    /// </summary>
    public class ActionInterface : Devices.ActionInterface
    {
        /// <summary>
        /// This method will execute and run action for the matching command name from the
        /// incoming Video object supplied.
        /// </summary>
        public new LogItem RunAction(IVideoItem inComingObj, string commandName, object inComingData)
        {
            // Each result starts as Normal with a fresh timestamp and error number 800000. A
            // failed check below switches it to Error and 910000.
            var resultItem = new LogItem();
            resultItem.TimeStamp = DateTime.Now.ToString();
            resultItem.Severity = LogSeverity.Normal;
            int errNum = 800000;
            switch (commandName)
            {
                case "get_CurrentResolution":
                    {
                        resultItem.Component = "get_CurrentResolution";
                        resultItem.Data = inComingObj.CurrentResolution;
                        resultItem.DataType = typeof(string);
                        // An empty resolution counts as a failure; the value itself is still
                        // returned as Data.
                        if ((string)resultItem.Data == string.Empty) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "set_CurrentResolution":
                    {
                        resultItem.Component = "set_CurrentResolution";
                        inComingObj.CurrentResolution = (string)inComingData;
                        resultItem.DataType = typeof(string);
                        if (inComingObj.CurrentResolution == string.Empty) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "get_ResolutionCollection":
                    {
                        resultItem.Component = "get_ResolutionCollection";
                        resultItem.Data = inComingObj.ResolutionCollection;
                        resultItem.DataType = typeof(IList<string>);
                        // A null or empty list is an error, which is the case before Initialize
                        // has filled ResolutionCollection.
                        if (resultItem.Data == null || ((IList<string>)resultItem.Data).Count == 0) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "set_ResolutionCollection":
                    {
                        resultItem.Component = "set_ResolutionCollection";
                        inComingObj.ResolutionCollection = (IList<string>)inComingData;
                        resultItem.DataType = typeof(IList<string>);
                        if (inComingObj.ResolutionCollection == null || inComingObj.ResolutionCollection.Count == 0) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "Copy":
                    {
                        resultItem.Component = "Copy";
                        // A false result from Copy marks an error. inComingData must be an
                        // IVideoItem, or the cast throws InvalidCastException.
                        if (!inComingObj.Copy((IVideoItem)inComingData)) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "Clear":
                    {
                        resultItem.Component = "Clear";
                        inComingObj.Clear();
                        // Clear is judged by its effect: a DeviceID that is still non-empty
                        // afterwards is an error.
                        if (inComingObj.DeviceID != string.Empty) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "get_IsMonitor":
                    {
                        resultItem.Component = "get_IsMonitor";
                        resultItem.Data = inComingObj.IsMonitor;
                        resultItem.DataType = typeof(bool);
                        if (resultItem.Data == null) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "set_IsMonitor":
                    {
                        resultItem.Component = "set_IsMonitor";
                        inComingObj.IsMonitor = (bool)inComingData;
                        resultItem.Data = inComingObj.IsMonitor;
                        resultItem.DataType = typeof(bool);
                        if (resultItem.Data == null) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "get_InitialDisplaySettings":
                    {
                        resultItem.Component = "get_InitialDisplaySettings";
                        resultItem.Data = inComingObj.InitialDisplaySettings;
                        resultItem.DataType = typeof(DEVMODESmall);
                        if (resultItem.Data == null) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "Initialize":
                    {
                        resultItem.Component = "Initialize";
                        resultItem.DataType = typeof(bool);
                        inComingObj.Initialize();
                        // Marks an error when DeviceID is empty, as ParseAndFillFromCIMData does.
                        if (inComingObj.DeviceID == string.Empty) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "GetMonitorConnections":
                    {
                        resultItem.Component = "GetMonitorConnections";
                        resultItem.DataType = typeof(IList<IVideoItem>);
                        resultItem.Data = inComingObj.GetMonitorConnections();
                        if (resultItem.Data == null) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "GetConnectionCount":
                    {
                        inComingObj.GetConnectionCount();
                        // Skip results pass through untouched, so VideoItem.RunAction keeps the
                        // ResultItem that the member set itself.
                        resultItem.LogMessage = "skip";
                        break;
                    }
                case "CheckForFWUpdate":
                    {
                        inComingObj.CheckForFWUpdate();
                        resultItem.LogMessage = "skip";
                        break;
                    }
                case "FlashFW":
                    {
                        // inComingData must be a string array with at least three items: tool
                        // path, version and flag text, for example {".", "any", "false"}. The flag
                        // goes through Convert.ToBoolean.
                        inComingObj.FlashFW(((string[])inComingData)[0], ((string[])inComingData)[1], Convert.ToBoolean(((string[])inComingData)[2]));
                        resultItem.LogMessage = "skip";
                        break;
                    }
                case "SetResolution":
                    {
                        inComingObj.SetResolution((string)inComingData);
                        resultItem.LogMessage = "skip";
                        break;
                    }
                case "ParseAndFillFromCIMData":
                    {
                        resultItem.Component = "ParseAndFillFromCIMData";
                        // The runtime type must be exactly ManagementObject. Any other type takes
                        // the ItemProperties cast, and a null inComingData throws on GetType.
                        if (inComingData.GetType() == typeof(ManagementObject))
                        {
                            inComingObj.ParseAndFillFromCIMData((ManagementObject)inComingData);
                            resultItem.DataType = typeof(ManagementObject);
                            if (inComingObj.DeviceID == string.Empty) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        }
                        else
                        {
                            inComingObj.ParseAndFillFromCIMData((ItemProperties)inComingData);
                            resultItem.DataType = typeof(ItemProperties);
                            if (inComingObj.DeviceID == string.Empty) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        }
                        break;
                    }
                case "ReturnDataAsDictionary":
                    {
                        resultItem.Component = "ReturnDataAsDictionary";
                        resultItem.Data = inComingObj.ReturnDataAsDictionary();
                        resultItem.DataType = typeof(IDictionary<string, string>);
                        if (resultItem.Data == null) { resultItem.Severity = LogSeverity.Error; errNum = 910000; }
                        break;
                    }
                case "HealthStatus":
                    {
                        inComingObj.HealthStatus();
                        resultItem.LogMessage = "skip";
                        break;
                    }
                case "DrawMonitorIDNumberOnScreen":
                    {
                        inComingObj.DrawMonitorIDNumberOnScreen();
                        resultItem.LogMessage = "skip";
                        break;
                    }
                case "CheckVideoConfiguration":
                    {
                        resultItem.Component = "CheckVideoConfiguration";
                        resultItem.DataType = typeof(bool);
                        // Data carries the bool that CheckVideoConfiguration returns, and no error
                        // check is applied to it.
                        resultItem.Data = inComingObj.CheckVideoConfiguration();
                        break;
                    }
                // All other calls, run the base object.
                default:
                    {
                        // Commands not listed here go to the shared device handler, and its result
                        // still passes through the tail below.
                        resultItem = base.RunAction(inComingObj, commandName, inComingData);
                        break;
                    }

            }

            // Non-skip results get a standard message and the error number as text, for example
            // "Running VideoItem Clear" with "800000". A result from the base handler has its
            // LogMessage and ReturnCode overwritten the same way.
            if (resultItem.LogMessage != "skip")
            {
                resultItem.LogMessage = "Running VideoItem " + resultItem.Component;
                resultItem.ReturnCode = errNum.ToString();
            }
            return resultItem;

        }

    }
}
