/*
 * Holds the exercise and chosen option for the option detail window, raising PropertyChanged only
 * when either one actually changes.
 */
using MireRa.CommonUtils;
using MireRa.Model.OnlineTest;

namespace MireRa.Modules.OnlineTest
{
    /// <summary>
    /// View-model of OptionDetailWindow: the exercise and the option whose detail is shown.
    /// </summary>
    public class OptionDetailWinVM : NotifyBase
    {
        private Exercise currentExercise;
        private ChoiceItem currentChoice;

        public Exercise CurrentExercise
        {
            get { return currentExercise; }
            set
            {
                // Static Equals copes with null on either side, so setting null twice or the same
                // object again raises no change notification.
                if (Equals(currentExercise, value))
                {
                    return;
                }
                currentExercise = value;
                RaisePropertyChanged("CurrentExercise");
            }
        }

        public ChoiceItem CurrentChoice
        {
            get { return currentChoice; }
            set
            {
                if (Equals(currentChoice, value))
                {
                    return;
                }
                currentChoice = value;
                RaisePropertyChanged("CurrentChoice");
            }
        }
    }
}
