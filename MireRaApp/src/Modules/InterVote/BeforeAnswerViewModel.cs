/*
 * Backs the question setup screen: the question type, the number of questions and the number of
 * options per question, plus a board thumbnail. Setters push the type and option count into the
 * StudentAnswerManage singleton and raise change notices for the command properties, so bound
 * controls fetch fresh commands and re-check their limits. StartAnswerCmd packs the three choices
 * into a StuAnswerPushParam and raises OnStartAnswerClick, and CloseCmd raises OnCloseClick.
 */
using System;
using System.Windows;
using System.Windows.Media;
using MireRa.CommonUtils;
using BelraTro.MireRa.Communication.Data.Command;
using Utils = MireRa.CommonUtils.Utils;

namespace MireRa.Modules.InterVote
{
    public class BeforeAnswerViewModel : ObservableObject
    {
        #region 事件

        public event Action OnCloseClick;
        /// <summary>
        /// Receives a snapshot of the setup when answering starts; with no subscriber,
        /// StartAnswerCmd does nothing.
        /// </summary>
        public event Action<StuAnswerPushParam> OnStartAnswerClick;

        #endregion

        #region 属性

        private Brush _smallBoardImg = Brushes.White;
        /// <summary>
        /// These field defaults bypass the setters, so StudentAnswerManage is not updated until a
        /// setter runs, as BeforeAnswerView does on Loaded.
        /// </summary>
        private int _quesOptionNum = 4;
        private int _quesNum = 1;
        private QuestionTypes currentQuesType = QuestionTypes.MultipleChoiceByLetter;

        /// <summary>
        /// 小白板背景图
        /// </summary>
        public Brush SmallBoardImg
        {
            get { return _smallBoardImg; }
            set
            {
                _smallBoardImg = value; OnPropertyChanged("SmallBoardImg");
                Notify("SmallBoardImg");
            }
        }

        /// <summary>
        /// 当前选项数
        /// </summary>
        public int CurrentQuesOptionNum
        {
            get { return _quesOptionNum; }
            set
            {
                _quesOptionNum = value;
                // Each command getter builds a new DelegateCommand, so raising change notices for
                // the command names makes bindings fetch new commands whose can-execute checks see
                // the new count.
                OnPropertyChanged("SubQuesOptionNumCommand");
                OnPropertyChanged("AddQuesOptionNumCommand");
                OnPropertyChanged("StartAnswerCmd");
                OnPropertyChanged("CurrentQuesOptionNum");

                // The option count is mirrored into StudentAnswerManage on every set, including
                // values set directly outside the 2 to 6 range the commands keep.
                StudentAnswerManage.Instance.CurrentQuesOptionNum = _quesOptionNum;

                Notify("CurrentQuesOptionNum");
            }
        }

        /// <summary>
        /// 当前题数
        /// </summary>
        public int CurrentQuesNum
        {
            get { return _quesNum; }
            set
            {
                _quesNum = value;
                OnPropertyChanged("SubQuesNumCommand");
                OnPropertyChanged("AddQuesNumCommand");
                OnPropertyChanged("StartAnswerCmd");
                OnPropertyChanged("CurrentQuesNum");

                Notify("QuesNum");
            }
        }

        public QuestionTypes CurrentQuesType
        {
            get { return currentQuesType; }
            set
            {
                currentQuesType = value;
                OnPropertyChanged("SubQuesOptionNumCommand");
                OnPropertyChanged("AddQuesOptionNumCommand");
                OnPropertyChanged("StartAnswerCmd");
                OnPropertyChanged("CurrentQuesType");

                // Changing the type resets the option count to 2 for true/false and to 4
                // otherwise, so a count raised to 6 goes back to 4 on any type change. This set
                // runs before the type is pushed to StudentAnswerManage below.
                if (currentQuesType == QuestionTypes.TrueOrFalse)
                {
                    CurrentQuesOptionNum = 2;
                }
                else
                {
                    CurrentQuesOptionNum = 4;
                }

                StudentAnswerManage.Instance.CurrentQuestionType = CurrentQuesType;

                Notify("CurrentQuesType");
            }
        }

        #endregion

        #region 命令

        public DelegateCommand<string> SelectQuesTypeCommand
        {
            get
            {
                return new DelegateCommand<string>((tag) =>
                                                       {
                                                       }, (tag) =>
                                                       {
                                                           return true;
                                                       });
            }
        }

        public DelegateCommand SubQuesOptionNumCommand
        {
            get
            {
                return new DelegateCommand(() =>
                                               {
                                                   CurrentQuesOptionNum--;
                                               },
                                           () =>
                                           {
                                               // The minimum is 2 options, and true/false stays
                                               // fixed at its 2.
                                               return (CurrentQuesOptionNum > 2) && (CurrentQuesType != QuestionTypes.TrueOrFalse);
                                           });
            }
        }

        /// <summary>
        /// Raises the option count one step at a time up to 6: at 5 it can run once more, and at 6
        /// it is disabled. It is never available for true/false.
        /// </summary>
        public DelegateCommand AddQuesOptionNumCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    CurrentQuesOptionNum++;
                },
                                           () =>
                                               {
                                                   //判断／单选／独立题目选项小于6
                                                   return (CurrentQuesOptionNum < 6) && (CurrentQuesType != QuestionTypes.TrueOrFalse);
                                               });
            }
        }

        /// <summary>
        /// The question count stays within 1 to 6 through this command and AddQuesNumCommand; for
        /// example, at 6 add is disabled and sub goes to 5.
        /// </summary>
        public DelegateCommand SubQuesNumCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    CurrentQuesNum--;
                },
                                           () =>
                                           {
                                               return (CurrentQuesNum > 1);
                                           });
            }
        }

        public DelegateCommand AddQuesNumCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    CurrentQuesNum++;
                },
                                           () =>
                                               {
                                                   return (CurrentQuesNum < 6);
                                               });
            }
        }

        /// <summary>
        /// 开始答题
        /// </summary>
        public DelegateCommand StartAnswerCmd
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // There is no can-execute check here, so the current values are sent as they
                    // are, including any set directly outside the command limits.
                    var param = new StuAnswerPushParam
                    {
                        QuesType = CurrentQuesType,
                        QuesNum = CurrentQuesNum,
                        QuesOptinNum = CurrentQuesOptionNum
                    };


                    if (OnStartAnswerClick != null)
                    {
                        OnStartAnswerClick(param);
                    }

                });
            }
        }

        public DelegateCommand CloseCmd
        {
            get
            {
                return new DelegateCommand(() =>
                                               {
                                                   if (OnCloseClick != null)
                                                   {
                                                       OnCloseClick();
                                                   }
                                               });
            }
        }

        #endregion

        #region 构造

        public BeforeAnswerViewModel()
        {
            // App.BoardWindow and its BoardView must exist when this view model is built; the
            // board's editing control is captured as an image, and a thumbnail of it becomes
            // SmallBoardImg.
            var ms = Utils.GetJpgImagenew(App.BoardWindow.BoardView.ContainEditControl, 64, 1d);
            SmallBoardImg = new ImageBrush(Utils.GetThumbnailImage(ms, 384, 232));
        }

        #endregion
    }
}
