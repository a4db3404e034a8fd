/*
 * Runs a Windows Forms shell that logs on to the instrument service, prepares configuration and
 * calibration operators, lets the user pick a workspace and then hosts the test operation screen.
 * Main parses the command line, builds the form and the shell, and runs the message loop. The
 * form's Invoking event drives StartUp, which connects with a retry loop and then moves on to
 * workspace selection. Opening a workspace raises WorkspaceOpened, which builds the test bench and
 * test coordinator; closing one tears these down and posts a fresh prompt. The nullable fields are
 * the shared state: most handlers check them for null and do nothing until the matching stage has
 * run.
 */
using System;
using Agilent.B1500.Session;
using Agilent.B1500.Logging.ServiceInterface;
using System.IO;
using Agilent.B1500.Instrumentation.Configuration.ServiceInterface;
using Agilent.B1500.Profile;
using Agilent.B1500.Workspace.ServiceInterface;
using Agilent.B1500.Test.Operation;
using Agilent.B1500.Test.Bench.ServiceInterface;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.GuiModels;
using System.ComponentModel;
using System.Windows.Forms;
using SPC = Agilent.B1500.Instrumentation.Configuration.ServiceInterface.SpaModel;
using Agilent.B1500.GuiModels.Applications;
using Agilent.B1500.Instrumentation.Models.Spa.Functions.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Nls;
using KeyControl;

namespace Agilent.B1500.StaShell
{
	/// <summary>
	/// B1500よりスイープ測定を実行するアプリケーションシェルにて、
	/// 主としてB1500機能へのアクセスを管理し、インターフェース機能を提供する。
	/// </summary>
    public class StaShell : MultiAutoRefHolder
    {
		/// <summary>
		/// アプリケーションのGUIコンポーネント。
		/// </summary>
        private IStaShellUI gui;
		/// <summary>
		/// B1500へのLogon処理でタイムアウトとする時間。
		/// </summary>
        private TimeSpan timeout;

		/// <summary>
		/// B1500へのLogon状態を管理するセッション。
		/// </summary>
        private StaSession session;
		/// <summary>
		/// B1500の機能へのアクセスを提供するサービスエントリ。
		/// </summary>
        private IServiceEntry entry;
		/// <summary>
		/// ログファイルへの書き込みを行うストリーム。
		/// </summary>
        private ILogWriter logWriter;
		/// <summary>
		/// ログファイルを読み込むストリーム。
		/// </summary>
        private ILogReader logReader;
		/// <summary>
		/// B1500のインストルメント構成情報を管理するオブジェクト。
		/// </summary>
        private IConfiguration configuration;
		/// <summary>
		/// 主としてGUI上でのB1500インストルメント構成データ書き換え処理を提供するサービスオペレータ。
		/// </summary>
        private IOnlineConfigurationCoordinator configurationOp;

		/// <summary>
		/// 定期的な自動キャリブレーションを管理するオブジェクト。
		/// </summary>
        private IRegularCalibration autoCal;
		/// <summary>
		/// B1500の機能からインタラプトが要求されたときB1500に変化が生じていることを知らせるオブジェクト。
		/// </summary>
        private AsyncEvent autoCalAlarm;
		/// <summary>
		/// 主として定期的な自動キャリブレーションを実行するサービスオペレータ。
		/// </summary>
        private AutoCalibrationCoordinator autoCalOp;
		/// <summary>
		/// 主として手動キャリブレーションを実行するサービスオペレータ。
		/// </summary>
        private ICalibrationCoordinator calibrationOp;

		/// <summary>
		/// 主としてSMUのスタンバイ制御を実行するサービスオペレータ。
		/// </summary>
        private IStandbyChannelControlCoordinator standbyOp;

		/// <summary>
		/// 現在使用しているワークスペースへのアクセスを提供するワークスペース管理オブジェクト。
		/// </summary>
        private IWorkspaceManagement workspace;
		/// <summary>
		/// 主としてワークスペース管理を実行するサービスオペレータ。
		/// </summary>
        private WorkspaceCoordinator workspaceOp;

		/// <summary>
		/// 試験実行ワークベンチ。
		/// </summary>
        private ITestBench testBench;
		/// <summary>
		/// 主として試験の実行と結果表示に関わり、
		/// 境界条件設定などのユーザインターフェース機能を提供するサービスオペレータ。
		/// </summary>
        private TestOperationCoordinator testOp;

		/// <summary>
		/// キャリブレーション状態へのアクセスを提供するオブジェクト。
		/// </summary>
        private ICalibrationInfo calInfo;

		/// <summary>
		/// StaShellインスタンスを構築する。
		/// </summary>
		/// <param name="gui">アプリケーションのユーザインターフェース機能を定義したGUIコンポーネント。</param>
        public StaShell(IStaShellUI gui)
        {
            // A shell without a form has nothing to wire, so a null form is rejected before any
            // field is touched.
            if (gui == null) throw new ArgumentNullException();

            // フィールドの設定
            this.gui = gui;

            // The form stays hidden while handlers are attached and the connection has not yet
            // been made.
            this.gui.Visible = false;

            // Invoking starts the whole connect-and-navigate sequence; the two exit events are
            // paired so the query can veto before ShutDown runs.
            this.gui.Invoking += new EventHandler(StartUp);
            this.gui.QueryExiting += new CancelEventHandler(RespondExiting);
            this.gui.Exiting += new CancelEventHandler(ShutDown);

            // The query event can veto a workspace close while a test runs; only if it is not
            // cancelled does ClosingWorkspace reach SwitchWorkspace.
            this.gui.QueryClosingWorkspace += new CancelEventHandler(RespondWorkspaceClosing);
            this.gui.ClosingWorkspace += new EventHandler(SwitchWorkspace);

            // GraphList here and ShowingDataDisplaySelected below share the ShowBaseDataDisplay
            // handler, so both routes open the same display.
            this.gui.AdminTool.GraphList += new EventHandler(ShowBaseDataDisplay);
            this.gui.AdminTool.Configuration += new EventHandler(ShowConfiguration);
            this.gui.AdminTool.Calibration += new EventHandler(ShowCalibration);
            this.gui.AdminTool.MatrixOperation += new EventHandler(ShowMatrixOperation);
            // The admin tool button and the status indicator's standby click both lead to
            // ShowStandbyChannel.
            this.gui.AdminTool.Standby += new EventHandler(ShowStandbyChannel);

            // Import and export follow a query-then-act pattern: the Query handlers set Cancel or
            // a default path, and the Selected handlers do the work with the chosen path.
            this.gui.QueryTestSetupTransport += new CancelEventHandler(RespondTestSetupTransport);
            this.gui.TestSetupImportSelected += new FileOp.EventHandler(ImportTestSetup);
            this.gui.QueryTestSetupExportPath += new FileOp.EventHandler(RespondTestSetupExportPath);
            this.gui.TestSetupExportSelected += new FileOp.EventHandler(ExportTestSetup);

            // Saving data is gated twice, first on whether the content supports saving at all and
            // then on whether saving is allowed right now.
            this.gui.QueryDataSaveSupport += new CancelEventHandler(RespondDataSaveSupport);
            this.gui.QueryDataSaving += new CancelEventHandler(RespondDataSaving);
            this.gui.QueryDataSavePath += new FileOp.EventHandler(RespondDataSavePath);
            this.gui.DataSaveSelected += new FileOp.EventHandler(SaveData);

            this.gui.ShowingDataDisplaySelected += new EventHandler(ShowBaseDataDisplay);
            this.gui.ManagingDataDisplaySelected += new EventHandler(ManageDataDisplay);
            this.gui.ChangingDataDisplayPropertiesSelected += new EventHandler(ChangeDataDisplayProperties);

            // These three help entries forward to the configuration operator or the test
            // coordinator, each of which may still be null.
            this.gui.ShowingInstrumentSelected += new EventHandler(ShowMainFrameInfo);
            this.gui.ShowingAboutTestSelected += new EventHandler(ShowTestDescription);
            this.gui.ShowingOnlineManualSelected += new EventHandler(ShowOnlineManual);

            // The popup handlers refresh menu enabled and checked states just before the menus
            // open.
            this.gui.PopupHelpMenu += new EventHandler(PopupHelpMenu);
            this.gui.PopupDataDisplayMenu += new EventHandler(PopupDataDisplayMenu);

			// TestResultビューがBusyステータスの状態で本画面がactivateされた場合には
			// 警告的な意味でTestResult画面を消去する。
			this.gui.Activated += new EventHandler(this.CloseTestResultEditor);

			// ワークスペース選択画面での[Enter]キー操作
			this.gui.KeyPress += new KeyPressEventHandler(KeyPressed);

            // The status bar indicators give shortcut access; AutoExportClicked and
            // AutoRecordClicked both open the same setup.
            this.gui.StatusIndicator.MultiDisplayClicked += new EventHandler(ToggleMultiDisplayEnabled);
            this.gui.StatusIndicator.StandbyClicked += new EventHandler(ShowStandbyChannel);
            this.gui.StatusIndicator.SmuZeroCancelClicked += new EventHandler(ShowSmuZeroCancelSetup);
            this.gui.StatusIndicator.AutoExportClicked += new EventHandler(ShowAutoExportSetup);
            // StandbyClicked and SmuZeroCancelClicked reuse the handlers behind the admin tool's
            // standby and calibration dialogs.
            this.gui.StatusIndicator.AutoRecordClicked += new EventHandler(ShowAutoExportSetup);

            // A zero timeout means Connect gives up after the first failed logon; Main overwrites
            // this through the Timeout property.
            this.timeout = TimeSpan.Zero;

            // Every service reference starts null and is filled in stage by stage: entry and logs
            // in Connect, configuration and auto calibration in Navigate, workspace objects in
            // PromptWorkspace, and the test bench in StartTestOperation.
            this.session = null;

            this.entry = null;
            this.logWriter = null;
            this.logReader = null;
            this.configuration = null;
            this.configurationOp = null;

            this.autoCal = null;
            this.autoCalAlarm = null;
            this.autoCalOp = null;
            this.calibrationOp = null;

            this.standbyOp = null;

            this.workspace = null;
            this.workspaceOp = null;

            this.testBench = null;
            this.testOp = null;

            this.calInfo = null;
        }

		/// <summary>
		/// B1500へのLogon処理でタイムアウトとする時間の取得/設定を行う。
		/// </summary>
        public TimeSpan Timeout
        {
            // Connect compares the time spent retrying against this value, so it bounds how long
            // logon keeps being attempted.
            get { return this.timeout; }
            set { this.timeout = value; }
        }

        /// <summary>
        /// 配下のサービスオペレータを解放します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Subordinate operators are released only on explicit disposal; the finalizer path
            // (disposing false) goes straight to the base class.
            if (disposing) DisposeSubordinates();

            // The base class handles the references registered through AddAutoRef, which are
            // separate from the coordinators released above.
            base.Dispose(disposing);
        }

        /// <summary>
        /// 配下のサービスオペレータを解放します。
        /// </summary>
        private void DisposeSubordinates()
        {
            // Each operator is disposed and then nulled, so a second call (ShutDown followed by
            // Dispose from Main) finds nothing left and does no double disposal.
            if (this.standbyOp != null)
            {
                this.standbyOp.Dispose();
                this.standbyOp = null;
            }

            // The per-workspace operators go first, then the workspace coordinator, calibration
            // operators, the alarm wrapper and finally the configuration operator they all build
            // on.
            if (this.testOp != null)
            {
                this.testOp.Dispose();
                this.testOp = null;
            }
            if (this.workspaceOp != null)
            {
                this.workspaceOp.Dispose();
                this.workspaceOp = null;
            }
            if (this.calibrationOp != null)
            {
                this.calibrationOp.Dispose();
                this.calibrationOp = null;
            }
            if (this.autoCalOp != null)
            {
                this.autoCalOp.Dispose();
                this.autoCalOp = null;
            }
            // Disposing the alarm wrapper before autoCalOp would be another option, but the order
            // here keeps the alarm alive until the auto calibration coordinator is gone.
            if (this.autoCalAlarm != null)
            {
                this.autoCalAlarm.Dispose();
                this.autoCalAlarm = null;
            }
            if (this.configurationOp != null)
            {
                this.configurationOp.Dispose();
                this.configurationOp = null;
            }
        }

        /// <summary>
        /// 起動処理を行います。
        /// </summary>
        private void StartUp(object sender, EventArgs args)
        {
            // イベント文脈内の処理は途中で異なるスレッドがアクセスすることを防ぐ
            this.gui.AssertCopyright(true);

            // The splash state is set before any work so the user sees activity during the logon
            // retries, and every failure path clears it before showing an error.
            try
            {
                // Errors are graded: a setup failure leaves the shell open on workspace selection,
                // an incompatible firmware error exits the application, and any other failure
                // closes the form.
                StartUp();
            }
            catch (SetupException exception)
            {
                // SetupException and IncompatibleFwException are passed to the NlsException
                // overload of WriteLog, so both message and full text are logged; if Connect
                // failed before logWriter existed nothing is written.
                WriteLog(exception);
                gui.AssertCopyright(false);
                // No Close or Exit here: Navigate has already shown workspace selection before
                // rethrowing, so the user can keep working.
                gui.ConfirmError(exception);
            }
            catch (IncompatibleFwException exception)
            {
                WriteLog(exception);
                gui.AssertCopyright(false);
                gui.ConfirmError(exception);
                // Exit is used instead of Close, which goes through the form's exit path including
                // the exit query and ShutDown.
                gui.Exit();
            }
            catch (NlsException exception)
            {
                WriteLog(exception);
                gui.AssertCopyright(false);
                gui.ConfirmError(exception);
                gui.Close();
            }
            catch (Exception exception)
            {
                // Plain exceptions have no localized message, so their full text is logged through
                // the string overload.
                WriteLog(exception.ToString());
                gui.AssertCopyright(false);
                gui.ConfirmError(exception);
                gui.Close();
            }
        }

        /// <summary>
        /// 起動処理を行います。
        /// </summary>
        private void StartUp()
        {
            // Navigate needs entry and the log streams that Connect sets up, so the order cannot
            // be swapped.
            Connect();
            Navigate();
        }

        /// <summary>
        /// 後始末処理を行います。
        /// </summary>
        private void ShutDown(object sender, CancelEventArgs args)
        {
            // The window is hidden first so the user is not left looking at a form whose services
            // are being released.
            try
            {
                gui.Visible = false;

                // Exceptions during teardown are swallowed so the application can finish exiting
                // even if a service call fails.
                ShutDown();
            }
            catch { }
        }

        /// <summary>
        /// 後始末処理を行います。
        /// </summary>
        private void ShutDown()
        {
            // Subordinate operators must be released before the workspace closes, and the
            // workspace must close before the session logs off, because each layer relies on the
            // one below it.
            DisposeSubordinates();
            CloseWorkspace();
            Disconnect();
        }

        /// <summary>
        /// 試験測定が実行中かどうかを判定します。
        /// </summary>
        /// <returns>試験測定が実行中なら true を、そうでなければ false を戻します。</returns>
        private bool IsTestInProgress()
        {
            // Void is the idle console state; any other state counts as a running test, and no
            // bench at all counts as idle.
            return (testBench != null) && (testBench.Console.State != States.Void);
        }

        /// <summary>
        /// スタンバイをオンしているかどうかを判定します。
        /// </summary>
        /// <returns>スタンバイをオンしているなら true を、そうでなければ false を戻します。</returns>
        private bool IsStandbyOn()
        {
            // With no standby operator (the dialog never opened in this workspace) standby is
            // treated as off.
            return (standbyOp != null) && (standbyOp.State != StandbyStates.Off);
        }

        /// <summary>
        /// 配下のオペレウタに伝搬させないための、closingイベントの処理
        /// </summary>
        private void RespondWorkspaceClosing(object sender, CancelEventArgs args)
        {
            // Cancelling here stops the close before any subordinate operator sees the event; only
            // a running test blocks it.
            args.Cancel = IsTestInProgress();
        }

        /// <summary>
        /// 配下のオペレウタに伝搬させないための、exitingイベントの処理
        /// </summary>
        private void RespondExiting(object sender, CancelEventArgs args)
        {
            // The same rule as workspace closing: the application cannot exit while a test is in
            // progress.
            args.Cancel = IsTestInProgress();
        }

        /// <summary>
        /// B1500 EasyEXPTへ接続します。
        /// </summary>
        private void Connect()
        {
            // A new session is created for each connect; Disconnect logs it off and drops it.
            session = new StaSession();

            // The start time is taken once, so the timeout covers the total retry duration, not
            // each attempt.
            DateTime timing = DateTime.Now;
            for (;;)
            {
                try
                {
                    // Logon is retried once per second until it succeeds or the elapsed time
                    // reaches the timeout. With the one-minute default from Main, about sixty
                    // attempts are made before the last exception is rethrown.
                    session.Logon();
                }
                catch (Exception exception)
                {
                    // While time remains the exception is discarded; only the failure that arrives
                    // after the deadline reaches StartUp.
                    if (DateTime.Now - timing < this.timeout)
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                        continue;
                    }
                    throw exception; // FXCOP対策
                }
                // Reached only after a logon attempt succeeded, which leaves the retry loop.
                break;
            }

            // The service entry and the objects created from it are registered with AddAutoRef so
            // their lifetimes are tracked by the base class until RemoveAutoRef in Disconnect.
            AddAutoRef(entry = session.ServiceEntry);

            // Both log streams come from the entry's logging provider, which is why nothing can be
            // logged before this point.
            AddAutoRef(logWriter = entry.LoggingServiceProvider.CreateLogWriter());
            AddAutoRef(logReader = entry.LoggingServiceProvider.CreateLogReader());
        }

        /// <summary>
        /// B1500 EasyEXPTから切断します。
        /// </summary>
        private void Disconnect()
        {
            // Each reference is unregistered before it is dropped; the log streams are also closed
            // because they hold files open.
            if (logReader != null)
            {
                RemoveAutoRef(logReader);
                logReader.Close();
                logReader = null;
            }

            if (logWriter != null)
            {
                RemoveAutoRef(logWriter);
                logWriter.Close();
                logWriter = null;
            }

            // The entry is released after the log streams that were created from it.
            if (entry != null)
            {
                RemoveAutoRef(entry);
                entry = null;
            }

            // The configuration, auto calibration and workspace references were registered in
            // later stages; each is only present if that stage ran.
            if (configuration != null)
            {
                RemoveAutoRef(configuration);
                configuration = null;
            }

            if (autoCal != null)
            {
                RemoveAutoRef(autoCal);
                autoCal = null;
            }

            if (workspace != null)
            {
                RemoveAutoRef(workspace);
                workspace = null;
            }

            // The session logs off after all service references are released, so no registered
            // object outlives the logon.
            if (session != null)
            {
                session.Logoff();
                session = null;
            }

            // Clears any remaining registrations held by AutoRef once the session is gone.
            AutoRef.ClearSponsorship();
        }

        /// <summary>
        /// B1500アプリケーション導入時のインストレーションログファイルへ雑録します。
        /// </summary>
        /// <param name="e">雑録するべき例外。</param>
        private void WriteLog(NlsException e)
        {
            // Writes two records, the localized message and then the full exception text; with no
            // writer the call does nothing.
            if (logWriter != null)
            {
                logWriter.Write(new LogRecord(e.NlsMessage));
                logWriter.Write(new LogRecord(e.ToString()));
            }
        }

        /// <summary>
        /// B1500アプリケーション導入時のインストレーションログファイルへ雑録します。
        /// </summary>
        /// <param name="message">雑録する文字列。</param>
        private void WriteLog(String message)
        {
            // Used for exceptions without a localized message and from Main; silently skipped when
            // logging is not connected.
            if (logWriter != null)
            {
                logWriter.Write(new LogRecord(message));
            }
        }

        /// <summary>
        /// GUI操作のナビゲーションを開始します。
        /// </summary>
        private void Navigate()
        {
            // Configuration must exist before auto calibration, because PrepareAutoCalibration
            // reads calInfo set in PrepareConfiguration.
            try
            {
                PrepareConfiguration();
                PrepareAutoCalibration();
            }
            catch (SetupException)
            {
                // Workspace selection is still shown on a setup failure so the shell stays usable;
                // the rethrow lets StartUp report the error.
                PromptWorkspace();
                throw;
            }
            // Reached only when both preparations succeeded.
            PromptWorkspace();
        }

        /// <summary>
        /// インストルメント構成データ書き換えが可能なサービスオペレータを準備します。
        /// </summary>
        private void PrepareConfiguration()
        {
            // The configuration is registered for lifetime tracking and then wrapped by the
            // operator used for GUI editing, which reads the log for its data.
            AddAutoRef(configuration = entry.ConfigurationServiceProvider.Configuration);
            configurationOp = new OnlineConfigurationCoordinatorProviderSet().Create(configuration, logReader);
            ((IItemizing)configurationOp).SetItemizer(gui.Itemizer);
            // Communication errors from the operator are routed to the test console's runtime
            // error reporting in HandleSmuSelectorCommunicationError.
            configurationOp.CommunicationErrorOccurred +=
                new EventHandler(HandleSmuSelectorCommunicationError);
            // calInfo may be null if no provider recognises the instrument model, as
            // CalibrationInfoProviderSet returns null then.
            calInfo = (new CalibrationInfoProviderSet()).Create(configuration);
        }

        /// <summary>
        /// 自動キャリブレーション機能を実行するサービスオペレータを準備します。
        /// </summary>
        private void PrepareAutoCalibration()
        {
            // The auto calibration object comes from calInfo, so this stage fails if
            // PrepareConfiguration did not set calInfo.
            AddAutoRef(autoCal = calInfo.Automation);

            // The alarm wrapper turns the calibration's alarm into an Asserted event;
            // HandleAutoCalAlarm then posts the work onto the UI thread.
            autoCalAlarm = new AsyncEvent(autoCal.Alarmed);
            autoCalAlarm.Asserted += new EventHandler(HandleAutoCalAlarm);

            // This coordinator owns the dialog that HandleAutoCalAlarm shows when calibration is
            // due.
            autoCalOp = new AutoCalibrationCoordinator(autoCal);
        }

        /// <summary>
        /// ワークスペースナビゲーションを提供するサービスオペレータを準備します。
        /// </summary>
        private void PromptWorkspace()
        {
            // The workspace manager and its coordinator are built once and reused on later prompts
            // after SwitchWorkspace, so the WorkspaceOpened handler is attached only once.
            if (workspace == null) AddAutoRef(workspace = entry.WorkspaceServiceProvider.CreateWorkspaceManagement());
            if (workspaceOp == null)
            {
                workspaceOp = new WorkspaceCoordinator(workspace);
                // Desktop placement follows the relocatable flag from the command line.
                workspaceOp.AssertDesktop(gui.Relocatable);
                workspaceOp.WorkspaceOpened += new EventHandler(StartTestOperation);
            }
            // In interactive mode the selection screen becomes the form content; otherwise the
            // default workspace is opened at once, which leads to StartTestOperation through the
            // WorkspaceOpened handler.
            if (workspaceOp.Interactive)
            {
                // インタラクティブモード(ワークスペースナビゲーション)
                gui.SetDomain(workspaceOp.Gui);
            }
            else
            {
                // バッチ起動モード(試験操作画面の起動)
                workspaceOp.OpenDefaultWorkspace();
            }
            // The splash state set in StartUp is cleared whichever branch ran.
            gui.AssertCopyright(false);
        }

        /// <summary>
        /// 現在使用しているワークスペースの名前を取得します。
        /// </summary>
        private string GetCurrentWorkspaceName()
        {
            // Returns an empty string both when no manager exists and when no workspace is open,
            // so the status indicator never receives null.
            if (workspace != null)
            {
                if (workspace.CurrentWorkspace != null)
                {
                    return workspace.CurrentWorkspace.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 試験測定操作ナビゲーションを開始します。
        /// </summary>
        /// <param name="indicator">ワークスペースの読み込み進捗状況を表示するプログレスインジケータ</param>
        private void StartTestOperation(IProgressIndicator indicator)
        {
            // The busy state wraps the whole load and is cleared in the outer finally even when
            // loading fails.
            gui.AssertBusy(true);
            try
            {
                // The indicator range is zero to eight steps of progress.
                indicator.Begin(0, 8);

                try
                {
                    // Cancel is hidden from here on because the steps below cannot be rolled back
                    // part way.
                    indicator.SetCancelVisible(false); // 以降、キャンセルに対応しない

                    // 試験操作画面を準備
                    TestOperationUI testOpUI = new TestOperationUI();
                    // The new UI is disposed only on failure; on success it becomes the form's
                    // content through SetDomain.
                    try
                    {
                        indicator.PerformStepEvents("Loading Workspace...");

                        // 試験構成を準備
                        if (configuration == null)
                        {
                            // configuration is null when startup preparation failed before it was
                            // assigned; preparing it here lets a workspace still open. Auto
                            // calibration is not prepared on this path, so autoCal stays null and
                            // the alarm handlers remain unused.
                            PrepareConfiguration();
                        }
                        // The test configuration is picked by instrument model; an unknown model
                        // throws ArgumentException, which reaches the generic handler in the event
                        // overload and closes the form.
                        ITestOperationConfiguration testOpConfiguration =
                            new TestOperationConfigurator().Configure(configuration);

                        // 試験執行台を準備
						AddAutoRef(testBench = entry.TestBenchServiceProvider.CreateTestBench());

                        // 試験操作を準備
                        testOp = new TestOperationCoordinator(testBench, testOpUI, testOpConfiguration, indicator, gui.Relocatable);
                        // The coordinator gets the dialog provider, the itemizer and three status
                        // bar indicators before it is shown.
                        testOp.InitializeBaseMessageBox(entry.DialogboxServiceProvider);
                        testOp.SetItemizer(gui.Itemizer);
                        testOp.SetIndicator(gui.StatusIndicator.MultiDisplayIndicator);
                        testOp.SetIndicator(gui.StatusIndicator.AutoExportIndicator);
                        testOp.SetIndicator(gui.StatusIndicator.AutoRecordIndicator);
                        // State changes from the coordinator refresh the operability of the
                        // configuration and calibration dialogs.
                        testOp.StateChanged += new EventHandler(HandleTestOpStateChange);

                        // UIに試験操作を反映
                        gui.AdminTool.MatrixButtonVisible = testOpConfiguration.MatrixSupported;
                        // The matrix button's visibility depends on the model's configuration; the
                        // workspace name falls back to empty when none is open.
                        gui.StatusIndicator.WorkspaceIndicator.WorkspaceName = GetCurrentWorkspaceName();

                        // The test UI replaces the workspace selection screen as the form's
                        // content.
                        gui.SetDomain(testOpUI);
                        gui.EnterTestOperation();
                        gui.AssertCopyright(false);
                    }
                    catch
                    {
                        testOpUI.Dispose();
                        throw;
                    }
                }
                finally
                {
                    // The indicator is ended before the UI objects or busy state are released; the
                    // existing note records that reversing this order causes a thread error.
                    indicator.End(); // 解放が先だとスレッドエラーになる
                }
            }
            finally
            {
                // Cleared after the indicator has ended, on both success and failure.
                gui.AssertBusy(false);
            }

            // and startup operation
            gui.Activate();
        }

        ///<summary>
        /// 試験測定操作ナビゲーションを開始します。
        ///</summary>
        private void StartTestOperation(object sender, EventArgs args)
        {
            // The main form is disabled for the whole load so the user cannot interact while the
            // progress window is up, and re-enabled in the outer finally.
            gui.MainForm.Enabled = false;
            try
            {
                try
                {
                    // The progress window is placed over the form's normal layout area.
                    System.Drawing.Rectangle area = new System.Drawing.Rectangle(gui.LayoutNorm.Location, gui.LayoutNorm.Size);
                    IProgressIndicator indicator = new ProgressIndicatorLauncher(area).ShowProgressIndicator();
                    try
                    {
                        // On failure the coordinator falls back to workspace selection before the
                        // error is rethrown to the handlers below.
                        StartTestOperation(indicator);
                    }
                    catch
                    {
                        // ワークスペース読込に失敗した際はワークスペース選択に戻す
                        if (workspaceOp != null)
                            workspaceOp.FallBack();
                        throw;
                    }
                }
                catch (IncompatibleFwException exception)
                {
                    // The error grading matches StartUp: incompatible firmware exits, other
                    // localized errors and all remaining exceptions close the form.
                    WriteLog(exception);
                    gui.ConfirmError(exception);
                    gui.Exit();
                }
                catch (NlsException exception)
                {
                    WriteLog(exception);
                    gui.ConfirmError(exception);
                    gui.Close();
                }
                catch (Exception exception)
                {
                    WriteLog(exception.ToString());
                    gui.ConfirmError(exception);
                    gui.Close();
                }
            }
            finally
            {
                gui.MainForm.Enabled = true;
            }
        }

        /// <summary>
        /// データ測定画面の表示処理を行います。
        /// </summary>
        private void ShowBaseDataDisplay(object sender, EventArgs args)
        {
            // Does nothing before a workspace is open, since testOp is null until then.
            if (testOp != null)
                testOp.ShowBaseDataDisplay();
        }

        /// <summary>
        /// インストルメント構成編集機能を表示します。
        /// </summary>
        private void ShowConfiguration(object sender, EventArgs args)
        {
            // Does nothing before configuration has been prepared.
            if (configurationOp != null)
            {
                // イベント文脈では処理を幾つ連続させても一度に一つの処理からのみ呼び出されることを保証する
                bool autoCalEnabled = (autoCal != null) && autoCal.Enabled;
                // Auto calibration is switched off while the modal dialog is up so an alarm cannot
                // open a second dialog. The earlier value is saved first: if it was enabled it is
                // restored to enabled, and if autoCal is null both steps are skipped.
                if (autoCal != null)
                    autoCal.Enabled = false;
                try
                {
                    // Editing is refused while a calibration is running; the user gets a
                    // CalibratingException message instead.
                    if (calInfo.Calibrating)
                    {
                        gui.ConfirmError(new CalibratingException());
                    }
                    else
                    {
                        // Operability is refreshed right before showing so the dialog reflects the
                        // current test and standby state.
                        UpdateConfigurationOperability();
                        configurationOp.ShowGuiAsModal();
                    }
                }
                finally
                {
                    // Restoring in finally means a failing dialog does not leave auto calibration
                    // switched off.
                    if (autoCal != null)
                        autoCal.Enabled = autoCalEnabled;
                }
            }
        }

        /// <summary>
        /// Display main frame information.
        /// </summary>
        private void ShowMainFrameInfo(object sender, EventArgs args)
        {
            // Follows the same pattern as ShowConfiguration but opens the main frame information
            // view.
            if (configurationOp != null)
            {
                // イベント文脈では処理を幾つ連続させても一度に一つの処理からのみ呼び出されることを保証する
                bool autoCalEnabled = autoCal != null && autoCal.Enabled;
                if (autoCal != null)
                    autoCal.Enabled = false;
                try
                {
                    if (calInfo.Calibrating)
                    {
                        gui.ConfirmError(new CalibratingException());
                    }
                    else
                    {
                        UpdateConfigurationOperability();
                        configurationOp.ShowMainFrameInfoAsModal();
                    }
                }
                finally
                {
                    if (autoCal != null)
                        autoCal.Enabled = autoCalEnabled;
                }
            }
        }

        /// <summary>
        /// 手動キャリブレーション機能を表示します。
        /// </summary>
        private void ShowCalibration(object sender, EventArgs args)
        {
            // The dialog is shown only when ShowCalibrationDialog could prepare the operator,
            // which needs configuration.
            if (ShowCalibrationDialog())
            {
                calibrationOp.ShowGuiAsModal();
            }
        }

        /// <summary>
        /// マトリクス設定機能を表示します。
        /// </summary>
        private void ShowMatrixOperation(object sender, EventArgs args)
        {
            // Matrix operation belongs to the test coordinator, so it is only reachable with a
            // workspace open.
            if (testOp != null)
                testOp.ShowMatrixOperation();
        }

        /// <summary>
        /// スタンバイ制御機能を表示します。
        /// </summary>
        private void ShowStandbyChannel(object sender, EventArgs args)
        {
            // Returns early when no configuration exists, as happens after a failed startup
            // preparation.
            if (this.configuration == null) return;         // 再接続の場合を回避

            // The standby operator is created lazily on first use and disposed on workspace close,
            // so each workspace builds its own.
            if (standbyOp == null)
            {
                standbyOp = new StandbyChannelControlCoordinatorProviderSet().Create(this.configuration);
                // The operator is adapted to the connected instrument model before anything else
                // uses it.
                standbyOp.ConformTo(configuration.QuerySpaModel());
                ((IItemizing)standbyOp).SetItemizer(gui.Itemizer);
                standbyOp.SetIndicator(gui.StatusIndicator.StandbyStatusIndicator);
                // Standby changes update the form and the configuration and calibration
                // operability through these handlers.
                standbyOp.StandbyOnAsserted += new EventHandler(HandleStandbyOn);
                standbyOp.StandbyOffAsserted += new EventHandler(HandleStandbyOff);
            }

            // The dialog still opens during a test but in a read-only state.
            standbyOp.SetOperability(!IsTestInProgress());
            standbyOp.ShowGuiAsModal();
        }

        /// <summary>
        /// SMUゼロキャンセル設定機能を表示します。
        /// </summary>
        private void ShowSmuZeroCancelSetup(object sender, EventArgs args)
        {
            // Shares the preparation with the calibration dialog but opens directly on the zero
            // cancel page.
            if (ShowCalibrationDialog())
            {
                calibrationOp.ShowSmuZeroCancelPage();
            }
        }

        /// <summary>
        /// 手動キャリブレーション機能を準備し、表示可能かどうかを戻します。
        /// </summary>
        private bool ShowCalibrationDialog()
        {
            // Returning false tells callers not to touch calibrationOp, which stays null without
            // configuration.
            if (this.configuration == null) return false;           // 再接続時は無視する

            // Created lazily, like the standby operator, and disposed in CloseWorkspace, so it is
            // rebuilt per workspace.
            if (calibrationOp == null)
            {
                calibrationOp = new CalibrationCoordinatorProviderSet().Create(configuration);
                calibrationOp.SetIndicator(gui.StatusIndicator.SmuZeroCancelIndicator);
            }

            // Operability is refreshed on every call, so the dialog matches the current test and
            // standby state.
            UpdateCalibrationOperability();
            return true;
        }

        /// <summary>
        /// 試験の説明情報を表示する機能を表示します。
        /// </summary>
        private void ShowTestDescription(object sender, EventArgs args)
        {
            // Only available once a workspace is open.
            if (testOp != null)
                testOp.ShowTestInformation();
        }

        /// <summary>
        /// 自動データ保存機能を表示します。
        /// </summary>
        private void ShowAutoExportSetup(object sender, EventArgs args)
		{
			// Reached from both the auto export and auto record status indicators.
			if (testOp != null)
				testOp.ShowAutoExportSetup();
		}

        /// <summary>
        /// オンラインマニュアルを表示します。
        /// </summary>
        private void ShowOnlineManual(object sender, EventArgs args)
        {
            try
            {
                // A system error from the help viewer is shown in a plain message box instead of
                // ending the application.
                HelpViewer.ShowMainHelp();
            }
            catch (SystemException ex)
            {
                MessageBox.Show(ex.Message);
            }
            
        }

        /// <summary>
        /// ヘルプメニューの明暗を制御します。
        /// </summary>
        private void PopupHelpMenu(object sender, EventArgs args)
        {
            // The test information entry is enabled only when a workspace is open and a test is
            // selected.
            if (testOp != null)
                gui.AboutTestMenu.Enabled = testOp.TestSelected;
            else
                gui.AboutTestMenu.Enabled = false;
        }

        /// <summary>
        /// ビューメニューの明暗を制御します。
        /// </summary>
        private void PopupDataDisplayMenu(object sender, EventArgs args)
        {
            // When no workspace is open the check mark is left unchanged.
            if (testOp != null)
                gui.ShowingDataDisplayMenu.Checked = testOp.DataDisplayVisible;
        }

        /// <summary>
        /// 設定移送の許可を判定します。
        /// </summary>
        private void RespondTestSetupTransport(object sender, CancelEventArgs args)
        {
            // Transport is vetoed while the console is not idle, the same rule as
            // IsTestInProgress.
            args.Cancel = (testBench != null) && (testBench.Console.State != States.Void);
        }

        /// <summary>
        /// 設定を読み込みます。
        /// </summary>
        private void ImportTestSetup(object sender, FileOp.EventArgs args)
        {
            // Silently ignored with no workspace open; on a localized error the user is told and
            // the event is cancelled so the caller knows the import failed.
            if (testOp != null)
            {
                try
                {
                    testOp.ImportWorkingTestSetup(args.Path);
                }
                catch (NlsException e)
                {
                    gui.ConfirmError(e);
                    args.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 設定を書き出す際のファイルパスを指定します。
        /// </summary>
        private void RespondTestSetupExportPath(object sender, FileOp.EventArgs args)
        {
            // The profile name of the working setup becomes the suggested file name; without a
            // bench or setup the path is left as given.
            if (testBench != null)
            {
                Test.Methods.ServiceInterface.ITestSetup setup = testBench.Fixtures.Working.Setup;
                if (setup != null)
                {
                    args.Path = setup.Profile.Name;
                }
            }
        }

        /// <summary>
        /// 設定を書き出します。
        /// </summary>
        private void ExportTestSetup(object sender, FileOp.EventArgs args)
        {
            // Mirrors ImportTestSetup: errors are reported and the event is cancelled.
            if (testOp != null)
            {
                try
                {
                    testOp.ExportWorkingTestSetup(args.Path);
                }
                catch (NlsException e)
                {
                    gui.ConfirmError(e);
                    args.Cancel = true;
                }
            }
        }

        /// <summary>
        /// データの保存に対応していないコンテントの検出時の処理
        /// </summary>
        private void RespondDataSaveSupport(object sender, CancelEventArgs args)
        {
            // Saving is unsupported when no workspace is open or the working data cannot be saved.
            args.Cancel = (testOp == null) || (!testOp.WorkingDataApplicable);
        }

        /// <summary>
        /// 試験状態に対する処理の許可を判定します。
        /// </summary>
        private void RespondDataSaving(object sender, CancelEventArgs args)
        {
            // With either the bench or the coordinator missing, Cancel is left as the caller set
            // it.
            if (testBench != null && testOp != null)
            {
                // Blocked while a test runs or when there is no working data yet.
                args.Cancel = (testBench.Console.State != States.Void) ||
                    (!testOp.WorkingDataAvailable);
            }
        }

        /// <summary>
        /// データのファイル保存先をファイルダイアログ上のデフォルト名を提示
        /// </summary>
        private void RespondDataSavePath(object sender, FileOp.EventArgs args)
        {
            // Uses the same default name as export: the working setup's profile name.
            if (testBench != null)
            {
                Test.Methods.ServiceInterface.ITestSetup setup = testBench.Fixtures.Working.Setup;
                if (setup != null) args.Path = setup.Profile.Name;
            }
        }

        /// <summary>
        /// データを保存します。
        /// </summary>
        private void SaveData(object sender, FileOp.EventArgs args)
        {
            // Reports localized save errors and cancels the event so the caller can tell the save
            // did not happen.
            if (testOp != null)
            {
                try
                {
                    testOp.SaveWorkingTestData(args.Path);
                }
                catch (NlsException e)
                {
                    gui.ConfirmError(e);
                    args.Cancel = true;
                }
            }
        }
        /// <summary>
        /// 表示データ管理機能を表示します。
        /// </summary>
        private void ManageDataDisplay(object sender, EventArgs args)
        {
            // These two data display entries both need an open workspace.
            if (testOp != null)
                testOp.ManageDataDisplay();
        }

        /// <summary>
        /// 表示データ編集機能を表示します。
        /// </summary>
        private void ChangeDataDisplayProperties(object sender, EventArgs args)
        {
            if (testOp != null)
                testOp.ChangeDataDisplayProperties();
        }

        /// <summary>
        /// 複数データ汎用表示機能の切り替えを行います。
        /// </summary>
        private void ToggleMultiDisplayEnabled(object sender, EventArgs args)
        {
            // Toggles the multi display mode of the test coordinator; ignored before a workspace
            // is open.
            if (testOp != null)
                testOp.ToggleMultiDisplayEnabled();
        }

        /// <summary>
        /// ワークスペースの閉鎖、開設処理を行います。
        /// </summary>
        private void SwitchWorkspace(object sender, EventArgs args)
        {
            // Nothing changes if the user declines the confirmation.
            if (gui.ConfirmClosingWorkspace())
            {
                // Messages from the test result view are silenced before the coordinator is
                // disposed.
                if (testOp != null)
                    testOp.DisableMessenger();             // バックグランドで動作しているTestResultのメッセージを無効化する

                // The busy state covers only the close; the workspace prompt runs afterwards.
                gui.AssertBusy(true);
                try
                {
                    CloseWorkspace();
                    // PromptWorkspace is posted to the form's message queue, so it runs after this
                    // handler and its finally have returned.
                    gui.MainForm.BeginInvoke(new MethodInvoker(PromptWorkspace));
                }
                finally
                {
                    gui.AssertBusy(false);
                }
            }
        }

        /// <summary>
        /// 現在使用しているワークスペースを閉じます。
        /// </summary>
        private void CloseWorkspace()
        {
            // Per-workspace objects are released in order: standby, test coordinator, bench, then
            // calibration. Configuration, auto calibration and the workspace manager stay for the
            // next workspace.
            if (standbyOp != null)
            {
                standbyOp.Dispose();
                standbyOp = null;
            }

            if (testOp != null)
            {
                testOp.Dispose();
                testOp = null;
            }

            // The bench was registered with AddAutoRef in StartTestOperation and is unregistered
            // here.
            if (testBench != null) {
                RemoveAutoRef(testBench);
                testBench = null;
            }

			if (calibrationOp != null)
			{
				calibrationOp.Dispose();
				calibrationOp = null;
			}

            // The form leaves the test screen before the workspace itself is closed.
            gui.ExitTestOperation();

            if (workspace != null)
                workspace.CloseCurrentWorkspace();
        }

		/// <summary>
		/// 試験結果を表示するテストリザルトの部品を閉じる
		/// </summary>
		private void CloseTestResultEditor(object sender, EventArgs e)
		{
			// Closes the test result editor whenever the form is activated, as long as a workspace
			// is open.
			if (this.testOp != null)
				this.testOp.CloseTestResultEditor();
		}

        /// <summary>
        /// B1500からのインタラプト通知処理を行います。
        /// </summary>
        private void HandleAutoCalAlarm(object sender, EventArgs args)
        {
            // While the calibration dialog is already open, repeated alarms are dropped so no
            // second dialog is stacked.
            if (autoCalOp.DialogInProgress) return; // 測定システムは多重に(フォームを多重に立てるなど)
            // indicateされる可能性がある

            // Expect not to come here again until the component window is closed.
            gui.MainForm.BeginInvoke(new MethodInvoker(HandleAutoCalAlarm));
        }

        /// <summary>
        /// B1500からのインタラプト通知処理を行います。
        /// </summary>
        private void HandleAutoCalAlarm()
        {
            // Posted work checks its conditions again on the UI thread: auto calibration must
            // exist, be enabled and be suspending.
            if ((autoCal == null) || (!autoCal.Enabled))
                return;

            if (!autoCal.Suspending)
                return;

            // The dialog is shown only when no test runs and standby is off; otherwise the alarm
            // is dropped.
            if (autoCalOp != null)
            {
                if (!IsTestInProgress())
                {
                    if (!IsStandbyOn())
                        autoCalOp.ShowGuiAsModal();     // インタラプト発生時に試験状態が動的に変化しない前提
                }
            }
        }

        /// <summary>
        /// 測定試験状態の変化処理を行います。
        /// </summary>
        private void HandleTestOpStateChange(object sender, EventArgs args)
        {
            // Each operator is refreshed only if its dialog has been created; the update methods
            // assume a non-null operator.
            if (this.configurationOp != null)
            {
                UpdateConfigurationOperability();
            }
            if (this.calibrationOp != null)
            {
                UpdateCalibrationOperability();
            }
        }

        /// <summary>
        /// スタンバイON状態の変化処理を行います。
        /// </summary>
        private void HandleStandbyOn(object sender, EventArgs args)
        {
            // The form is updated first, then the configuration and calibration dialogs are
            // re-evaluated with standby on.
            gui.SetStandbyOn();

            if (this.configurationOp != null)
            {
                UpdateConfigurationOperability();
            }
            if (this.calibrationOp != null)
            {
                UpdateCalibrationOperability();
            }
        }

        /// <summary>
        /// スタンバイOFF状態の変化処理を行います。
        /// </summary>
        private void HandleStandbyOff(object sender, EventArgs args)
        {
            // Standby off mirrors HandleStandbyOn for the form and dialogs, and also surfaces any
            // error held by the console.
            gui.SetStandbyOff();

            if (this.configurationOp != null)
            {
                UpdateConfigurationOperability();
            }
            if (this.calibrationOp != null)
            {
                UpdateCalibrationOperability();
            }

            // Once standby goes off while a test bench exists and no test is running, any runtime
            // error held by the console is surfaced to the user. Both branches report it the same way.
            if ((testBench != null) && !IsTestInProgress())
            {
                try
                {
                    this.testBench.Console.ThrowRuntimeException();
                }
                catch (NlsException exception)
                {
                    gui.ConfirmError(exception);
                }
                catch (Exception exception)
                {
                    gui.ConfirmError(exception);
                }
            }
        }

        /// <summary>
        /// 配線状態問い合わせの通信エラーの処理を行います。
        /// </summary>
        private void HandleSmuSelectorCommunicationError(object sender, EventArgs args)
        {
            // A communication error is surfaced only when a test bench exists and no test is
            // running; otherwise the console keeps holding it and the error is not shown here.
            if ((testBench != null) && !IsTestInProgress())
            {
                try
                {
                    this.testBench.Console.ThrowRuntimeException();
                }
                catch (NlsException exception)
                {
                    gui.ConfirmError(exception);
                }
                catch (Exception exception)
                {
                    gui.ConfirmError(exception);
                }
            }
        }

        /// <summary>
        /// インストルメント構成編集機能の操作可否を更新します。
        /// </summary>
        private void UpdateConfigurationOperability()
        {
            // Both states are read once so all the calls below use the same snapshot.
            bool testInProgress = IsTestInProgress();
            bool standbyOn = IsStandbyOn();

            // Everything is reset to operable with the note hidden before restrictions are
            // applied, so no leftover restriction from an earlier call survives.
            configurationOp.SetOperability(true);
            configurationOp.SetNoteVisibility(false);

            // Three cases: a running test disables everything with no note; standby on disables
            // only the standby group and shows the note; otherwise everything stays enabled.
            if (testInProgress)
            {
                configurationOp.SetOperability(false);
            }
            else if (standbyOn)
            {
                configurationOp.SetOperability(false, OnlineConfigurationItems.StandbyGroup);
            }

            // The note is shown only in the standby case, e.g. test false and standby true gives
            // true.
            configurationOp.SetNoteVisibility(!testInProgress && standbyOn);
        }

        /// <summary>
        /// 手動キャリブレーション機能の操作可否を更新します。
        /// </summary>
        private void UpdateCalibrationOperability()
        {
            bool testInProgress = IsTestInProgress();
            bool standbyOn = IsStandbyOn();

            // Calibration is allowed only when idle and not in standby; the note explains the
            // standby case. With test false and standby true, operability is false and the note is
            // shown.
            calibrationOp.SetOperability(!testInProgress && !standbyOn);
            calibrationOp.SetNoteVisibility(!testInProgress && standbyOn);
        }

		/// <summary>
		/// ワークスペース選択ダイアログで[Enter]キー押下時に
		/// ボタンClickと等価の処理を実行する。
		/// </summary>
		private void KeyPressed(object sender, KeyPressEventArgs e)
		{
			// Without a workspace coordinator the key is ignored.
			if (this.workspaceOp != null)
			{
				// A carriage return is the key character the Enter key produces.
				if (e.KeyChar == '\r')
				{
					this.workspaceOp.PerformEnterKeyOperation();
				}
			}
		}
        /// <summary>
        /// Used for debugging purposes.
        /// </summary>
        /// <param name="value">String to write to trace output</param>
        public static void DebugWriteLine(String value)
        {
        }

        /// <summary>
        /// アプリケーションプロセスのエントリポイントになる関数です。
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            // The global handlers are attached before anything else, so failures during
            // construction are also caught.
            SetUnhandledExceptionHandler();

            // The defaults are a non-relocatable desktop and a one-minute logon timeout.
            bool relocatable = false;
            TimeSpan timeout = TimeSpan.FromMinutes(1);
            for (int i = 0; i < args.Length; i++)
            {
                // Arguments are matched exactly; unknown ones are skipped.
                if (args[i] == "-reloc")
                {
                    // The relocatable flag is passed to the form and later to the workspace and
                    // test coordinators.
                    relocatable = true;
                }
                else if (args[i] == "-timeout" && args.Length > i + 1)
                {
                    try
                    {
                        // The next argument is read as seconds in invariant culture and consumed.
                        // For example "-timeout 30" gives thirty seconds; a bad or missing number
                        // leaves the one-minute default.
                        timeout = TimeSpan.FromSeconds(
                            Double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture));
                    }
                    catch (FormatException) { }
                    catch (OverflowException) { }
                    catch (ArgumentException) { }
                }
            }

            // The form is created before the shell, because the shell wires its events in the
            // constructor.
            IStaShellUI gui = new StaShellForm();
            gui.Relocatable = relocatable;

            try
            {
                // The timeout is set right after construction, before the message loop runs.
                StaShell shell = new StaShell(gui);
                shell.Timeout = timeout;

                try
                {
                    // Runs the message loop; errors that escape it are logged and shown, and the
                    // shell is disposed either way.
                    Application.Run(shell.gui.MainForm);
                }
                catch (NlsException exception)
                {
                    // If ShutDown already ran, Disconnect has dropped logWriter and the log call
                    // writes nothing.
                    shell.WriteLog(exception);
                    new MessageDialog().Notify(exception);
                }
                catch (Exception exception)
                {
                    shell.WriteLog(exception.ToString());
                    new MessageDialog().Notify(exception);
                }
                finally
                {
                    shell.Dispose();
                }
            }
            finally
            {
                // The key control thread is stopped even if the shell could not be created.
                KeyControl.KeyControl.TerminateKeyControlThread();
            }
        }

        /// <summary>
        /// 捕捉できていない例外の処理をデリゲートにハンドラを設定します
        /// </summary>
        private static void SetUnhandledExceptionHandler()
        {
            // UI thread exceptions and exceptions from any thread of the domain go to separate
            // handlers and separate files.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            System.Threading.Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(Application_UnhandledException);
        }

        /// <summary>
        /// UI上で捕捉されなかった例外の取り扱い
        /// </summary>
        public static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Exception Exc = e.Exception;

            // Appends to a file in the user's temp folder so earlier entries are kept; each entry
            // starts with a timestamp line.
            using (StreamWriter LogFile = new StreamWriter(Path.Combine(Path.GetTempPath(), "StaShell.Application.err"), true))
            {
                LogFile.WriteLine("*** {0}", DateTime.Now);
                LogFile.WriteLine(Exc);
            }

            // The user is notified after the exception has been written to the file.
            new MessageDialog().Notify(Exc);
        }

        /// <summary>
        /// UI上で捕捉されなかった例外の取り扱い
        /// </summary>
        public static void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object is not guaranteed to be an Exception; anything else is ignored.
            Exception eExc = e.ExceptionObject as Exception;

            if (eExc != null)
            {
                // Uses a different file name from the thread handler so the two sources can be
                // told apart.
                using (StreamWriter LogFile = new StreamWriter(Path.Combine(Path.GetTempPath(), "StaShell.AppDomain.err"), true))
                {
                    LogFile.WriteLine("*** {0}", DateTime.Now);
                    LogFile.WriteLine(eExc);
                }

                new MessageDialog().Notify(eExc);
            }
        }

        #region Silver のキャリブレーションにあたって入力された引数に合わせて 
        /// <summary>
        /// Asks each provider in order and returns the first non-null result; null when no provider
        /// handles the model.
        /// </summary>
        private class CalibrationInfoProviderSet
        {
            /// <summary>
            /// The provider list is shared and read-only; the order in the array decides which
            /// provider is asked first.
            /// </summary>
            private static readonly ICalibrationInfoProvider[] providers =    
                new ICalibrationInfoProvider[]{
                    new AgB1500ACalibrationInfoProvider(),
                    new Ag415xCalibrationInfoProvider()};

            public ICalibrationInfo Create(IConfiguration configuration)
            {
                // The model is queried once and passed to every provider along with the
                // configuration.
                SpaModel model = configuration.QuerySpaModel();
                foreach (ICalibrationInfoProvider provider in providers)
                {
                    ICalibrationInfo info = provider.Create(model, configuration);
                    if (info != null) return info;
                }
                return null;
            }
        }	// class CalibrationInfoProviderSet

        /// <summary>
        /// A provider returns null for models it does not handle, which lets the set try the next
        /// one.
        /// </summary>
        private interface ICalibrationInfoProvider
        {
            ICalibrationInfo Create(SpaModel model, IConfiguration configuration);
        }	// Interface CalibrationInfoProvider

        /// <summary>
        /// Gives the shell model-independent access to whether a calibration is running and to the
        /// auto calibration object.
        /// </summary>
        private interface ICalibrationInfo
        {
            bool Calibrating
            {
                get;
            }
            IRegularCalibration Automation
            {
                get;
            }
        }	// interface CalibrationInfo

        private class AgB1500ACalibrationInfoProvider : ICalibrationInfoProvider
        {
            public ICalibrationInfo Create(SpaModel model, IConfiguration configuration)
            {
                // Two model values are handled here; the configuration must also implement the
                // matching interface or null is returned.
                switch (model)
                {
                    case SpaModel.AgB1500A:
                    case SpaModel.AgB1505A:
                        IAgB1500AConfiguration AgB1500AConfig = configuration as IAgB1500AConfiguration;
                        if (AgB1500AConfig == null) return null;
                        return new AgB1500ACalibrationInfo(AgB1500AConfig);
                }
                return null;
            }

            #region Provided AgB1500A Calibration Info Creater
            private class AgB1500ACalibrationInfo : ICalibrationInfo
            {
                private IAgB1500AConfiguration config;

                /// <summary>
                /// Rejects a null configuration; the provider already returns null before reaching
                /// this.
                /// </summary>
                public AgB1500ACalibrationInfo(IAgB1500AConfiguration config)
                {
                    if (config == null) throw new ArgumentNullException();
                    this.config = config;
                }

                /// <see cref="ICalibrationInfo.Calibrating"/>
                public bool Calibrating
                {
                    // Both properties read through to the configuration's calibration object on
                    // each access, so they always reflect its current state.
                    get { return config.Calibration.Calibrating; }
                }

                /// <see cref="ICalibrationInfo.Automation"/>
                public IRegularCalibration Automation
                {
                    get { return config.Calibration.Automation; }
                }
            }	// class AgB1500ACalibrationInfo
            #endregion

        }	// class AgB1500ACalibrationInfoProvider

        private class Ag415xCalibrationInfoProvider : ICalibrationInfoProvider
        {
            /// <summary>
            /// Four model values are handled here, with the same interface check as the other
            /// provider.
            /// </summary>
            public ICalibrationInfo Create(SpaModel model, IConfiguration configuration)
            {
                switch (model)
                {
                    case SpaModel.Ag4155B:
                    case SpaModel.Ag4155C:
                    case SpaModel.Ag4156B:
                    case SpaModel.Ag4156C:
                        IAg415xConfiguration Ag415xConfig = configuration as IAg415xConfiguration;
                        if (Ag415xConfig == null) return null;
                        return new Ag415xCalibrationInfo(Ag415xConfig);
                }
                return null;
            }

            private class Ag415xCalibrationInfo : ICalibrationInfo
            {
                private IAg415xConfiguration config;

                /// <summary>
                /// Same shape as the other calibration info class but built on the other
                /// configuration interface.
                /// </summary>
                public Ag415xCalibrationInfo(IAg415xConfiguration config)
                {
                    if (config == null) throw new ArgumentNullException();
                    this.config = config;
                }

                /// <see cref="ICalibrationInfo.Calibrating"/>
                public bool Calibrating
                {
                    // Read through on each access, like the other implementation.
                    get { return config.Calibration.Calibrating; }
                }

                /// <see cref="ICalibrationInfo.Automation"/>
                public IRegularCalibration Automation
                {
                    get { return config.Calibration.Automation; }
                }
            }	// class Ag415xCalibrationInfo
        }	// class Ag415xCalibrationInfoProvider
        #endregion

        #region Silver のUnified Test を変更する場合の実装 (EasyEXPT32聖域)
        private class TestOperationConfigurator
        {
            /// <summary>
            /// Maps each supported model to its test operation configuration; the four models in
            /// the last group share one configuration.
            /// </summary>
            public ITestOperationConfiguration Configure(IConfiguration configuration)
            {
                switch (configuration.QuerySpaModel())
                {
                    case SpaModel.AgB1500A:
                        return new AgB1500ATestOperationConfiguration();
                    case SpaModel.AgB1505A:
                        return new AgB1505ATestOperationConfiguration();
                    case SpaModel.Ag4155B:
                    case SpaModel.Ag4155C:
                    case SpaModel.Ag4156B:
                    case SpaModel.Ag4156C:
                        return new Ag415xTestOperationConfiguration();
                    default:
                        // Any other model is rejected with ArgumentException, so
                        // StartTestOperation cannot proceed for it.
                        throw new ArgumentException();
                }
            }
        }	// class TestOperationConfigurator
        #endregion
    }
}
