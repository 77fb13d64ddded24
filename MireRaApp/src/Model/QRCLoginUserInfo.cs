namespace MireRa.Model
{
    /// <summary>
    /// State of a scan (QR code) login as the login server reports it for the login flag: the
    /// account the phone confirmed, and the login status (LoginStatus "1" signed in, "0" signed out).
    /// </summary>
    public class QRCLoginUserInfo
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The password in the encoding of the platforms that take it encrypted (SHA1, BAOAN).
        /// </summary>
        public string DesPassword { get; set; }

        public string LoginPlatformCode { get; set; }

        public string LoginStatus { get; set; }
    }
}
