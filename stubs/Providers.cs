// Stand-in for the instrument service: the session, its service entry and providers, and the
// reference holders. In process they hold and drop references, nothing more.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.B1500.Logging.ServiceInterface;
using Agilent.B1500.Instrumentation.Configuration.ServiceInterface;
using Agilent.B1500.Workspace.ServiceInterface;
using Agilent.B1500.Test.Bench.ServiceInterface;

namespace Agilent.B1500.Session
{
    /// <summary>
    /// The entry to the service's functions.
    /// </summary>
    public interface IServiceEntry
    {
        ConfigurationServiceProvider ConfigurationServiceProvider { get; }
        LoggingServiceProvider LoggingServiceProvider { get; }
        WorkspaceServiceProvider WorkspaceServiceProvider { get; }
        TestBenchServiceProvider TestBenchServiceProvider { get; }
        DialogboxServiceProvider DialogboxServiceProvider { get; }
    }

    /// <summary>
    /// Shows the service's message boxes.
    /// </summary>
    public class DialogboxServiceProvider
    {
        /// <summary>
        /// Shows the message in a message box and waits until the user closes it.
        /// </summary>
        public void Show(string message)
        {
            MessageBox.Show(message);
        }
    }
}

namespace Agilent.B1500.Session
{
    /// <summary>
    /// Log-on to the service: Logon starts the stand-in service on its data folder.
    /// </summary>
    public class StaSession
    {
        private InstrumentService service;

        /// <summary>
        /// Starts the service. An IO failure creating the data folder propagates.
        /// </summary>
        public void Logon()
        {
            service = InstrumentService.Start();
        }

        public void Logoff()
        {
            if (service != null)
            {
                service.Stop();
                service = null;
            }
        }

        public IServiceEntry ServiceEntry
        {
            get { return service; }
        }
    }

    /// <summary>
    /// A provider of the service's functions.
    /// </summary>
    public abstract class ServiceProvider
    {
        private protected readonly InstrumentService service;

        internal ServiceProvider(InstrumentService service)
        {
            this.service = service;
        }
    }

    public class ConfigurationServiceProvider : ServiceProvider
    {
        internal ConfigurationServiceProvider(InstrumentService service) : base(service)
        {
        }

        public IConfiguration Configuration
        {
            get { return service.Configuration; }
        }
    }

    public class LoggingServiceProvider : ServiceProvider
    {
        internal LoggingServiceProvider(InstrumentService service) : base(service)
        {
        }

        public ILogWriter CreateLogWriter()
        {
            return new LogWriter(service);
        }

        public ILogReader CreateLogReader()
        {
            return new LogReader(service);
        }
    }

    public class WorkspaceServiceProvider : ServiceProvider
    {
        internal WorkspaceServiceProvider(InstrumentService service) : base(service)
        {
        }

        public IWorkspaceManagement CreateWorkspaceManagement()
        {
            return new WorkspaceManagement(service);
        }
    }

    public class TestBenchServiceProvider : ServiceProvider
    {
        internal TestBenchServiceProvider(InstrumentService service) : base(service)
        {
        }

        /// <summary>
        /// Creates the bench of the current workspace.
        /// </summary>
        public ITestBench CreateTestBench()
        {
            if (service.CurrentWorkspace == null) throw new InvalidOperationException("No workspace is open.");
            return service.Bench = new TestBench(service, service.CurrentWorkspace);
        }
    }

    /// <summary>
    /// Keeps the service's objects referenced for the session.
    /// </summary>
    public class MultiAutoRefHolder : IDisposable
    {
        private readonly List<object> references = new List<object>();

        protected void AddAutoRef(object target)
        {
            references.Add(target);
            AutoRef.Sponsor(target);
        }

        protected void RemoveAutoRef(object target)
        {
            references.Remove(target);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) references.Clear();
        }
    }

    /// <summary>
    /// The references sponsored for the session.
    /// </summary>
    public static class AutoRef
    {
        private static readonly List<object> sponsored = new List<object>();

        internal static void Sponsor(object target)
        {
            lock (sponsored) sponsored.Add(target);
        }

        public static void ClearSponsorship()
        {
            lock (sponsored) sponsored.Clear();
        }
    }
}
