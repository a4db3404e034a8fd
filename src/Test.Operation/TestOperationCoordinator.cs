using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Agilent.B1500.GuiModels;
using Agilent.B1500.GuiModels.Applications;
using Agilent.B1500.Nls;
using Agilent.B1500.Session;
using Agilent.B1500.Test.Bench.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// Runs the working setup of a test bench and shows its setup and results: the test screen,
    /// the run soft key, the data displays and the test operation's dialogs.
    /// </summary>
    public class TestOperationCoordinator : IDisposable
    {
        /// <summary>
        /// The size of a picture of the data display.
        /// </summary>
        private static readonly Size pictureSize = new Size(640, 480);

        private readonly ITestBench bench;
        private readonly TestOperationUI ui;

        /// <summary>
        /// True for sizable data display windows, false for fixed tool windows.
        /// </summary>
        private readonly bool relocatable;

        /// <summary>
        /// The open data displays.
        /// </summary>
        private readonly List<DataDisplay> displays = new List<DataDisplay>();

        private DialogboxServiceProvider baseMessageBox;
        private bool messengerEnabled = true;
        private IItemizer itemizer;
        private MenuItem singleKey;
        private MultiDisplayIndicator multiDisplayIndicator;
        private AutoExportIndicator autoExportIndicator;
        private AutoRecordIndicator autoRecordIndicator;

        private DataDisplayProperties properties = new DataDisplayProperties();
        private DataDisplay baseDisplay;
        private int displayCount;
        private bool multiDisplay;
        private bool autoExport;
        private string exportFolder = String.Empty;
        private bool autoRecord;

        /// <summary>
        /// The result of the last finished run, or null.
        /// </summary>
        private ITestResult workingData;

        /// <summary>
        /// True from the start of a run until its end is handled.
        /// </summary>
        private bool running;

        /// <summary>
        /// The display receiving the running test's result, or null.
        /// </summary>
        private DataDisplay receiver;

        private bool disposed;

        /// <summary>
        /// Prepares the test screen for the bench's working setup.
        /// </summary>
        /// <param name="bench">The bench to run on.</param>
        /// <param name="ui">The test screen.</param>
        /// <param name="configuration">What the instrument model offers.</param>
        /// <param name="indicator">The progress window the loading steps are reported on.</param>
        /// <param name="relocatable">True on the desktop, false in full-screen.</param>
        public TestOperationCoordinator(ITestBench bench, TestOperationUI ui, ITestOperationConfiguration configuration,
            IProgressIndicator indicator, bool relocatable)
        {
            if (bench == null || ui == null || configuration == null || indicator == null)
                throw new ArgumentNullException();
            this.bench = bench;
            this.ui = ui;
            this.relocatable = relocatable;

            indicator.PerformStepEvents("Reading the working test setup...");
            ITestSetup setup = bench.Fixtures.Working.Setup;
            workingData = bench.Console.Result;

            indicator.PerformStepEvents("Preparing the test screen...");
            ui.ShowSetup(setup);
            // The console reports on its own thread; the screen's handle is what marshals it back.
            if (!ui.IsHandleCreated)
            {
                IntPtr handle = ui.Handle;
            }

            indicator.PerformStepEvents("Connecting to the test console...");
            bench.Console.StateChanged += new EventHandler(HandleConsoleStateChanged);
        }

        /// <summary>
        /// Raised on the UI thread when a run starts or ends.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Whether the base data display is shown.
        /// </summary>
        public bool DataDisplayVisible
        {
            get { return baseDisplay != null && baseDisplay.Visible; }
        }

        /// <summary>
        /// Whether a working setup exists.
        /// </summary>
        public bool TestSelected
        {
            get { return bench.Fixtures.Working.Setup != null; }
        }

        /// <summary>
        /// Whether data can be saved at all: a working setup exists.
        /// </summary>
        public bool WorkingDataApplicable
        {
            get { return TestSelected; }
        }

        /// <summary>
        /// Whether there is working data: a finished run's result.
        /// </summary>
        public bool WorkingDataAvailable
        {
            get { return workingData != null; }
        }

        /// <summary>
        /// The window dialogs are owned by.
        /// </summary>
        private Form Owner
        {
            get { return ui.FindForm(); }
        }

        /// <summary>
        /// Sets the message box runtime errors are shown through.
        /// </summary>
        public void InitializeBaseMessageBox(DialogboxServiceProvider provider)
        {
            baseMessageBox = provider;
        }

        /// <summary>
        /// Later runtime errors are no longer shown through the base message box.
        /// </summary>
        public void DisableMessenger()
        {
            messengerEnabled = false;
        }

        /// <summary>
        /// Puts the run key on the soft-key panel.
        /// </summary>
        public void SetItemizer(IItemizer itemizer)
        {
            this.itemizer = itemizer;
            singleKey = new MenuItem("Single", new EventHandler(RunSingle));
            singleKey.Enabled = bench.Console.State == States.Void;
            itemizer.Items = new MenuItem[] { singleKey };
        }

        /// <summary>
        /// Sets the panel showing whether multi display is on.
        /// </summary>
        public void SetIndicator(MultiDisplayIndicator indicator)
        {
            multiDisplayIndicator = indicator;
            indicator.On = multiDisplay;
        }

        /// <summary>
        /// Sets the panel showing whether auto export is on.
        /// </summary>
        public void SetIndicator(AutoExportIndicator indicator)
        {
            autoExportIndicator = indicator;
            indicator.On = autoExport;
        }

        /// <summary>
        /// Sets the panel showing whether auto record is on.
        /// </summary>
        public void SetIndicator(AutoRecordIndicator indicator)
        {
            autoRecordIndicator = indicator;
            indicator.On = autoRecord;
        }

        /// <summary>
        /// Shows the base data display with the working data and brings it forward.
        /// </summary>
        public void ShowBaseDataDisplay()
        {
            if (baseDisplay == null)
            {
                baseDisplay = OpenDisplay("Data Display");
                baseDisplay.Result = workingData;
            }
            baseDisplay.Show();
            baseDisplay.Activate();
        }

        /// <summary>
        /// Lists the open data displays to bring one forward or close it.
        /// </summary>
        public void ManageDataDisplay()
        {
            using (DataDisplayListDialog dialog = new DataDisplayListDialog(displays))
            {
                dialog.ShowDialog(Owner);
            }
        }

        /// <summary>
        /// Edits the properties the data displays draw with; they apply to open and new displays.
        /// </summary>
        public void ChangeDataDisplayProperties()
        {
            DataDisplayProperties edited = properties.Clone();
            using (OperatorDialog dialog = NewDialog("Default Data Display Properties", 360, 320, true))
            {
                PropertyGrid grid = new PropertyGrid();
                grid.SelectedObject = edited;
                grid.Size = new Size(330, 260);
                dialog.Body.Controls.Add(grid);
                if (dialog.ShowDialog(Owner) != DialogResult.OK) return;
            }
            properties = edited;
            foreach (DataDisplay display in displays)
                display.Properties = edited;
        }

        /// <summary>
        /// Switches whether each new run opens another data display.
        /// </summary>
        public void ToggleMultiDisplayEnabled()
        {
            multiDisplay = !multiDisplay;
            if (multiDisplayIndicator != null) multiDisplayIndicator.On = multiDisplay;
        }

        /// <summary>
        /// Edits the switching matrix connections kept on the bench.
        /// </summary>
        public void ShowMatrixOperation()
        {
            int[] connections = new int[4];
            int[] kept = bench.MatrixConnections;
            if (kept != null)
                Array.Copy(kept, connections, Math.Min(kept.Length, connections.Length));
            using (OperatorDialog dialog = NewDialog("Switching Matrix", 280, 240, true))
            {
                OperatorDialog.Add(dialog.Body, new Label(), "Pin of each SMU (0: not connected):");
                PinField[] pins = new PinField[connections.Length];
                for (int i = 0; i < pins.Length; i++)
                {
                    FlowLayoutPanel row = OperatorDialog.Add(dialog.Body, new FlowLayoutPanel(), string.Empty);
                    OperatorDialog.Add(row, new Label(), "SMU" + (i + 1));
                    pins[i] = new PinField();
                    pins[i].Name = "SMU" + (i + 1);
                    pins[i].Maximum = Int32.MaxValue;
                    pins[i].Value = Math.Max(0, connections[i]);
                    row.Controls.Add(pins[i]);
                }
                if (dialog.ShowDialog(Owner) != DialogResult.OK) return;
                bench.MatrixConnections = Array.ConvertAll(pins, delegate (PinField pin) { return pin.Pin; });
            }
        }

        /// <summary>
        /// A pin field of the matrix dialog.
        /// </summary>
        private class PinField : NumericUpDown
        {
            /// <summary>
            /// The pin the user typed: the typed text is committed first, since Mono may not have
            /// committed it to Value yet.
            /// </summary>
            public int Pin
            {
                get
                {
                    ValidateEditText();
                    return (int)Value;
                }
            }
        }

        /// <summary>
        /// Shows the working setup's name, description and sweep values.
        /// </summary>
        public void ShowTestInformation()
        {
            ITestSetup setup = bench.Fixtures.Working.Setup;
            if (setup == null) return;
            using (OperatorDialog dialog = NewDialog("About This Test", 360, 240, false))
            {
                OperatorDialog.AddText(dialog.Body,
                    setup.Profile.Name + "\r\n\r\n" + setup.Profile.Description + "\r\n\r\n" + TestOperationUI.DescribeSweep(setup),
                    ScrollBars.Vertical, new Size(330, 180));
                dialog.ShowDialog(Owner);
            }
        }

        /// <summary>
        /// Switches auto export and auto record.
        /// </summary>
        public void ShowAutoExportSetup()
        {
            using (OperatorDialog dialog = NewDialog("Auto Export Setup", 360, 200, true))
            {
                CheckBox export = OperatorDialog.Add(dialog.Body, new CheckBox(), "Auto export");
                export.Checked = autoExport;
                OperatorDialog.Add(dialog.Body, new Label(), "Folder:");
                TextBox folder = OperatorDialog.Add(dialog.Body, new TextBox(), exportFolder);
                folder.AutoSize = false;
                folder.Width = 320;
                CheckBox record = OperatorDialog.Add(dialog.Body, new CheckBox(), "Auto record in the workspace folder");
                record.Checked = autoRecord;
                if (dialog.ShowDialog(Owner) != DialogResult.OK) return;
                exportFolder = folder.Text.Trim();
                // Auto export needs a folder to write to.
                autoExport = export.Checked && exportFolder.Length > 0;
                autoRecord = record.Checked;
            }
            if (autoExportIndicator != null) autoExportIndicator.On = autoExport;
            if (autoRecordIndicator != null) autoRecordIndicator.On = autoRecord;
        }

        /// <summary>
        /// A dialog of the test operation with OK and, when cancellable, Cancel.
        /// </summary>
        private static OperatorDialog NewDialog(string caption, int width, int height, bool cancellable)
        {
            OperatorDialog dialog = new OperatorDialog(caption, width, height);
            if (cancellable) dialog.AddButton("Cancel", DialogResult.Cancel);
            dialog.AcceptButton = dialog.AddButton("OK", cancellable ? DialogResult.OK : DialogResult.Cancel);
            return dialog;
        }

        /// <summary>
        /// Makes the test setup in the file the working setup; on failure nothing changes.
        /// </summary>
        public void ImportWorkingTestSetup(string path)
        {
            TestSetup setup;
            try
            {
                setup = TestSetup.Load(path);
            }
            catch (Exception e)
            {
                throw Wrap(e, "\"" + path + "\" cannot be read as a test setup.");
            }
            bench.Fixtures.Working.Setup = setup;
            ui.ShowSetup(setup);
        }

        /// <summary>
        /// Writes the working setup to the file.
        /// </summary>
        public void ExportWorkingTestSetup(string path)
        {
            ITestSetup setup = bench.Fixtures.Working.Setup;
            if (setup == null) throw new NlsException("There is no test setup to export.");
            try
            {
                setup.Save(path);
            }
            catch (Exception e)
            {
                throw Wrap(e, "The test setup cannot be written to \"" + path + "\".");
            }
        }

        /// <summary>
        /// Saves the working data in the format of the file's extension: txt, csv, xml
        /// (spreadsheet), or a picture of the data display (bmp, gif, png, emf).
        /// </summary>
        public void SaveWorkingTestData(string path)
        {
            if (bench.Console.State != States.Void)
                throw new NlsException("Data cannot be saved while a test is running.");
            if (workingData == null)
                throw new NlsException("There is no test data to save.");
            WriteData(path, workingData);
        }

        /// <summary>
        /// Closes the data displays waiting for a running test's result.
        /// </summary>
        public void CloseTestResultEditor()
        {
            foreach (DataDisplay display in displays.ToArray())
            {
                if (display.Busy) display.Close();
            }
        }

        /// <summary>
        /// Stops following the console, closes the data displays and removes the soft keys.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            bench.Console.StateChanged -= new EventHandler(HandleConsoleStateChanged);
            foreach (DataDisplay display in displays.ToArray())
                display.Close();
            if (itemizer != null) itemizer.Items = null;
            if (singleKey != null) singleKey.Dispose();
        }

        /// <summary>
        /// Runs the working setup.
        /// </summary>
        private void RunSingle(object sender, EventArgs e)
        {
            if (running || bench.Console.State != States.Void) return;
            BeginReceiving();
            try
            {
                bench.Console.Run();
            }
            catch (NlsException exception)
            {
                running = false;
                if (receiver != null) receiver.Busy = false;
                receiver = null;
                Report(exception.NlsMessage);
            }
        }

        /// <summary>
        /// Marks a run as started and picks the display that receives it.
        /// </summary>
        private void BeginReceiving()
        {
            running = true;
            if (multiDisplay)
            {
                receiver = OpenDisplay("Data Display " + (++displayCount));
                receiver.Show();
            }
            else
            {
                // Without multi display the result goes to the base display if it is shown.
                receiver = DataDisplayVisible ? baseDisplay : null;
            }
            if (receiver != null) receiver.Busy = true;
            ui.ShowRunState("Running...");
        }

        /// <summary>
        /// Passes the console's change, raised on its thread, to the UI thread.
        /// </summary>
        private void HandleConsoleStateChanged(object sender, EventArgs e)
        {
            try
            {
                if (!disposed && !ui.IsDisposed)
                    ui.BeginInvoke(new MethodInvoker(UpdateState));
            }
            catch (InvalidOperationException)
            {
                // The screen went away meanwhile.
            }
        }

        /// <summary>
        /// Follows the console's state on the UI thread.
        /// </summary>
        private void UpdateState()
        {
            if (disposed) return;
            States state = bench.Console.State;
            if (state != States.Void && !running) BeginReceiving();
            bool ended = (state == States.Void) && running;
            string error = null;
            if (ended) error = EndReceiving();

            if (singleKey != null)
            {
                singleKey.Enabled = (state == States.Void);
                // The panel reads the keys when they are set; setting them again shows the change.
                MenuItem[] shown = itemizer.Items;
                if (shown != null && Array.IndexOf(shown, singleKey) >= 0) itemizer.Items = shown;
            }
            EventHandler handler = StateChanged;
            if (handler != null) handler(this, EventArgs.Empty);

            if (error != null) Report(error);
        }

        /// <summary>
        /// Takes the finished run's result as the working data and writes it where asked.
        /// </summary>
        /// <returns>The run's error message, or null.</returns>
        private string EndReceiving()
        {
            running = false;
            DataDisplay target = receiver;
            receiver = null;
            if (target != null) target.Busy = false;

            string error = null;
            ITestResult result = bench.Console.Result;
            if (result != null)
            {
                workingData = result;
                if (target != null && !target.IsDisposed) target.Result = result;
                ui.ShowRunState(String.Format("Finished: {0} points measured.", result.Voltages.Length));
                try
                {
                    AutoWrite(result);
                }
                catch (NlsException e)
                {
                    error = e.NlsMessage;
                }
            }
            try
            {
                bench.Console.ThrowRuntimeException();
            }
            catch (NlsException e)
            {
                error = (error == null) ? e.NlsMessage : e.NlsMessage + "\r\n" + error;
            }
            return error;
        }

        /// <summary>
        /// Shows an error on the test screen and, unless disabled, through the base message box.
        /// </summary>
        private void Report(string message)
        {
            ui.ShowRunState("Error: " + message);
            if (messengerEnabled && baseMessageBox != null) baseMessageBox.Show(message);
        }

        /// <summary>
        /// Writes a finished result as CSV to the auto export folder and the record folder, when on.
        /// </summary>
        private void AutoWrite(ITestResult result)
        {
            string name = result.Setup.Profile.Name + "_" + result.Time.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            List<string> folders = new List<string>();
            if (autoExport) folders.Add(exportFolder);
            if (autoRecord) folders.Add(bench.RecordDirectory);
            foreach (string folder in folders)
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception e)
                {
                    throw new NlsException("The folder \"" + folder + "\" cannot be created.\r\n" + e.Message, e);
                }
                // Runs that finish within the same second each keep their own file.
                string file = Path.Combine(folder, name + ".csv");
                for (int n = 2; File.Exists(file); n++)
                    file = Path.Combine(folder, name + "_" + n + ".csv");
                WriteData(file, result);
            }
        }

        /// <summary>
        /// Opens a data display owned by the main window and keeps track of it.
        /// </summary>
        private DataDisplay OpenDisplay(string caption)
        {
            DataDisplay display = new DataDisplay(caption, properties, relocatable);
            display.Owner = Owner;
            display.Disposed += new EventHandler(HandleDisplayClosed);
            displays.Add(display);
            return display;
        }

        /// <summary>
        /// Forgets a closed data display.
        /// </summary>
        private void HandleDisplayClosed(object sender, EventArgs e)
        {
            DataDisplay display = (DataDisplay)sender;
            displays.Remove(display);
            if (display == baseDisplay) baseDisplay = null;
            if (display == receiver) receiver = null;
        }

        /// <summary>
        /// Writes the result in the format of the file's extension.
        /// </summary>
        private void WriteData(string path, ITestResult data)
        {
            string extension = (Path.GetExtension(path) ?? String.Empty).ToLowerInvariant();
            try
            {
                ImageFormat picture = (extension == ".bmp") ? ImageFormat.Bmp
                    : (extension == ".gif") ? ImageFormat.Gif
                    : (extension == ".png") ? ImageFormat.Png : null;
                if (extension == ".txt" || extension == ".csv")
                    WriteText(path, data, (extension == ".txt") ? '\t' : ',');
                else if (extension == ".xml")
                    WriteSpreadsheet(path, data);
                else if (picture != null)
                    WritePicture(path, data, picture);
                else if (extension == ".emf")
                    WriteMetafile(path, data);
                else
                    throw new NlsException("Data cannot be saved as \"" + extension + "\". Choose one of the listed file types.");
            }
            catch (Exception e)
            {
                throw Wrap(e, "The data cannot be written to \"" + path + "\".");
            }
        }

        /// <summary>
        /// The error as an NlsException: an NlsException as it is, any other with the reason before its message.
        /// </summary>
        private static NlsException Wrap(Exception e, string reason)
        {
            NlsException nls = e as NlsException;
            return (nls != null) ? nls : new NlsException(reason + "\r\n" + e.Message, e);
        }

        /// <summary>
        /// Writes a header line, then a line of V and I per point, split by the separator.
        /// </summary>
        private static void WriteText(string path, ITestResult data, char separator)
        {
            using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                writer.WriteLine("V" + separator + "I");
                for (int i = 0; i < data.Voltages.Length; i++)
                {
                    writer.WriteLine(data.Voltages[i].ToString("R", CultureInfo.InvariantCulture) + separator +
                        data.Currents[i].ToString("R", CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Writes an XML spreadsheet (SpreadsheetML 2003): a header row, then a row per point.
        /// </summary>
        private static void WriteSpreadsheet(string path, ITestResult data)
        {
            const string ns = "urn:schemas-microsoft-com:office:spreadsheet";
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("", "Workbook", ns);
                writer.WriteAttributeString("xmlns", "ss", null, ns);
                writer.WriteStartElement("", "Worksheet", ns);
                writer.WriteAttributeString("ss", "Name", ns, "Data");
                writer.WriteStartElement("", "Table", ns);
                WriteRow(writer, ns, "String", "V", "I");
                for (int i = 0; i < data.Voltages.Length; i++)
                {
                    WriteRow(writer, ns, "Number", data.Voltages[i].ToString("R", CultureInfo.InvariantCulture),
                        data.Currents[i].ToString("R", CultureInfo.InvariantCulture));
                }
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Writes a spreadsheet row of cells of the type.
        /// </summary>
        private static void WriteRow(XmlWriter writer, string ns, string type, params string[] cells)
        {
            writer.WriteStartElement("", "Row", ns);
            foreach (string cell in cells)
            {
                writer.WriteStartElement("", "Cell", ns);
                writer.WriteStartElement("", "Data", ns);
                writer.WriteAttributeString("ss", "Type", ns, type);
                writer.WriteString(cell);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Draws the data display's plot into a bitmap and saves it in the format.
        /// </summary>
        private void WritePicture(string path, ITestResult data, ImageFormat format)
        {
            using (Bitmap picture = DrawPicture(data))
            {
                picture.Save(path, format);
            }
        }

        /// <summary>
        /// The data display's plot of the data in a bitmap of the picture size.
        /// </summary>
        private Bitmap DrawPicture(ITestResult data)
        {
            Bitmap picture = new Bitmap(pictureSize.Width, pictureSize.Height);
            using (Graphics g = Graphics.FromImage(picture))
            {
                DataDisplay.Draw(g, new Rectangle(Point.Empty, pictureSize), data, properties);
            }
            return picture;
        }

        /// <summary>
        /// Writes the picture that WritePicture draws as an enhanced metafile: the header record,
        /// one EMR_STRETCHDIBITS record holding the picture as a device-independent bitmap, and
        /// the end-of-file record.
        /// </summary>
        private void WriteMetafile(string path, ITestResult data)
        {
            byte[] bitmap;
            float dpi;
            using (Bitmap picture = DrawPicture(data))
            using (MemoryStream stream = new MemoryStream())
            {
                picture.Save(stream, ImageFormat.Bmp);
                bitmap = stream.ToArray();
                using (Graphics g = Graphics.FromImage(picture))
                {
                    dpi = g.DpiX;
                }
            }
            // A bitmap file is a 14-byte file header, then the bitmap info and the bits; the header
            // tells where the bits start.
            int bitsOffset = BitConverter.ToInt32(bitmap, 10);
            int dibSize = bitmap.Length - 14;
            int padding = (4 - dibSize % 4) % 4;
            const int headerSize = 88, blitFieldsSize = 80, endSize = 20;
            int blitSize = blitFieldsSize + dibSize + padding;
            int width = pictureSize.Width, height = pictureSize.Height;
            // The frame in 0.01 mm and the reference device in mm, at the picture's resolution.
            int frameWidth = (int)Math.Round(width * 2540 / dpi), frameHeight = (int)Math.Round(height * 2540 / dpi);
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                // EMR_HEADER: bounds, frame, " EMF", version 1.0, file size, 3 records, 1 handle,
                // no description or palette, the device's size in pixels and millimeters.
                WriteIntegers(writer, 1, headerSize, 0, 0, width - 1, height - 1, 0, 0, frameWidth - 1, frameHeight - 1,
                    0x464D4520, 0x10000, headerSize + blitSize + endSize, 3, 1, 0, 0, 0,
                    width, height, (frameWidth + 50) / 100, (frameHeight + 50) / 100);
                // EMR_STRETCHDIBITS: bounds, destination, source, the bitmap info and bits that follow,
                // DIB_RGB_COLORS, SRCCOPY, destination size.
                WriteIntegers(writer, 81, blitSize, 0, 0, width - 1, height - 1, 0, 0, 0, 0, width, height,
                    blitFieldsSize, bitsOffset - 14, blitFieldsSize + bitsOffset - 14, bitmap.Length - bitsOffset,
                    0, 0x00CC0020, width, height);
                writer.Write(bitmap, 14, dibSize);
                writer.Write(new byte[padding]);
                // EMR_EOF: no palette.
                WriteIntegers(writer, 14, endSize, 0, 16, endSize);
            }
        }

        /// <summary>
        /// Writes the values as 32-bit little-endian integers.
        /// </summary>
        private static void WriteIntegers(BinaryWriter writer, params int[] values)
        {
            foreach (int value in values)
                writer.Write(value);
        }
    }
}
