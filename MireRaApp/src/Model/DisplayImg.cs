/*
 * Plain data record that pairs an image path and name with optional question, video, student
 * terminal, homework, resource and photo path values. It has no logic, and every property accepts
 * null or any value without checks.
 */
using System;
using BelraTro.MireRa.Communication.Data.Heartbeat;
namespace MireRa.Model
{
    public class DisplayImg
    {
        /// <summary>
        /// 展现图片地址
        /// </summary>
        public String Path
        {
            get;
            set;
        }

        /// <summary>
        /// 图片名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }


        /// <summary>
        /// These auto-properties have no JsonProperty attributes, so if Json.NET serializes this
        /// type it uses the member names as written.
        /// </summary>
        public String QuestionId
        {
            get;
            set;
        }


        public String VideoPath
        {
            get;
            set;
        }

        /// <summary>
        /// 所属的学生终端Id
        /// </summary>
        public String BelongStuId
        {
            get;
            set;
        }

        /// <summary>
        /// 所属的学生终端类型
        /// </summary>
        public StudentTerminalType StudentTerminalType
        {
            get;
            set;
        }

        /// <summary>
        /// 作业Id
        /// </summary>
        public String HomeworkId
        {
            get;
            set;
        }

        /// <summary>
        /// 资源Id
        /// </summary>
        public String ResourceId
        {
            get;
            set;
        }

        /// <summary>
        /// 学生拍照交卷中图片本地地址
        /// </summary>
        public String PicturePath
        {
            get;
            set;
        }
    }
}
