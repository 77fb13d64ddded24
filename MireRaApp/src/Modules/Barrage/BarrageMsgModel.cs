/*
 * Represents one barrage message with observable sender, send time, message and content text, plus
 * static helpers that look a student up by id in the current class's student list. Each string
 * setter compares ordinally and raises OnPropertyChanged and Notify only on a real change. The
 * lookups give an empty string or null when the id is empty, when any link from the current class
 * to its student info is null, or when an exception is caught and logged.
 */
using System;
using System.Linq;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Model;
using ELBEBEX.Device.Pen;

namespace MireRa.Modules.Barrage
{
    public class BarrageMsgModel : ObservableObject, IBarrageEntry
    {
        /// <summary>
        /// Plain field that defaults to false and raises no notification when set.
        /// </summary>
        public bool IsWelcomeTip = false;
        private string sender = string.Empty;
        private string sendTime = string.Empty;
        private string msg = string.Empty;
        private string content = string.Empty;
        public string Sender
        {
            get { return sender; }
            set
            {
                // Ordinal comparison treats case differences as changes, and null and empty as
                // different values.
                if (string.Equals(sender, value, StringComparison.Ordinal))
                {
                    return;
                }
                sender = value;
                OnPropertyChanged("Sender");
                Notify("Sender");
            }
        }
        public string SendTime
        {
            get { return sendTime; }
            set
            {
                if (string.Equals(sendTime, value, StringComparison.Ordinal))
                {
                    return;
                }
                sendTime = value;
                OnPropertyChanged("SendTime");
                Notify("SendTime");
            }
        }

        public string Msg
        {
            get { return msg; }
            set
            {
                if (string.Equals(msg, value, StringComparison.Ordinal))
                {
                    return;
                }
                msg = value;
                OnPropertyChanged("Msg");
                Notify("Msg");
            }
        }
        public string Content
        {
            get { return content; }
            set
            {
                if (string.Equals(content, value, StringComparison.Ordinal))
                {
                    return;
                }
                content = value;
                OnPropertyChanged("Content");
                Notify("Content");
            }
        }

        public static string GetStuNameById(string stuId)
        {
            try
            {
                if (!string.IsNullOrEmpty(stuId) && ClassModel.CurrentClass != null
                    && ClassModel.CurrentClass.StudentCollectionModel != null
                    && ClassModel.CurrentClass.StudentCollectionModel.StudentInfo != null)
                {
                    // When no student has this id, Find yields null and reading Name throws. The
                    // catch below logs that and the method returns an empty string. With duplicate
                    // ids, the first match wins.
                    return
                        ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.ToList()
                            .Find(x => x.Id == stuId)
                            .Name;
                }
                return string.Empty;
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }

            return string.Empty;
        }

        public static StudentModel GetStuById(string stuId)
        {
            try
            {
                if (!string.IsNullOrEmpty(stuId) && ClassModel.CurrentClass != null
                    && ClassModel.CurrentClass.StudentCollectionModel != null
                    && ClassModel.CurrentClass.StudentCollectionModel.StudentInfo != null)
                {
                    // FirstOrDefault yields null for an unknown id without throwing, so unlike the
                    // name lookup nothing is logged for a miss.
                    return
                        ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.ToList().FirstOrDefault(x => x.Id == stuId);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }

            return null;
        }

        /// <summary>
        /// Defaults to true, whereas BarrageStarter always reports false.
        /// </summary>
        private bool isStuMsg = true;
        public bool IsStuMsg
        {
            get { return isStuMsg; }
            set
            {
                if (isStuMsg == value)
                {
                    return;
                }
                isStuMsg = value;
                // Raises only OnPropertyChanged, not Notify as the string properties do.
                OnPropertyChanged("IsStuMsg");
            }
        }
    }
}
