/*
 * Shows, in a borderless translucent window, the result view of the exercise sent from the current
 * board page. ReLoadContend looks up that page's SingleBoardTestModel in InterCoursewareManage and
 * wraps the chosen view in a centred frame. CreateResultView picks the view from the
 * IsMakeByTAuthor flag and the exercise's Tir entry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Modules.FuncMenu.InnerResultView;

namespace MireRa.Modules.FuncMenu
{
    /// <summary>
    /// Full-screen window of an HTML exercise sent from the current board page: progress while
    /// the class answers, results once it has ended. It shows the result view that fits the
    /// question type; the view's close button closes the window.
    /// </summary>
    public class InterCoursewareWindow : Window
    {
        public InterCoursewareWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Alpha 0xCC is 204 of 255, about 80 percent, which gives a dark veil over what lies
            // behind the window.
            Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x00, 0x00, 0x00));
        }

        /// <summary>
        /// Builds the result view of the current page's exercise into <paramref name="window"/>.
        /// </summary>
        public void ReLoadContend(InterCoursewareWindow window)
        {
            // Always uses the board page that is current at call time.
            SingleBoardTestModel model = InterCoursewareManage.Instance.GetBoardTestData(Course.Instance.CurrentBoard.PageGuid);
            if (model == null)
            {
                // When no exercise was sent from the page, the window keeps its previous content.
                return;
            }
            UserControl view = CreateResultView(model);
            Border frame = new Border
            {
                Width = 860,
                Height = 480,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = view
            };
            // The frame replaces the whole content of the given window.
            window.Content = frame;
        }

        private UserControl CreateResultView(SingleBoardTestModel model)
        {
            // This is checked before any question type, so an exercise with IsMakeByTAuthor set
            // gets this view whatever its type.
            if (model.IsMakeByTAuthor)
            {
                TAuthorTypeControl tauthor = new TAuthorTypeControl();
                // OnCloseNotify is bound to this instance's Close, as it is for every view below.
                tauthor.OnCloseNotify = Close;
                return tauthor;
            }
            // An empty QuestionType skips the lookup, so that exercise falls through to
            // OtherTypeControl.
            TirModel tir = string.IsNullOrEmpty(model.QuestionType) ? null : TirManager.Instance.GetTirByName(model.QuestionType);
            string tirId = tir == null ? null : tir.TirId;
            if (tirId == "t0")
            {
                SingleTypeControl single = new SingleTypeControl();
                single.OnCloseNotify = Close;
                return single;
            }
            if (tirId == "t1")
            {
                MultiTypeControl multi = new MultiTypeControl();
                multi.OnCloseNotify = Close;
                return multi;
            }
            if (tirId == "t3")
            {
                JudgementTypeControl judgement = new JudgementTypeControl();
                judgement.OnCloseNotify = Close;
                return judgement;
            }
            // Categories are checked only after the ids, so an entry with id t0, t1 or t3 gets its
            // id's view whatever its category.
            if (tir != null && tir.AnswersCategory == AnswersCategory.answerList)
            {
                LinkTypeControl link = new LinkTypeControl();
                link.OnCloseNotify = Close;
                return link;
            }
            if (tir != null && tir.AnswersCategory == AnswersCategory.userAnswerList)
            {
                SubjectiveTypeControl subjective = new SubjectiveTypeControl();
                subjective.OnCloseNotify = Close;
                return subjective;
            }
            // Fallback for a missing question type, an unknown Tir, or an id and category that
            // match no case above.
            OtherTypeControl other = new OtherTypeControl();
            other.OnCloseNotify = Close;
            return other;
        }
    }
}
