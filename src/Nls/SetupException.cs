namespace Agilent.B1500.Nls
{
    /// <summary>
    /// The instrument could not be set up; the shell stays at the workspace selector.
    /// </summary>
    public class SetupException : NlsException
    {
        public SetupException(string nlsMessage) : base(nlsMessage)
        {
        }
    }

    /// <summary>
    /// The instrument's firmware does not fit the program; the program ends.
    /// </summary>
    public class IncompatibleFwException : NlsException
    {
        public IncompatibleFwException(string nlsMessage) : base(nlsMessage)
        {
        }
    }

    /// <summary>
    /// Refuses an operation while a self-calibration runs.
    /// </summary>
    public class CalibratingException : NlsException
    {
        public CalibratingException() : base("The instrument is calibrating. Try again when the calibration has finished.")
        {
        }
    }
}
