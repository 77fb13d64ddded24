/*
 * Empty view model for the post-answer view; it adds no members to ObservableObject.
 */
using System;
using MireRa.CommonUtils;

namespace MireRa.Modules.InterVote
{
    public class AfterAnswerViewModel : ObservableObject
    {

    }
}
