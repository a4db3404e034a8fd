// Stand-in for the instrument service: the interfaces through which the shell reaches the
// instrument and its service. The in-process implementation is in the other files of stubs/.
using System;
using System.Threading;
using Agilent.B1500.Profile;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Functions.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;

namespace Agilent.B1500.Logging.ServiceInterface
{
    /// <summary>
    /// Appends records to the service's log.
    /// </summary>
    public interface ILogWriter
    {
        void Write(LogRecord record);
        void Close();
    }

    /// <summary>
    /// Reads the records of the service's log back.
    /// </summary>
    public interface ILogReader
    {
        LogRecord[] Read();
        void Close();
    }
}

namespace Agilent.B1500.Instrumentation.Configuration.ServiceInterface
{
    /// <summary>
    /// The instrument models the service can drive.
    /// </summary>
    public enum SpaModel
    {
        AgB1500A,
        AgB1505A,
        Ag4155B,
        Ag4155C,
        Ag4156B,
        Ag4156C
    }

    /// <summary>
    /// The instrument's configuration: model, modules, standby group and standby state.
    /// </summary>
    public interface IConfiguration
    {
        SpaModel QuerySpaModel();

        /// <summary>
        /// The names of the instrument's modules.
        /// </summary>
        string[] Modules { get; }

        /// <summary>
        /// The modules in the standby group.
        /// </summary>
        string[] StandbyGroup { get; set; }

        StandbyStates Standby { get; set; }
    }

    /// <summary>
    /// Configuration of the B15xx models.
    /// </summary>
    public interface IAgB1500AConfiguration : IConfiguration
    {
        ICalibration Calibration { get; }
    }

    /// <summary>
    /// Configuration of the 415x models.
    /// </summary>
    public interface IAg415xConfiguration : IConfiguration
    {
        ICalibration Calibration { get; }
    }
}

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface
{
    /// <summary>
    /// Standby state of the standby group.
    /// </summary>
    public enum StandbyStates
    {
        Off,
        On
    }
}

namespace Agilent.B1500.Instrumentation.Models.Spa.Functions.ServiceInterface
{
    /// <summary>
    /// Self-calibration and SMU zero cancel of the instrument.
    /// </summary>
    public interface ICalibration
    {
        /// <summary>
        /// True while a self-calibration runs.
        /// </summary>
        bool Calibrating { get; }

        IRegularCalibration Automation { get; }

        /// <summary>
        /// Starts a self-calibration on a background thread and returns at once.
        /// </summary>
        void Calibrate();

        bool SmuZeroCancel { get; set; }
    }

    /// <summary>
    /// The periodic automatic calibration.
    /// </summary>
    public interface IRegularCalibration
    {
        bool Enabled { get; set; }

        /// <summary>
        /// True once a calibration is due and has not run.
        /// </summary>
        bool Suspending { get; }

        /// <summary>
        /// Signalled each time a calibration falls due.
        /// </summary>
        WaitHandle Alarmed { get; }

        /// <summary>
        /// Starts the due calibration and clears Suspending.
        /// </summary>
        void Calibrate();
    }
}

namespace Agilent.B1500.Workspace.ServiceInterface
{
    /// <summary>
    /// An open workspace.
    /// </summary>
    public interface IWorkspace
    {
        string Name { get; }
    }

    /// <summary>
    /// The workspaces kept by the service, a folder each.
    /// </summary>
    public interface IWorkspaceManagement
    {
        IWorkspace CurrentWorkspace { get; }

        void CloseCurrentWorkspace();

        string[] WorkspaceNames { get; }

        /// <summary>
        /// Opens the named workspace, creating it when missing; it becomes the default one.
        /// </summary>
        void OpenWorkspace(string name);

        /// <summary>
        /// The last opened workspace, or null.
        /// </summary>
        string DefaultWorkspaceName { get; }

        /// <summary>
        /// Persisted: open the default workspace directly at the next start.
        /// </summary>
        bool OpensDefaultDirectly { get; set; }
    }
}

namespace Agilent.B1500.Test.Bench.ServiceInterface
{
    /// <summary>
    /// State of the test console.
    /// </summary>
    public enum States
    {
        Void,
        Running
    }

    /// <summary>
    /// The bench of the current workspace.
    /// </summary>
    public interface ITestBench
    {
        ITestConsole Console { get; }
        ITestFixtures Fixtures { get; }

        /// <summary>
        /// Switching matrix: the pin each SMU is connected to, 0 for none.
        /// </summary>
        int[] MatrixConnections { get; set; }

        /// <summary>
        /// The workspace folder where results are recorded.
        /// </summary>
        string RecordDirectory { get; }
    }

    /// <summary>
    /// Runs the working setup.
    /// </summary>
    public interface ITestConsole
    {
        States State { get; }

        /// <summary>
        /// Raised on the run's thread when State changes.
        /// </summary>
        event EventHandler StateChanged;

        /// <summary>
        /// Starts the working setup on a background thread.
        /// </summary>
        void Run();

        /// <summary>
        /// The last finished run, or null.
        /// </summary>
        ITestResult Result { get; }

        /// <summary>
        /// Throws the held runtime error as an NlsException and clears it; does nothing when none is held.
        /// </summary>
        void ThrowRuntimeException();
    }

    public interface ITestFixtures
    {
        ITestFixture Working { get; }
    }

    public interface ITestFixture
    {
        /// <summary>
        /// Setting it keeps it in the workspace.
        /// </summary>
        ITestSetup Setup { get; set; }
    }

    /// <summary>
    /// The points of a finished run.
    /// </summary>
    public interface ITestResult
    {
        ITestSetup Setup { get; }
        DateTime Time { get; }
        double[] Voltages { get; }
        double[] Currents { get; }
    }
}

namespace Agilent.B1500.Test.Methods.ServiceInterface
{
    /// <summary>
    /// A named voltage sweep on SMU1. TestSetup.Load reads one written by Save.
    /// </summary>
    public interface ITestSetup
    {
        TestProfile Profile { get; }
        double Start { get; }
        double Stop { get; }
        double Step { get; }
        double Compliance { get; }

        /// <summary>
        /// Writes the setup as XML.
        /// </summary>
        void Save(string path);
    }
}
