namespace BelraTro.MireRa.Communication.Data.Command
{
    /// <summary>
    /// End is 0, so an absent field reads as End. Appending keeps existing values stable.
    /// </summary>
    public enum AnswerCardSubCommand
    {
        End,
        Begin,
        ForceCollectPapers,
        NormalSendFinishedNotify,
        Stop = End, Start = Begin, SendStudentAnswer = ForceCollectPapers, SendDataComplete = NormalSendFinishedNotify
    }

    /// <summary>
    /// Explicit values 1 to 5, so 0 means no type was set.
    /// </summary>
    public enum QuestionTypes
    {
        ChoiceByNumber = 1,

        MultipleChoiceByNumber = 2,

        ChoiceByLetter = 3,

        MultipleChoiceByLetter = 4,

        TrueOrFalse = 5,

        Single = ChoiceByLetter, Multi = MultipleChoiceByLetter, Judge = TrueOrFalse,

        /// <summary>A poll: one option per student, no right answer.</summary>
        Vote = 6,

        /// <summary>Fill in the blanks; answered on cards as a multiple choice.</summary>
        Completion = 7
    }
}
