namespace MireRa.Model.Base
{
    /// <summary>
    /// How the teacher of the current class logged in.
    /// </summary>
    public enum LoginMode
    {
        /// <summary>
        /// Logged in to the platform (online).
        /// </summary>
        Trial,
        /// <summary>
        /// Working offline from the local cache.
        /// </summary>
        Offline
    }

    /// <summary>
    /// The teacher's platform login the class's server requests are made with.
    /// </summary>
    public class TeacherLoginInfo
    {
        public LoginMode LoginMode { get; set; }

        public string TeacherId { get; set; }

        public string TeacherName { get; set; }

        public string TeacherLoginName { get; set; }

        public string SessionId { get; set; }

        public string LoginPlantFormCode { get; set; }

        public string PlatformCode { get; set; }
    }
}
