/*
 * Holds a pen firmware version as three byte fields for major, minor and build numbers.
 */
namespace PenFirmware
{
    #region 结构体

    /// <summary>
    /// 固件版本代码
    /// </summary>
    struct FirmwareVersion
    {
        public byte Major;
        public byte Minor;
        public byte Build;

        public override string ToString()
        {
            return null;
        }
    }

    #endregion
}
