namespace MireRa.Modules.Login
{
    /// <summary>
    /// Step of the voiceprint login view (VprLoginViewModel.OnNotifyEvent).
    /// </summary>
    public enum VprStatus
    {
        /// <summary>Before recording.</summary>
        ToPre,
        /// <summary>Recording the voice.</summary>
        ToCap,
        /// <summary>Identifying the speaker.</summary>
        ToReg,
        ToRegSuccess,
        ToRegFailed,
        ToNetError,
        /// <summary>The login is over.</summary>
        End
    }

    /// <summary>
    /// Step of the voiceprint enrolment view (VprSetViewModel.OnNotifyEvent).
    /// </summary>
    public enum VprSetStatus
    {
        /// <summary>Before recording.</summary>
        ToPre,
        /// <summary>Recording a sample.</summary>
        ToCap,
        /// <summary>Between samples: the next sentence to read.</summary>
        ToStep,
        ToCapSuccess,
        ToCapFailed,
        /// <summary>Enrolling the samples.</summary>
        ToReg,
        ToRegSuccess,
        ToRegFailed,
        ToNetError
    }
}
