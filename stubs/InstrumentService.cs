// Stand-in for the instrument service and the instrument (a server that commands a device, which
// can't be had here): one in-process service on a data folder. Settings are environment variables:
// INSTRUMENT_MODEL, INSTRUMENT_DATA, INSTRUMENT_AUTOCAL_SECONDS, INSTRUMENT_DUT_OHMS (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Agilent.B1500.Nls;
using Agilent.B1500.Session;
using Agilent.B1500.Logging.ServiceInterface;
using Agilent.B1500.Instrumentation.Configuration.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Functions.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;

namespace Agilent.B1500.Session
{
    /// <summary>
    /// The stand-in service: settings, data folder, log, configuration, current workspace and bench.
    /// </summary>
    internal class InstrumentService : IServiceEntry
    {
        private readonly object logLock = new object();

        private InstrumentService(string dataFolder, SpaModel model, double autoCalSeconds, double dutOhms)
        {
            DataFolder = dataFolder;
            DutOhms = dutOhms;
            Configuration = (model == SpaModel.AgB1500A || model == SpaModel.AgB1505A)
                ? (InstrumentConfiguration)new B15xxConfiguration(this, model, autoCalSeconds)
                : new A415xConfiguration(this, model, autoCalSeconds);
        }

        /// <summary>
        /// Reads the settings and starts the service on its data folder.
        /// </summary>
        internal static InstrumentService Start()
        {
            string dataFolder = Setting("INSTRUMENT_DATA",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InstrumentService"));
            SpaModel model = (SpaModel)Enum.Parse(typeof(SpaModel), Setting("INSTRUMENT_MODEL", "AgB1500A"));
            double autoCalSeconds = double.Parse(Setting("INSTRUMENT_AUTOCAL_SECONDS", "1800"), CultureInfo.InvariantCulture);
            double dutOhms = double.Parse(Setting("INSTRUMENT_DUT_OHMS", "1000"), CultureInfo.InvariantCulture);

            Directory.CreateDirectory(dataFolder);
            InstrumentService service = new InstrumentService(dataFolder, model, autoCalSeconds, dutOhms);
            service.Log("Service started: " + model);
            return service;
        }

        private static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        internal void Stop()
        {
            Configuration.Automation.Dispose();
            Log("Service stopped");
        }

        internal string DataFolder { get; private set; }
        internal double DutOhms { get; private set; }
        internal InstrumentConfiguration Configuration { get; private set; }
        internal Workspace CurrentWorkspace { get; set; }
        internal TestBench Bench { get; set; }

        /// <summary>
        /// The runtime error the console holds, or null.
        /// </summary>
        internal NlsException RuntimeError { get; set; }

        internal string LogPath
        {
            get { return Path.Combine(DataFolder, "installation.log"); }
        }

        /// <summary>
        /// Appends a time-stamped line to the service's log.
        /// </summary>
        internal void Log(string message)
        {
            lock (logLock)
            {
                File.AppendAllText(LogPath,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "  " + message + Environment.NewLine);
            }
        }

        public ConfigurationServiceProvider ConfigurationServiceProvider
        {
            get { return new ConfigurationServiceProvider(this); }
        }

        public LoggingServiceProvider LoggingServiceProvider
        {
            get { return new LoggingServiceProvider(this); }
        }

        public WorkspaceServiceProvider WorkspaceServiceProvider
        {
            get { return new WorkspaceServiceProvider(this); }
        }

        public TestBenchServiceProvider TestBenchServiceProvider
        {
            get { return new TestBenchServiceProvider(this); }
        }

        public DialogboxServiceProvider DialogboxServiceProvider
        {
            get { return new DialogboxServiceProvider(); }
        }
    }

    internal class LogWriter : ILogWriter
    {
        private InstrumentService service;

        internal LogWriter(InstrumentService service)
        {
            this.service = service;
            File.AppendAllText(service.LogPath, string.Empty);
        }

        public void Write(LogRecord record)
        {
            if (service == null) throw new ObjectDisposedException("LogWriter");
            service.Log(record.Message);
        }

        public void Close()
        {
            service = null;
        }
    }

    internal class LogReader : ILogReader
    {
        private InstrumentService service;

        internal LogReader(InstrumentService service)
        {
            this.service = service;
        }

        public LogRecord[] Read()
        {
            if (service == null) throw new ObjectDisposedException("LogReader");
            if (!File.Exists(service.LogPath)) return new LogRecord[0];
            return Array.ConvertAll(File.ReadAllLines(service.LogPath), delegate (string line) { return new LogRecord(line); });
        }

        public void Close()
        {
            service = null;
        }
    }

    /// <summary>
    /// The instrument: four SMUs, standby group, standby state and calibration.
    /// </summary>
    internal class InstrumentConfiguration : IConfiguration
    {
        private readonly InstrumentService service;
        private readonly SpaModel model;
        private string[] standbyGroup = new string[0];
        private StandbyStates standby = StandbyStates.Off;

        internal InstrumentConfiguration(InstrumentService service, SpaModel model, double autoCalSeconds)
        {
            this.service = service;
            this.model = model;
            Calibration = new Calibration(service);
            Automation = new RegularCalibration(service, Calibration, autoCalSeconds);
        }

        public SpaModel QuerySpaModel()
        {
            return model;
        }

        public string[] Modules
        {
            get { return new string[] { "SMU1", "SMU2", "SMU3", "SMU4" }; }
        }

        /// <summary>
        /// Refused while standby is on; the refusal is also held as the console's runtime error.
        /// </summary>
        public string[] StandbyGroup
        {
            get { return (string[])standbyGroup.Clone(); }
            set
            {
                if (standby != StandbyStates.Off)
                    throw service.RuntimeError = new NlsException("The standby group can't be changed while standby is on.");
                standbyGroup = (string[])value.Clone();
                service.Log("Standby group: " + string.Join(", ", standbyGroup));
            }
        }

        public StandbyStates Standby
        {
            get { return standby; }
            set
            {
                standby = value;
                service.Log("Standby " + value);
            }
        }

        public Calibration Calibration { get; private set; }
        internal RegularCalibration Automation { get; private set; }
    }

    internal class B15xxConfiguration : InstrumentConfiguration, IAgB1500AConfiguration
    {
        internal B15xxConfiguration(InstrumentService service, SpaModel model, double autoCalSeconds)
            : base(service, model, autoCalSeconds)
        {
        }

        ICalibration IAgB1500AConfiguration.Calibration
        {
            get { return Calibration; }
        }
    }

    internal class A415xConfiguration : InstrumentConfiguration, IAg415xConfiguration
    {
        internal A415xConfiguration(InstrumentService service, SpaModel model, double autoCalSeconds)
            : base(service, model, autoCalSeconds)
        {
        }

        ICalibration IAg415xConfiguration.Calibration
        {
            get { return Calibration; }
        }
    }

    /// <summary>
    /// Self-calibration (a couple of seconds on a background thread) and SMU zero cancel.
    /// </summary>
    internal class Calibration : ICalibration
    {
        private readonly InstrumentService service;
        private volatile bool calibrating;
        private bool smuZeroCancel;

        internal Calibration(InstrumentService service)
        {
            this.service = service;
        }

        public bool Calibrating
        {
            get { return calibrating; }
        }

        public IRegularCalibration Automation
        {
            get { return service.Configuration.Automation; }
        }

        public void Calibrate()
        {
            lock (this)
            {
                if (calibrating) return;
                calibrating = true;
            }
            service.Log("Self-calibration started");
            Thread thread = new Thread(delegate()
            {
                // In this stub a self-calibration only waits two seconds and writes its start and
                // finish to the log file; no instrument is commanded, so the duration and outcome
                // of a real calibration are not imitated.
                Thread.Sleep(TimeSpan.FromSeconds(2));
                service.Log("Self-calibration finished");
                calibrating = false;
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public bool SmuZeroCancel
        {
            get { return smuZeroCancel; }
            set
            {
                smuZeroCancel = value;
                service.Log("SMU zero cancel " + (value ? "ON" : "OFF"));
            }
        }
    }

    /// <summary>
    /// Falls due every INSTRUMENT_AUTOCAL_SECONDS while enabled.
    /// </summary>
    internal class RegularCalibration : IRegularCalibration, IDisposable
    {
        private readonly InstrumentService service;
        private readonly Calibration calibration;
        private readonly AutoResetEvent alarmed = new AutoResetEvent(false);
        private readonly Timer timer;
        private volatile bool suspending;

        internal RegularCalibration(InstrumentService service, Calibration calibration, double seconds)
        {
            this.service = service;
            this.calibration = calibration;
            TimeSpan period = TimeSpan.FromSeconds(seconds);
            timer = new Timer(FallDue, null, period, period);
        }

        private void FallDue(object state)
        {
            if (Enabled)
            {
                suspending = true;
                alarmed.Set();
            }
        }

        public bool Enabled { get; set; }

        public bool Suspending
        {
            get { return suspending; }
        }

        public WaitHandle Alarmed
        {
            get { return alarmed; }
        }

        public void Calibrate()
        {
            suspending = false;
            calibration.Calibrate();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}

namespace Agilent.B1500.Logging.ServiceInterface
{
    /// <summary>
    /// One record of the service's log.
    /// </summary>
    public class LogRecord
    {
        public LogRecord(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
