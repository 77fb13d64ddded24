using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;

namespace TELVIRO.Library
{
    /// <summary>
    /// Device is a class representing a collection of all runtime Pen peoperties.
    /// Some of the properties are read only.
    /// Some of the are internal device settings, which can be modified
    /// by changing the property value.
    /// The Device class is available only at runtime, 
    /// after connecting to the device.
    /// </summary>
    [Description("Device is a class representing a collection of all runtime Pen peoperties. Some of the properties are read only. Some of the are internal device settings, which can be modified by changing the property value. The Device class is available only at runtime, after connecting to the device.")]
    public class Device
    {	
        public void ClearDeviceID()
        {
           
        }

        /// <summary>
        /// BitConverter follows the machine's byte order, so on little-endian Windows this returns
        /// the low byte; for 0x1234 it returns 0x34.
        /// </summary>
        private byte FirstByte(UInt16 i)
        {
            return System.BitConverter.GetBytes(i)[0];
        }
        /// <summary>
        /// Bytes 0 and 1 are the low half on little-endian; for 0x12345678 this returns 0x5678.
        /// </summary>
        private UInt16 FirstUshort(UInt32 i)
        {
            return System.BitConverter.ToUInt16(System.BitConverter.GetBytes(i), 0);
        }

        /// <summary>
        /// High byte on little-endian; for 0x1234 it returns 0x12.
        /// </summary>
        private byte SecondByte(UInt16 i)
        {
            return System.BitConverter.GetBytes(i)[1];
        }

        /// <summary>
        /// Bytes 2 and 3 are the high half on little-endian; for 0x12345678 this returns 0x1234.
        /// </summary>
        private UInt16 LastUshort(UInt32 i)
        {
            return System.BitConverter.ToUInt16(System.BitConverter.GetBytes(i), 2);
        }

        /// <summary>
        /// i becomes the low half and j the high half; ShortToLong(0x5678, 0x1234) gives 0x12345678
        /// on little-endian. This is the inverse of FirstUshort and LastUshort.
        /// </summary>
        private UInt32 ShortToLong(UInt16 i, UInt16 j)
        {
            byte b1 = System.BitConverter.GetBytes(i)[0];
            byte b2 = System.BitConverter.GetBytes(i)[1];
            byte b3 = System.BitConverter.GetBytes(j)[0];
            byte b4 = System.BitConverter.GetBytes(j)[1];

            byte[] b = new byte[4];
            b[0] = b1;
            b[1] = b2;
            b[2] = b3;
            b[3] = b4;

            return System.BitConverter.ToUInt32(b, 0);

        }

        /// <summary>
        /// i is the low byte and j the high byte; ByteToShort(0x34, 0x12) gives 0x1234 on
        /// little-endian.
        /// </summary>
        private UInt16 ByteToShort(byte i, byte j)
        {
            byte[] b = new byte[2];
            b[0] = i;
            b[1] = j;

            return System.BitConverter.ToUInt16(b, 0);

        }

        public void SendCommand(byte[] Command)
        {

        }

        /// <summary>
        /// Gets the device battery status. Read Only.
        /// </summary>
        [Description("Gets the device battery status. Read Only.")]
        [Category("Device Info")]
        [ReadOnly(true)]
        public BatteryStatus BatteryStatus
        {
            get
            {
                // Always reports Full, whatever the hardware state.
                return BatteryStatus.Full;
            }

        }

        /// <summary>
        /// Indicates if Mouse Emulation is active or not. When Mouse 
        /// Emulation is active, the Pen Device behaves like an additional 
        /// mouse, in addition to its Pen functionality.
        /// </summary>
        [Description("Indicates if Mouse Emulation is active or not. When Mouse Emulation is active, the Pen Device behaves like an additional mouse, in addition to its Pen functionality.")]
        [Category("Device Settings")]
        public bool MouseEmulation
        {
            get
            {
                // Always reads true, and the setter discards its value, so writes are never
                // reflected on read.
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns true if the connected Pen device support 
        /// Orientation feature.
        /// </summary>
        [Description("Returns true if the connected Pen device support Orientation feature.")]
        [Category("Capabilities")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Obsolete]
        public bool OrientationSupport
        {
            get
            {
                // Always true; the setter is private and does nothing.
                return true;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Gets the device chip ID - A uniqe 96 bit number, identifying the specified device. Read Only.
        /// </summary>
        [Description("Gets the device chip ID - A uniqe 96 bit number, identifying the specified device. Read Only.")]
        [Category("Device Info")]
        public byte[] DeviceChipID
        {
            get
            {
                // Returns null rather than a 12-byte ID, so callers must check for null before
                // indexing.
                return null;
            }
        }

        /// <summary>
        /// Get the USB ProductID Identification number of 
        /// the connected smart pen device. 
        /// </summary>
        [Description("The USB ProductID identification number of the connected device.")]
        [Category("Device Info")]
        [ReadOnly(true)]
        public UInt32 ProductID
        {
            get
            {
                // Always 0; the private setter discards any value.
                return 0;
            }
            private set 
            { 
            }
        }

        /// <summary>
        /// Gets or Sets the device ID - A uniqe integer 
        /// number, identifying the device.
        /// </summary>
        [Description("Gets or Sets the device ID - A uniqe integer number, identifying the device.")]
        [Category("Device Settings")]
        public int DeviceID
        {
            get
            {
                // Always 0, whatever was last assigned.
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the Raw mode. 
        /// When Raw mode is activated, the device would report 
        /// on X,Y position data only. Otherwise, the device would 
        /// return Word data - location in a page...
        /// </summary>
        [Description("Gets or sets the Raw mode.")]
        [Category("State")]
        [Browsable(true)]
        public bool RawMode
        {
            get
            {
                // Always reports raw mode as on; assignments have no effect.
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets device mode.
        /// </summary>
        [Description("Gets device mode mode.")]
        [Category("State")]
        public int PenDeviceMode
        {
            get
            {
                // Always 0, which may not match any defined PenMode value.
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the Tablet mode. Tablet mode is used for features like 
        /// Orientation, without affecting the existing Pen Mode.
        /// </summary>
        [Description("Gets or sets the Tablet mode.")]
        [Category("State")]
        public bool TabletMode
        {
            get
            {
                // Always true; the setter ignores its value.
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Sets the pen mode. 
        /// </summary>
        [Description("Gets or sets the pen mode.")]
        [Category("State")]
        public PenMode PenMode
        {
            // Write-only, so the current mode cannot be read back through this property.
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the device position on the page
        /// </summary>
        [Description("Gets or sets the device position on the page")]
        [Category("State")]
        [Obsolete]
        [Browsable(false)]
        public DevicePosition DevicePosition
        {
            get
            {
                // Always Top, the first position.
                return default(DevicePosition);
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets the device firmware version. Read Only.
        /// </summary>
        [Description("Gets the device firmware version. Read Only.")]
        [Category("Device Info")]
        [ReadOnly(true)]
        public string Firmware
        {
            get
            {
                // An empty string, not null, when no firmware version is available.
                return "";
            }
        }


        /// <summary>
        /// Get the default mode after power-down
        /// </summary>
        [Obsolete("This property is obsolete, and no longer implemented.", true)]
        [Browsable(false)]
        public PenMode DefaultPenMode
        {
            // The error flag on Obsolete makes any compiled use of this property fail, so the
            // getter and setter are never reached from compiled code.
            get
            {
                return PenMode.Stroke;
            }
            set
            {
            }
        }

        /// <summary>
        /// Get or Set the mouse device resolution in Lines Per Inch (LPI).
        /// </summary>
        [Description("MouseResolution")]
        [Category("Device Settings")]
        [Obsolete]
        [Browsable(false)]
        public uint MouseResolution
        {
            get
            {
                // A fixed 4000 LPI; writes are ignored.
                return 4000;
            }
            set
            {

            }
        }
      
        /// <summary>
        /// Gets or sets the device angle - according to which, hardware 
        /// offset is calibrated, so that DevicePosition() methods would 
        /// report adjusted results.
        /// </summary>
        [Description("DeviceAngle")]
        [Category("Device Settings")]
        [Obsolete]
        [Browsable(false)]
        public float DeviceAngle
        {
            get
            {
                // Always 0, so no angle calibration is applied.
                return 0;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// The device x and y offset, from the page origin.
        /// </summary>
        [Description("The device x and y offset, from the page origin.")]
        [Category("Device Settings")]
        [Obsolete]
        [Browsable(false)]
        public Point DeviceOffset
        {
            get
            {
                // Always the origin; writes are ignored.
                return new Point(0, 0);
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Get the port which the device is connected to. can be USB or COM number. Read Only.
        /// </summary>
        [Description("Get the port which the device is connected to. can be USB or COM number. Read Only.")]
        [Category("Device Info")]
        [ReadOnly(true)]
        public string Port
        {
            get
            {
                // An empty string when no port is known.
                return "";
            }
        }
    }
}
