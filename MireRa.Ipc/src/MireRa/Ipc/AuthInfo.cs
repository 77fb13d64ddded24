/*
 * Serializable holder pairing an authorization flag with its authorization code.
 */
namespace MireRa.Ipc
{
    [System.Serializable]
    public class AuthInfo
    {
        public bool IsAuth { get; set; }

        public string AuthCode { get; set; }
    }
}
