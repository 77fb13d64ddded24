namespace MireRa.CommonUtils
{
    /// <summary>
    /// Which NetProxy request an answer belongs to (NetProxy.iflag).
    /// </summary>
    public enum flag
    {
        /// <summary>
        /// Values are implicit, from 0 in declared order; inserting or reordering a member
        /// renumbers every member after it.
        /// </summary>
        EVENT_USERLOGIN,
        EVENT_DEMOCOURSEWARE,
        EVENT_SHARECOURSEWARE,
        EVENT_SUBJECTMEDIARESOURCE,
        EVENT_PREVIEWCOURSE,
        EVENT_PREVIEWSUBJECTTOOLSMEDIA,
        EVENT_ADDDOWNDLOADANDCOLLECT,
        EVENT_EBOOK,
        EVENT_EDUEBOOK,
        EVENT_GRADE,
        EVENT_VERSION,
        EVENT_CHAPTER,
        EVENT_MEDIARESOURCE,
        EVENT_PREVIEWMEDIARESOURCE
    }
}
