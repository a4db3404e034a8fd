// Stand-in for the instrument service: workspaces (a folder each under the data folder) and the test
// bench, whose console sweeps SMU1 over the stand-in device under test, a resistor of
// INSTRUMENT_DUT_OHMS.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Agilent.B1500.Nls;
using Agilent.B1500.Profile;
using Agilent.B1500.Workspace.ServiceInterface;
using Agilent.B1500.Test.Bench.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;

namespace Agilent.B1500.Session
{
    internal class Workspace : IWorkspace
    {
        internal Workspace(string name, string folder)
        {
            Name = name;
            Folder = folder;
        }

        public string Name { get; private set; }
        internal string Folder { get; private set; }
    }

    /// <summary>
    /// The workspace folders; the default name and the "open directly" flag are kept in a file of
    /// the data folder.
    /// </summary>
    internal class WorkspaceManagement : IWorkspaceManagement
    {
        private readonly InstrumentService service;

        internal WorkspaceManagement(InstrumentService service)
        {
            this.service = service;
        }

        private string Root
        {
            get { return Path.Combine(service.DataFolder, "Workspaces"); }
        }

        private string SettingsPath
        {
            get { return Path.Combine(service.DataFolder, "workspaces.txt"); }
        }

        /// <summary>
        /// Line 1: the default workspace; line 2: "direct" to open it directly.
        /// </summary>
        private string[] ReadSettings()
        {
            string[] lines = File.Exists(SettingsPath) ? File.ReadAllLines(SettingsPath) : new string[0];
            return new string[] { lines.Length > 0 ? lines[0] : string.Empty, lines.Length > 1 ? lines[1] : string.Empty };
        }

        private void WriteSettings(string defaultName, bool direct)
        {
            File.WriteAllLines(SettingsPath, new string[] { defaultName, direct ? "direct" : string.Empty });
        }

        public IWorkspace CurrentWorkspace
        {
            get { return service.CurrentWorkspace; }
        }

        public void CloseCurrentWorkspace()
        {
            if (service.CurrentWorkspace != null) service.Log("Workspace closed: " + service.CurrentWorkspace.Name);
            service.Bench = null;
            service.CurrentWorkspace = null;
        }

        public string[] WorkspaceNames
        {
            get
            {
                if (!Directory.Exists(Root)) return new string[0];
                string[] names = Array.ConvertAll(Directory.GetDirectories(Root), Path.GetFileName);
                Array.Sort(names);
                return names;
            }
        }

        public void OpenWorkspace(string name)
        {
            if (name == null || name.Trim().Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Invalid workspace name: " + name);
            string folder = Path.Combine(Root, name);
            Directory.CreateDirectory(folder);
            service.CurrentWorkspace = new Workspace(name, folder);
            WriteSettings(name, OpensDefaultDirectly);
            service.Log("Workspace opened: " + name);
        }

        public string DefaultWorkspaceName
        {
            get
            {
                string name = ReadSettings()[0];
                return name.Length > 0 && Directory.Exists(Path.Combine(Root, name)) ? name : null;
            }
        }

        public bool OpensDefaultDirectly
        {
            get { return ReadSettings()[1] == "direct"; }
            set { WriteSettings(ReadSettings()[0], value); }
        }
    }

    /// <summary>
    /// The bench of a workspace: the working setup is kept in the workspace folder.
    /// </summary>
    internal class TestBench : ITestBench, ITestFixtures, ITestFixture
    {
        private readonly Workspace workspace;
        private ITestSetup setup;

        internal TestBench(InstrumentService service, Workspace workspace)
        {
            this.workspace = workspace;
            Console = new TestConsole(service, this);
            MatrixConnections = new int[4];
            if (File.Exists(SetupPath))
                setup = TestSetup.Load(SetupPath);
            else
                Setup = new TestSetup(new TestProfile("IV Sweep", "Voltage sweep on SMU1 measuring its current."), 0, 1, 0.1, 0.1);
        }

        private string SetupPath
        {
            get { return Path.Combine(workspace.Folder, "WorkingSetup.xml"); }
        }

        public ITestConsole Console { get; private set; }

        public ITestFixtures Fixtures
        {
            get { return this; }
        }

        public ITestFixture Working
        {
            get { return this; }
        }

        public ITestSetup Setup
        {
            get { return setup; }
            set
            {
                value.Save(SetupPath);
                setup = value;
            }
        }

        public int[] MatrixConnections { get; set; }

        public string RecordDirectory
        {
            get { return Path.Combine(workspace.Folder, "Records"); }
        }
    }

    /// <summary>
    /// Sweeps the working setup on a background thread: I = V / R, clamped at the compliance.
    /// </summary>
    internal class TestConsole : ITestConsole
    {
        private readonly InstrumentService service;
        private readonly TestBench bench;
        private volatile States state = States.Void;

        internal TestConsole(InstrumentService service, TestBench bench)
        {
            this.service = service;
            this.bench = bench;
        }

        public States State
        {
            get { return state; }
        }

        public event EventHandler StateChanged;

        public ITestResult Result { get; private set; }

        public void Run()
        {
            lock (this)
            {
                if (state != States.Void) throw new InvalidOperationException("A test is running.");
                state = States.Running;
            }
            ITestSetup setup = bench.Setup;
            RaiseStateChanged();
            Thread thread = new Thread(delegate() { Sweep(setup); });
            thread.IsBackground = true;
            thread.Start();
        }

        private void Sweep(ITestSetup setup)
        {
            int count = (int)Math.Floor(Math.Abs(setup.Stop - setup.Start) / setup.Step + 1e-9) + 1;
            double direction = setup.Stop < setup.Start ? -1 : 1;
            double[] voltages = new double[count];
            double[] currents = new double[count];
            bool clamped = false;
            for (int k = 0; k < count; k++)
            {
                // The forced voltage, at the 1 uV resolution the instrument reports.
                double v = Math.Round(setup.Start + direction * k * setup.Step, 6);
                double i = v / service.DutOhms;
                if (Math.Abs(i) > setup.Compliance)
                {
                    i = Math.Sign(i) * setup.Compliance;
                    clamped = true;
                }
                voltages[k] = v;
                currents[k] = i;
                Thread.Sleep(20);
            }
            Result = new TestResult(setup, DateTime.Now, voltages, currents);
            if (clamped) service.RuntimeError = new NlsException("SMU1 reached compliance.");
            state = States.Void;
            RaiseStateChanged();
        }

        private void RaiseStateChanged()
        {
            EventHandler handler = StateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void ThrowRuntimeException()
        {
            NlsException error = service.RuntimeError;
            service.RuntimeError = null;
            if (error != null) throw error;
        }
    }

    internal class TestResult : ITestResult
    {
        internal TestResult(ITestSetup setup, DateTime time, double[] voltages, double[] currents)
        {
            Setup = setup;
            Time = time;
            Voltages = voltages;
            Currents = currents;
        }

        public ITestSetup Setup { get; private set; }
        public DateTime Time { get; private set; }
        public double[] Voltages { get; private set; }
        public double[] Currents { get; private set; }
    }
}

namespace Agilent.B1500.Profile
{
    /// <summary>
    /// The name and description of a test setup.
    /// </summary>
    public class TestProfile
    {
        public TestProfile(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
    }
}

namespace Agilent.B1500.Test.Methods.ServiceInterface
{
    /// <summary>
    /// A named voltage sweep on SMU1, kept as XML.
    /// </summary>
    public class TestSetup : ITestSetup
    {
        public TestSetup(TestProfile profile, double start, double stop, double step, double compliance)
        {
            Profile = profile;
            Start = start;
            Stop = stop;
            Step = step;
            Compliance = compliance;
        }

        public TestProfile Profile { get; private set; }
        public double Start { get; private set; }
        public double Stop { get; private set; }
        public double Step { get; private set; }
        public double Compliance { get; private set; }

        public void Save(string path)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("TestSetup");
            root.SetAttribute("name", Profile.Name);
            root.SetAttribute("description", Profile.Description);
            XmlElement sweep = document.CreateElement("Sweep");
            sweep.SetAttribute("start", Start.ToString("R", CultureInfo.InvariantCulture));
            sweep.SetAttribute("stop", Stop.ToString("R", CultureInfo.InvariantCulture));
            sweep.SetAttribute("step", Step.ToString("R", CultureInfo.InvariantCulture));
            sweep.SetAttribute("compliance", Compliance.ToString("R", CultureInfo.InvariantCulture));
            root.AppendChild(sweep);
            document.AppendChild(root);
            document.Save(path);
        }

        /// <summary>
        /// Reads a setup written by Save; anything else throws.
        /// </summary>
        public static TestSetup Load(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlElement root = document.DocumentElement;
            XmlElement sweep = root["Sweep"];
            if (root.Name != "TestSetup" || sweep == null) throw new InvalidDataException(path + " is not a test setup.");
            TestSetup setup = new TestSetup(new TestProfile(root.GetAttribute("name"), root.GetAttribute("description")),
                Number(sweep, "start"), Number(sweep, "stop"), Number(sweep, "step"), Number(sweep, "compliance"));
            if (!(setup.Step > 0) || !(setup.Compliance > 0)) throw new InvalidDataException(path + " has no valid sweep.");
            return setup;
        }

        private static double Number(XmlElement element, string name)
        {
            return double.Parse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
