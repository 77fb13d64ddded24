/*
 * Holds a device's DevicesName and DevicesMonikerString for binding; each setter ignores an
 * unchanged value and otherwise stores it and raises both OnPropertyChanged and Notify with the
 * property name.
 */
using System;
using MireRa.CommonUtils;

namespace MireRa.Model.Tools
{
    public class CapDevice : ObservableObject
    {
        private string _devicename;
        public string DevicesName
        {
            get { return _devicename; }
            set
            {
                if (_devicename != value)
                {
                    _devicename = value;
                    OnPropertyChanged("DevicesName");
                    Notify("DevicesName");
                }
            }
        }

        private string _devicesMonikerString;
        public string DevicesMonikerString
        {
            get { return _devicesMonikerString; }
            set
            {
                if (_devicesMonikerString != value)
                {
                    _devicesMonikerString = value;
                    OnPropertyChanged("DevicesMonikerString");
                    Notify("DevicesMonikerString");
                }
            }
        }
    }
}
