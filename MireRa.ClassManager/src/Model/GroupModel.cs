/*
 * One group of a class: its id, name and position, the students placed in it, and state used by
 * the lesson's scoring and pick tools. Only Id and Name are serialized. Membership is saved on
 * each student as GroupId and rebuilt into Students by ClassModel.InitGroup. Index and Name notify
 * only on a real change. FlowerImage, IsGSSelected and IsGSSelecting notify on every assignment,
 * and FlowerCount never notifies.
 */
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils;
using MireRa.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace MireRa.ClassManager.Model
{
    /// <summary>
    /// 小组信息
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GroupModel : NotifyBase, IGroup, IGroupClass
    {
        /// <summary>
        /// Kept equal to the group's position by GroupCollection; it is not meant to be edited
        /// directly.
        /// </summary>
        private int _index;
        [JsonIgnore]
        public int Index
        {
            get { return _index; }
            set
            {
                if (value != _index)
                {
                    _index = value;
                    this.RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Plain property with no change notification. StudentModel.Group copies it into the
        /// student's GroupId.
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }

        private string _name = string.Empty;

        [JsonProperty("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // A null name, stored here or read from JSON, can still be replaced.
                if (!string.Equals(_name, value))
                {
                    _name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Not serialized and has no setter. ClassModel.InitGroup clears and refills this list, and
        /// StudentCollection removes students from it.
        /// </summary>
        private ObservableCollection<StudentModel> _students = new ObservableCollection<StudentModel>();
        [JsonIgnore]
        public ObservableCollection<StudentModel> Students
        {
            get { return _students; }

        }

        /// <summary>
        /// The group's score (flowers) in the scoring tool.
        /// </summary>
        public int FlowerCount { get; set; }

        private string _flowerImage;

        public string FlowerImage
        {
            get { return _flowerImage; }
            set
            {
                // Notifies even when the value is unchanged.
                _flowerImage = value;
                this.RaisePropertyChanged("FlowerImage");
            }
        }

        private bool _isGSSelected;

        /// <summary>
        /// Picked by the group pick tool.
        /// </summary>
        public bool IsGSSelected
        {
            get { return _isGSSelected; }
            set
            {
                _isGSSelected = value;
                this.RaisePropertyChanged("IsGSSelected");
            }
        }

        private bool _isGSSelecting;

        /// <summary>
        /// Lit while the group pick tool runs over the groups.
        /// </summary>
        public bool IsGSSelecting
        {
            get { return _isGSSelecting; }
            set
            {
                _isGSSelecting = value;
                this.RaisePropertyChanged("IsGSSelecting");
            }
        }

        IEnumerable<IStudent> IGroupClass.StudentList
        {
            // Hands IGroupClass the same member list as Students.
            get { return this.Students; }
        }
    }

}
