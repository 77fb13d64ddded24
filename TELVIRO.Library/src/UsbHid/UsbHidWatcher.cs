using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;


namespace UsbHid
{
    class UsbHidWatcher
    {
        /// <summary>
        /// Guid.Empty means no device class has been chosen yet.
        /// </summary>
        private Guid deviceClassGuid = Guid.Empty;
        private IntPtr notificationHandle = new IntPtr(0);
        private Ui.MainForm mainForm;
        /// <summary>
        /// -1 means no device is selected; zero is a real index.
        /// </summary>
        private Int32 deviceIndex = -1;
        private Core.Transport.StreamChannelBase deviceFilter = null;
		/// <summary>
		/// Public and writable, so any caller can change it at any time.
		/// </summary>
		public System.Type deviceType = null;
        private IntPtr deviceHandle = IntPtr.Zero;
        private int deviceCount = 0;
        private EventHandler deviceArrived;
        private EventHandler deviceRemoved;
        private EventHandler specifiedDeviceArrived;
        private EventHandler specifiedDeviceRemoved;

        #region Desity events and event handlers

        /// <summary>
        /// The event that occurs when a usb hid device is found on the bus
        /// </summary>
        [Description("The event that occurs when a usb hid device is found on the bus")]
        [Category("Embedded Event")]
        [DisplayName("OnDeviceArrived")]
        public event EventHandler DeviceArrived
        {
            // Explicit add and remove accessors store handlers in private delegate fields; raising
            // the event means invoking deviceArrived and the other fields directly, with a null
            // check for the case where nobody subscribed.
            add { deviceArrived += value; }
            remove { deviceArrived -= value; }
        }

        /// <summary>
        /// The event that occurs when a usb hid device is removed from the bus
        /// </summary>
        [Description("The event that occurs when a usb hid device is removed from the bus")]
        [Category("Embedded Event")]
        [DisplayName("OnDeviceRemoved")]
        public event EventHandler DeviceRemoved
        {
            add { deviceRemoved += value; }
            remove { deviceRemoved -= value; }
        }

        /// <summary>
        /// The event that occurs when a usb hid device with the specified vendor id and product id is found on the bus
        /// </summary>
        [Description("The event that occurs when a usb hid device with the specified vendor id and product id is found on the bus")]
        [Category("Embedded Event")]
        [DisplayName("OnSpecifiedDeviceArrived")]
        public event EventHandler SpecifiedDeviceArrived
        {
            add { specifiedDeviceArrived += value; }
            remove { specifiedDeviceArrived -= value; }
        }

        /// <summary>
        /// The event that occurs when a usb hid device with the specified vendor id and product id is removed from the bus
        /// </summary>
        [Description("The event that occurs when a usb hid device with the specified vendor id and product id is removed from the bus")]
        [Category("Embedded Event")]
        [DisplayName("OnSpecifiedDeviceRemoved")]
        public event EventHandler SpecifiedDeviceRemoved
        {
            add { specifiedDeviceRemoved += value; }
            remove { specifiedDeviceRemoved -= value; }
        }

        #endregion

        public UsbHidWatcher()
        {
        }

        public void Start()
        {
        }

        /// <summary>
        /// Returns true for any type, vendor id or product id, so no device is rejected.
        /// </summary>
        public bool CanHandle(Type type, int vendorId, int productId)
        {
            return true;
        }

        protected void SetListening(bool listening)
        {
        }

        /// <summary>
        /// Takes the message by ref so that a window procedure can pass its own message through to
        /// be inspected.
        /// </summary>
        public void ProcessMessage(ref Message message)
        {
        }

        public void HandleDeviceChange(IntPtr wParam)
        {
        }

        /// <summary>
        /// Reports connected unconditionally, even before Start has run.
        /// </summary>
        public bool IsConnected()
        {
            return true;
        }

        #region Properties
        /// <summary>
        /// The Device Class the USB device belongs to
        /// </summary>
        [Description("The Device Class the USB device belongs to")]
        [Category("Embedded Details")]
        [DefaultValue("(none)")]
        public Guid DeviceClass
        {
            get
            {
                // Always Guid.Empty, whatever deviceClassGuid holds.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// The product id from the USB device you want to use
        /// </summary>
        [Description("The product id from the USB device you want to use")]
        [Category("Embedded Details")]
        [DefaultValue("(none)")]
        public Int32 ProductId
        {
            get
            {
                // Reads as -1 and ignores writes, so setting a product id has no effect on this
                // value.
                return -1;
            }
            set
            {
               
            }
        }

        /// <summary>
        /// The vendor id from the USB device you want to use
        /// </summary>
        [Description("The vendor id from the USB device you want to use")]
        [Category("Embedded Details")]
        [DefaultValue("(none)")]
        public Int32 VendorId
        {
            get
            {
                // Same pattern as ProductId: always -1, and writes are discarded.
                return -1;
            }
            set
            {
            }
        }

		/// <summary>
		/// The Device witch applies to the specifications you set
		/// </summary>
		[Description("The Device witch applies to the specifications you set")]
		[Category("Embedded Details")]
		[DefaultValue("(none)")]
		public Core.Transport.StreamChannelBase DeviceFilter {
			get {
				// Null until a device matching the specification has been assigned.
				return deviceFilter;
			}
		}
        #endregion
    }
}
