/*
 * Hands out view models from one shared locator. The student manager view model is built once, on
 * first read, with the teacher service from the service factory, and is then reused. Group, detail
 * and pairing view models are built fresh on each call around the model passed in.
 */
using MireRa.ClassManager.Model;
using MireRa.ClassManager.Services;
using MireRa.ClassManager.ViewModel;
using MireRa.CommonUtils;
using Newtonsoft.Json;

namespace MireRa.ClassManager.Locators
{
    public class ViewModelLocator
    {
        public static ViewModelLocator instance;

        private StudentMangerViewModel studentMangerViewModel;
        /// <summary>
        /// The private constructor leaves GetInstance as the way to obtain a locator from outside
        /// this class.
        /// </summary>
        private ViewModelLocator() { }

        public static ViewModelLocator GetInstance()
        {
            // The locator is created on the first call, and every later call returns that same
            // object.
            if (instance == null)
            {
                instance = new ViewModelLocator();
            }
            return instance;
        }
        public StudentMangerViewModel StudentMangerViewModel
        {
            get
            {
                // The teacher service is fetched from the service factory only on this first read.
                if (studentMangerViewModel == null)
                {
                    studentMangerViewModel = new StudentMangerViewModel(ServiceFactory.GetInstance().TeacherService);
                }
                return studentMangerViewModel;
            }
        }
        /// <summary>
        /// 班级组视图模型依赖班级
        /// </summary>
        public GroupsViewModel CreateGroupsViewModel(ClassModel classItem)
        {
            // Each call returns a new view model, so two calls never share one instance.
            return new GroupsViewModel(classItem);
        }
        /// <summary>
        /// 创建学生详情模型
        /// </summary>
        public StudentDetailViewModel CreateStudentDetailViewModel(StudentModel student)
        {
            return new StudentDetailViewModel(student);
        }
        /// <summary>
        /// 创建班级详情模型
        /// </summary>
        public ClassDetailViewModel CreateClassDetailViewModel(ClassModel classItem)
        {
            return new ClassDetailViewModel(classItem);
        }
        /// <summary>
        /// 创建一键配对模型
        /// </summary>
        public OneKeyPairStudentViewModel CreateOneKeyPairStudentViewModel(StudentModel student)
        {
            return new OneKeyPairStudentViewModel(student);
        }
    }
}
