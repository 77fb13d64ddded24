/*
 * Holds the one exercise whose student list the pop-up shows; the setter skips the notification
 * when the value is equal, null to null included.
 */
using MireRa.CommonUtils;
using MireRa.Model.OnlineTest;

namespace MireRa.Modules.OnlineTest
{
    /// <summary>
    /// View-model of StuListPopWin: the exercise whose students are listed.
    /// </summary>
    public class StuListPopWinVM : NotifyBase
    {
        private Exercise currentExercise;

        public Exercise CurrentExercise
        {
            get { return currentExercise; }
            set
            {
                if (Equals(currentExercise, value))
                {
                    return;
                }
                currentExercise = value;
                RaisePropertyChanged("CurrentExercise");
            }
        }
    }
}
