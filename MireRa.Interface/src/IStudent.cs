/*
 * Contract for a student record whose id, real name and gender are all settable.
 */
namespace MireRa.Interface
{
    /// <summary>
    /// 学生类
    /// </summary>
    public interface IStudent
    {

        string UserId { get; set; }

        string RealName { get; set; }

        string Gender { get; set; }

    }
}
