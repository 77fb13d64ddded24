/*
 * Hosts the in-progress voting screen as a two-sided panel: a front with the live vote and a back
 * with details, swapped by EffectTurn page turns. Init subscribes to both panel view models. Close
 * and stop requests from the front are re-raised as this view's events, while view-detail and
 * return only flip between the panels.
 */
using MireRa.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.InterVote
{
    public partial class AnsweringView : UserControl
    {
        public EffectTurn et;

        public VotingViewFront votingFront = new VotingViewFront();
        public VotingViewBehind votingBehind = new VotingViewBehind();

        public event Action OnCloseClick;
        public event Action OnStopAnswer;

        public AnsweringView()
        {
            InitializeComponent();

            et = new EffectTurn(this);
            // The front panel is shown first; both panels are created with the view and reused on
            // every turn.
            this.Content = votingFront;
            // Handlers are wired on Loaded, not in the constructor. Init removes each handler before
            // adding it, so repeated Loaded or direct Init calls keep a single copy of each handler.
            this.Loaded += AnsweringView_Loaded;
        }

        void AnsweringView_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        /// <summary>
        /// These casts rely on VotingViewFront and VotingViewBehind setting their own view models
        /// as DataContext in their constructors.
        /// </summary>
        public void Init()
        {
            (votingFront.DataContext as VotingFrontViewModel).OnCloseClick -= AnsweringViewModel_OnCloseClick;
            (votingFront.DataContext as VotingFrontViewModel).OnCloseClick += AnsweringViewModel_OnCloseClick;
            (votingFront.DataContext as VotingFrontViewModel).OnStopAnswer -= AnsweringViewModel_OnStopAnswer;
            (votingFront.DataContext as VotingFrontViewModel).OnStopAnswer += AnsweringViewModel_OnStopAnswer;
            (votingFront.DataContext as VotingFrontViewModel).OnViewDetail -= AnsweringViewModel_OnViewDetail;
            (votingFront.DataContext as VotingFrontViewModel).OnViewDetail += AnsweringViewModel_OnViewDetail;

            (votingBehind.DataContext as VotingBehindViewModel).OnReturnClick -= AnsweringViewModel_OnReturnClick;
            (votingBehind.DataContext as VotingBehindViewModel).OnReturnClick += AnsweringViewModel_OnReturnClick;
        }

        private void AnsweringViewModel_OnStopAnswer()
        {
            if (OnStopAnswer != null)
            {
                OnStopAnswer();
            }
        }

        private void AnsweringViewModel_OnCloseClick()
        {
            if (OnCloseClick != null)
            {
                OnCloseClick();
            }
        }

        /// <summary>
        /// Front to back turns Right, and the return in AnsweringViewModel_OnReturnClick turns
        /// Left, the opposite direction.
        /// </summary>
        public void AnsweringViewModel_OnViewDetail()
        {
            et.TurnPage(votingFront, votingBehind, TurnType.Right);
        }

        public void AnsweringViewModel_OnReturnClick()
        {
            et.TurnPage(votingBehind, votingFront, TurnType.Left);
        }

    }
}
