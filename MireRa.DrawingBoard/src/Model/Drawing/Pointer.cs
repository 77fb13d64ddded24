/*
 * Supplies the cursor choices for the drawing board: each Pointer ties a numeric Id to a cursor
 * file and a preview image, and Pointers builds a bindable collection of nine such entries, Id 0
 * through 8. Pointer is a plain data holder with no change notification, so editing one of its
 * properties after it is bound does not refresh the UI, while replacing the item in the collection
 * does.
 */
using System.Collections.ObjectModel;

namespace MireRa.DrawingBoard.Model.Drawing
{
    /// <summary>
    /// 指针模型
    /// </summary>
    public class Pointer
    {
        /// <summary>
        /// Id
        /// </summary>
        private int _id;

        /// <summary>
        /// Id equals the entry's position in Pointers and the number in both of its file names, so
        /// Pointers[n] has Id n for each n from 0 to 8.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// 指针路径
        /// </summary>
        private string _curPath;

        /// <summary>
        /// CurPath holds a pack URI to a .cur cursor file, and ImagePath holds the .png with the
        /// same number, so one entry provides both the live cursor and an image of it.
        /// </summary>
        public string CurPath
        {
            get
            {
                return _curPath;
            }
            set
            {
                _curPath = value;
            }
        }

        /// <summary>
        /// 图片路径
        /// </summary>
        private string _imagePath;

        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                _imagePath = value;
            }
        }
    }

    /// <summary>
    /// 指针
    /// </summary>
    public class Pointers : ObservableCollection<Pointer>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Pointers()
        {
            // CurPath and ImagePath must point to files in the MireRa assembly, or
            // loading the cursor or image fails when it is used.
            Add(new Pointer
            {
                Id = 0,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/0.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/0.png"
            });

            // Each further entry follows the same pattern: the Id and the number in both file
            // names rise together by one. A new entry has to keep this pattern so that its Id
            // still matches its index.
            Add(new Pointer
            {
                Id = 1,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/1.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/1.png"
            });

            Add(new Pointer
            {
                Id = 2,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/2.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/2.png"
            });

            Add(new Pointer
            {
                Id = 3,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/3.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/3.png"
            });

            Add(new Pointer
            {
                Id = 4,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/4.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/4.png"
            });

            Add(new Pointer
            {
                Id = 5,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/5.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/5.png"
            });

            Add(new Pointer
            {
                Id = 6,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/6.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/6.png"
            });

            Add(new Pointer
            {
                Id = 7,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/7.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/7.png"
            });

            // Entry 8 is the last, so the collection holds nine items and code indexing into
            // Pointers by Id must stay below 9.
            Add(new Pointer
            {
                Id = 8,
                CurPath = "pack://application:,,,/MireRa;Component/Images/Pointer/8.cur",
                ImagePath = "pack://application:,,,/MireRa;Component/Images/Pointer/8.png"
            });
        }
    }
}
