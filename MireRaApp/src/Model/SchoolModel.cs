/*
 * CurrentSchool starts as an empty instance, not null, until something replaces it.
 */
namespace MireRa.Model
{
    /// <summary>
    /// 当前学校
    /// </summary>
    public class SchoolModel
    {
        public static SchoolModel CurrentSchool { get; set; } = new SchoolModel();

        public string SchoolId { get; set; }

        public string SchoolName { get; set; }
    }
}
