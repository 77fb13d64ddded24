/*
 * Holds the state for showing subjective-question answers and comparing student works. A static
 * singleton exposes the question list, the answers of the selected question, and one compare list
 * per mode. Setting CurrentId marks the matching question, passes the id to the shared question
 * collection, and binds Answers to that question's own StudentAnswers collection. Setting
 * CompareMode to 2, 4 or 6 points CompareTask at that mode's cached list and syncs each answer's
 * Isselect flag to it; turning IsCompare off rebuilds the cache empty and clears those flags.
 * SendCompareTask turns CompareTaskInfo into DisplayImg items and passes them to OnShootImg
 * subscribers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Media.Imaging;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Model;
using System;
using MireRa.Model.WorkShow;

namespace MireRa.Modules.WorkShow
{
    class MessageNotifiViewModel : ObservableObject
    {
        #region Instance
        /// <summary>
        /// Created eagerly when the type is first used; the constructor stays public, so further
        /// instances can be created beside this one.
        /// </summary>
        private static MessageNotifiViewModel _instance = new MessageNotifiViewModel();

        public static MessageNotifiViewModel Instance
        {
            get { return _instance; }
        } 
        #endregion

        private string _currentId;
        /// <summary>
        /// 当前选中的问题的Id
        /// </summary>
        public string CurrentId
        {
            get { return _currentId; }
            set
            {
                // Assigning the same id again does nothing, so the answer binding is not
                // refreshed; on a change the id goes to the shared question collection, the
                // matching question is flagged, then its answers are bound.
                if (value != _currentId)
                {
                    _currentId = value;
                    OnPropertyChanged("CurrentId");
                    ClassSubjectiveQuestionCollectionModel.Instance.CurrentQuestionId = _currentId;
                    SetCurrentQuestionID(_currentId);
                    Notify("CurrentId");
                    // A null or empty id still runs SetCurrentQuestionID above, but leaves Answers
                    // bound to the previously selected question.
                    if (!String.IsNullOrEmpty(CurrentId))
                    {
                        BindAnswersByMessages(CurrentId);
                    }
                }
            }
        }
        
        private bool _isCompare;
        /// <summary>
        /// 作品对比开关状态
        /// </summary>
        public bool IsCompare
        {
            get { return _isCompare; }
            set
            {
                if (value != _isCompare)
                {
                    _isCompare = value;
                    OnPropertyChanged("IsCompare");
                    Notify("IsCompare");

                    // Only switching compare off clears anything; switching it on keeps whatever
                    // lists are already cached.
                    if (!_isCompare)
                    {
                        CompareTaskClean();
                    }
                }
            }
        }


        /// <summary>
        /// 收集到的所有消息
        /// </summary>
        private ObservableCollection<ClassSubjectiveQuestionModel> allMessages = ClassSubjectiveQuestionCollectionModel.Instance;

        /// <summary>
        /// 当前课堂显示的问题列表
        /// </summary>
        private ObservableCollection<ClassSubjectiveQuestionModel> _messages = new ObservableCollection<ClassSubjectiveQuestionModel>();
        /// <summary>
        /// 当前课堂显示的答案列表
        /// </summary>
        private ObservableCollection<SubjectiveQuestionStudentAnswer> _answers = new ObservableCollection<SubjectiveQuestionStudentAnswer>();
        /// <summary>
        /// 作品对比的任务列表缓存
        /// </summary>
        private Dictionary<int, ObservableCollection<SubjectiveQuestionStudentAnswer>> _cacheCompareTask = new Dictionary<int, ObservableCollection<SubjectiveQuestionStudentAnswer>>();
        /// <summary>
        /// 作品对比的任务列表
        /// </summary>
        private ObservableCollection<StudentWritingModel> compareTaskInfo = new ObservableCollection<StudentWritingModel>();

        /// <summary>
        /// 作品对比的任务列表
        /// </summary>
        private ObservableCollection<SubjectiveQuestionStudentAnswer> compareTask = new ObservableCollection<SubjectiveQuestionStudentAnswer>();

        public MessageNotifiViewModel()
        {
            // Messages becomes the shared question collection itself, not a copy, so questions
            // added to it show up in Messages without reassignment; the empty collection from the
            // field initializer is replaced here.
            _messages = allMessages;
            // Seeds the compare cache with empty lists for modes 2, 4 and 6; Dictionary.Add throws
            // on keys that already exist, so a second call needs the cache cleared first, as
            // CompareTaskClean does.
            CompareTaskinit();
        }

        public ObservableCollection<ClassSubjectiveQuestionModel> Messages
        {
            get { return _messages; }
            set
            {
                if (value != _messages)
                {
                    _messages = value;
                    OnPropertyChanged("Messages");
                    Notify("Messages");
                }
            }
        }

        public ObservableCollection<SubjectiveQuestionStudentAnswer> Answers
        {
            get { return _answers; }
            set
            {
                if (value != _answers)
                {
                    _answers = value;
                    OnPropertyChanged("Answers");
                    Notify("Answers");
                }
            }
        } 

        /// <summary>
        /// 通过ID获得该学生回答的内容
        /// </summary>
        /// <param name="stuid"></param>
        /// <returns></returns>
        public SubjectiveQuestionStudentAnswer GetAnswerByStuId(string stuid)
        {
            // Returns the first answer in the current Answers whose StudentId equals stuid, or
            // null when the selected question has no answer from that student.
            return Answers.FirstOrDefault(s =>
            {
                if (s.StudentId.Equals(stuid))
                    return true;
                return false;
            });
        }

        public void BindAnswersByMessages(string id)
        {
            // Looks the question up in Messages by Id; when none matches, Answers keeps its
            // previous binding.
            var currentm = _messages.FirstOrDefault(s =>
            {
                if (s.Id.Equals(id))
                    return true;
                return false;
            });
            if (currentm != null)
            {
                // Answers becomes the question's own collection, so Isselect changes made through
                // Answers are seen on that question's StudentAnswers.
                Answers = currentm.StudentAnswers;
            }


        }

        #region 作品对比

        #region 作品对比显示的方案 -- 属性

        /// <summary>
        /// Starts at 0, which is not a cache key, so no cached list is selected until a mode of 2,
        /// 4 or 6 is set.
        /// </summary>
        private int _compareMode;
        /// <summary>
        /// 作品对比显示的方案
        /// </summary>
        public int CompareMode
        {
            get { return _compareMode; } 
            set
            {                
                if (value != _compareMode)
                {
                    _compareMode = value;
                    OnPropertyChanged("CompareMode");
                    Notify("CompareMode");
                    // Other modes still update CompareMode but leave CompareTask and the selection
                    // flags unchanged. Example: switching from 2 to 4 points CompareTask at the
                    // mode-4 list and marks exactly the answers whose students are in it.
                    if (CacheCompareTask.ContainsKey(_compareMode))
                    {
                        CompareTask = CacheCompareTask[_compareMode];
                        SetCopareModeAnswerSelectState(CompareTask);
                    }
                }
            }
        }

        #endregion

        #region 作品对比显示的方案缓存 -- 属性

        /// <summary>
        /// 作品对比显示的方案缓存
        /// </summary>
        public Dictionary<int, ObservableCollection<SubjectiveQuestionStudentAnswer>> CacheCompareTask
        {
            get { return _cacheCompareTask; } 
            set
            {
                // Dictionary does not override Equals, so this is a reference check and assigning
                // the same dictionary raises no notification.
                if (Equals(_cacheCompareTask, value))
                {
                    return;
                }
                _cacheCompareTask = value;
                OnPropertyChanged("CacheCompareTask");
                Notify("CacheCompareTask");
            }
        }
        /// <summary>
        /// 作品对比的缓存初始化
        /// </summary>
        void CompareTaskinit()
        {
            // The keys match the compare modes, and each mode gets its own empty list, so
            // selections made in one mode stay out of the others.
            CacheCompareTask.Add(2,new ObservableCollection<SubjectiveQuestionStudentAnswer>());
            CacheCompareTask.Add(4,new ObservableCollection<SubjectiveQuestionStudentAnswer>());
            CacheCompareTask.Add(6,new ObservableCollection<SubjectiveQuestionStudentAnswer>());
        }
        #endregion

        #region 作品对比清空 -- 方法

        /// <summary>
        /// 作品对比 -- 清空
        /// </summary>
        public void CompareTaskClean()
        {
            // Clearing first is required because CompareTaskinit uses Add, which throws on keys
            // that already exist.
            CacheCompareTask.Clear();
            // CompareTask may still point at a list just removed from the cache, so it is emptied
            // here to clear what is bound to it.
            CompareTask.Clear();
            CompareTaskinit();
            // The lookup runs only when _compareMode is 2, 4 or 6, the only keys that
            // CompareTaskinit adds.
            if (CacheCompareTask.ContainsKey(_compareMode))
            {
                CompareTask = CacheCompareTask[_compareMode];
            }
            // Deselects every answer of the current question, whatever the cleared lists held.
            foreach (var sqsa in Answers)
            {
                sqsa.Isselect = false;
            }
        } 
        #endregion

        #region 作品对比的任务列表 -- 属性

        /// <summary>
        /// 作品对比的任务列表
        /// </summary>
        public ObservableCollection<StudentWritingModel> CompareTaskInfo
        {
            get { return compareTaskInfo; }
            set
            {
                if (value != compareTaskInfo)
                {
                    compareTaskInfo = value;
                    OnPropertyChanged("CompareTaskInfo");
                    Notify("CompareTaskInfo");
                }
            }
        }

        /// <summary>
        /// 作品对比的任务列表
        /// </summary>
        public ObservableCollection<SubjectiveQuestionStudentAnswer> CompareTask
        {
            get { return compareTask; }
            set
            {
                if (value != compareTask)
                {
                    compareTask = value;
                    OnPropertyChanged("CompareTask");
                    Notify("CompareTask");
                }
            }
        } 
        #endregion

        #region 选中学生的作品（或视频） -- 判断是否被选中
        /// <summary>
        /// 选中学生的作品（或视频） -- 判断是否被选中
        /// </summary>
        public bool IsSelectStudentAnsweTask(SubjectiveQuestionStudentAnswer sqsa)
        {
            // Searches the list cached for the current mode, read through the static Instance
            // rather than this object; the dictionary indexer throws KeyNotFoundException when
            // CompareMode is not 2, 4 or 6, including its starting value 0.
            var result = Instance.CacheCompareTask[Instance.CompareMode].FirstOrDefault(s =>
            {
                if (s.StudentId.Equals(sqsa.StudentId))
                    return true;
                return false;
            });
            // The result is true when any student in that list has the same StudentId as sqsa.
            if (null == result)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        
        #endregion
       

        #region 发送作品对比 -- 方法
        /// <summary>
        /// 发送作品对比
        /// </summary>
        public void SendCompareTask()
        {
            // When GlobalMethod.CheckMaxBoardNum(1) returns true, the method returns before
            // building the list or raising the event.
            if (MireRa.Core.GlobalMethod.CheckMaxBoardNum(1) == true)
            {
                return;
            }
            List<DisplayImg> imgList = new List<DisplayImg>();
            // Reads CompareTaskInfo, not CompareTask; entries lacking an answer image, a student
            // or a student group are skipped.
            foreach (var item in compareTaskInfo)
            {
                if (item.Writing.AnswerImage!=null&& item.Student!=null&& item.Student.BelongToGroup!=null)
                {
                    // The display name is the group name, a space, then the student name; the
                    // question id comes from WorkControlViewModel's current question, not from the
                    // item.
                    imgList.Add(
                                 new DisplayImg()
                                 {
                                     Path = item.Writing.AnswerImagePath,
                                     Name = item.Student.BelongToGroup.Name + " " + item.Student.Name,
                                     BelongStuId = item.Student.Id,
                                     StudentTerminalType = item.Writing.StudentTerminalType,
                                     QuestionId= WorkControlViewModel.Instance.WorkDataModel.CurrentQuestionId,
                                     VideoPath=item.Writing.AnswerVideoPath,
                                     PicturePath = item.Writing.AnswerImagePath
                                 }); 
                }
            }

            // Raised even when every entry was skipped, so subscribers can get an empty list; with
            // no subscriber the list is dropped.
            if (OnShootImg != null)
                OnShootImg(imgList);
           

        }
        #endregion

        #region 获取图片资源  -- 方法

        public string SaveImgFile(BitmapSource rtb)
        {
            // Encodes the bitmap as JPEG into memory first; those bytes are then decoded with
            // System.Drawing to write the file.
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            byte[] buffer;
            using (var memoryStream = new System.IO.MemoryStream())
            {
                encoder.Save(memoryStream);
                buffer = memoryStream.ToArray();
            }

            // One folder per day under the application root, named with the yyyyMMdd format and
            // created on first use.
            var folder = GlobalConstant.ApplicationRootPath + "\\Resources\\作品对比\\" +
                         DateTime.Now.ToString("yyyyMMdd");
            if ((!System.IO.Directory.Exists(folder)))
            {
                System.IO.Directory.CreateDirectory(folder);
            }

            // A new GUID per call keeps file names distinct, so repeated saves on the same day do
            // not overwrite each other.
            var fullPath = folder + "\\" + Guid.NewGuid() + ".jpg";
            var image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(buffer));
            image.Save(fullPath);
            return fullPath;
        }
        #endregion

        #region 设置答题内容选中状态
        /// <summary>
        /// 设置答题内容选中状态
        /// </summary> 
        /// <param name="aq"></param>
        /// <param name="isSelect"></param>
        public void SetCurrentAnswerSelectState(SubjectiveQuestionStudentAnswer aq, bool isSelect)
        {

             // Only the first answer with that StudentId is changed; if the student has no answer
             // in the current question, nothing happens.
             var result = Answers.FirstOrDefault(s =>
            {
                if (s.StudentId.Equals(aq.StudentId))
                    return true;
                return false;
            });
            if (result!=null)
            {
                result.Isselect = isSelect;
            }        

        }
        #endregion  

        #region 设置比较模式选中状态
        /// <summary>
        /// 设置比较模式选中状态
        /// </summary>
        /// <param name="aqs"></param>
        public void SetCopareModeAnswerSelectState(ObservableCollection<SubjectiveQuestionStudentAnswer> aqs)
        {
            // An empty list clears every flag and returns without any lookups.
            if(aqs.Count==0)
            {
                foreach(var item in Answers)
                {
                    item.Isselect = false;
                }
                return;
            }
            // Otherwise each answer is flagged by whether its student appears in aqs. Example: aqs
            // holding students A and C, against answers from A, B and C, leaves A and C selected
            // and B cleared.
            foreach (var item in this.Answers)
            {
                var itme = aqs.FirstOrDefault(s =>
                {
                    if (s.StudentId.Equals(item.StudentId))
                        return true;
                    return false;
                });
                if (itme!=null)
                {
                    item.Isselect = true;
                }
                else
                {
                    item.Isselect = false;
                }
            }
        }
        #endregion

        #region 设置当前问题的选中状态
        /// <summary>
        /// 设置当前问题的选中状态
        /// </summary>
        /// <param name="qID"></param>
        public void SetCurrentQuestionID(string qID)
        {
            // IsSelect becomes true only where the question's Id equals qID, so an id that no
            // question has clears every flag.
            foreach(var item in Messages)
            {
                item.IsSelect = item.Id == qID;
            }
        }
        #endregion

        #region 显示图片
        /// <summary>
        /// 显示图片
        /// </summary>
        /// <param name="imgs"></param>
        public delegate void ShootImgHandel(List<DisplayImg> imgs);
        /// <summary>
        /// Raised by SendCompareTask with the list it builds; showing the images is left to
        /// subscribers.
        /// </summary>
        public event ShootImgHandel OnShootImg;
        #endregion
        #endregion






    }
}
