/*
 * Drives a reader from a window. Connect opens the link with the port type and address typed in,
 * and Inventory reads the tags seen by Source_0. Picking a tag in the list wraps it in an SSTS
 * object, which every other button acts on. The tags array and the list box are filled in the same
 * order, so a list index picks its tag directly. Each handler runs through Run, so any failure,
 * including clicking out of order, ends in a warning box rather than an unhandled exception.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using com.renvolor.RFIDLibrary;

namespace DemoSSTS
{
    /// <summary>
    /// Main window: connects to a reader, lists the tags in its field and runs the SSTS jobs on
    /// the selected one.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Indexed by the status battery level, so levels 0 to 3 map to these names; any other
        /// value throws, and Run reports it.
        /// </summary>
        private static readonly string[] batteryLevels = { "Empty", "Low", "Mid", "High" };

        private CAENRFIDReader reader;
        /// <summary>
        /// Starts empty rather than null and is replaced by each inventory; tagList item i shows
        /// tags[i].
        /// </summary>
        private CAENRFIDTag[] tags = new CAENRFIDTag[0];
        /// <summary>
        /// The selected tag, or null when none is selected; every use goes through SelectedTag.
        /// </summary>
        private SSTS ssts;

        private Label label1;
        private TextBox addressBox;
        private ComboBox portBox;
        private Button connectButton;
        private Label readerInfoLabel;
        private Button inventoryButton;
        private ListBox tagList;
        private Button statusButton;
        private Button startButton;
        private Button stopButton;
        private Button resetButton;
        private Button setDateButton;
        private Button saveConfButton;
        private Button loadConfButton;
        private Button chartButton;
        private TextBox outputBox;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs one job; SSTS wraps causes in exceptions with empty messages, so the innermost
        /// message is shown.
        /// </summary>
        private void Run(Action job)
        {
            try
            {
                job();
            }
            catch (Exception e)
            {
                // Exceptions thrown directly by these handlers have no inner exception, so their
                // own message is shown.
                while (e.InnerException != null)
                    e = e.InnerException;
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Throwing here aborts the job before any tag command is sent, and Run turns it into the
        /// warning box.
        /// </summary>
        private SSTS SelectedTag
        {
            get
            {
                if (ssts == null)
                    throw new Exception("Choose a tag from the inventory first.");
                return ssts;
            }
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            Run(delegate
            {
                // Dispose disconnects the previous reader before a new one replaces it.
                if (reader != null)
                    reader.Dispose();
                reader = new CAENRFIDReader();
                // Reset before Connect, so a failed connection leaves the label reading Not
                // connected.
                readerInfoLabel.Text = "Not connected";
                // The port text parses back into the enum because portBox lists the enum names
                // themselves.
                reader.Connect((CAENRFIDPort)Enum.Parse(typeof(CAENRFIDPort), portBox.Text), addressBox.Text);
                CAENRFIDReaderInfo info = reader.GetReaderInfo();
                readerInfoLabel.Text = "Model: " + info.GetModel() + "   Serial number: " + info.GetSerialNumber();
            });
        }

        private void inventoryButton_Click(object sender, EventArgs e)
        {
            Run(delegate
            {
                if (reader == null)
                    throw new Exception("Connect to a reader first.");
                // The list and selection are cleared before the inventory, so if it throws, no
                // stale tag stays selected.
                tagList.Items.Clear();
                ssts = null;
                tags = reader.GetSource("Source_0").InventoryTag();
                foreach (CAENRFIDTag tag in tags)
                    tagList.Items.Add(UTILITY.ReadDataToHEX(tag.GetId()));
            });
        }

        private void tagList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared list gives index -1 and no tag; each new selection builds a fresh SSTS for
            // tags[i].
            ssts = (tagList.SelectedIndex < 0) ? null : new SSTS(tags[tagList.SelectedIndex]);
        }

        private void statusButton_Click(object sender, EventArgs e)
        {
            Run(delegate
            {
                SSTS.SSTSStatusInfo info = SelectedTag.GetStatusInfo();
                ushort[] revision = SelectedTag.getChipRevision();
                StringBuilder text = new StringBuilder();
                text.AppendLine("Battery level: " + batteryLevels[info.BatteryLevel]);
                text.AppendLine("ETA alarm: " + info.ETAAlarm);
                text.AppendLine("Memory full: " + info.MemoryFull);
                text.AppendLine("Histogram threshold alarm: " + info.HistoThresholdAlarm);
                text.AppendLine("Mean kinetic temperature alarm: " + info.MeanKineticsAlarm);
                text.AppendLine("Arrhenius shelf life alarm: " + info.ArrheniusAlarm);
                // One line per bin; for example, bin 2 prints its alarm flag and its counter.
                for (int i = 0; i < info.BinAlarm.Length; i++)
                    text.AppendLine("Bin " + i + ": alarm " + info.BinAlarm[i] + ", counter " + info.bincounter[i]);
                text.AppendLine("Last temperature: " + info.LastSample + " °C");
                text.AppendLine("MKT value: " + info.MKTValue + " °C");
                text.AppendLine("Arrhenius value: " + info.ArrheniusValue);
                text.AppendLine("Samples: " + SelectedTag.getNumSamples());
                text.AppendLine("Logging: " + SelectedTag.IsLogging());
                text.AppendLine("Init date: " + SelectedTag.getInitDate());
                text.AppendLine("Shipping date: " + SelectedTag.getShippingDate());
                text.AppendLine("ETA: " + SelectedTag.getETA());
                text.AppendLine("Stop date: " + SelectedTag.getStopDate());
                // Major and minor revision; for example, {1, 2} prints 1.2.
                text.AppendLine("Chip revision: " + revision[0] + "." + revision[1]);
                outputBox.Text = text.ToString();
            });
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            Run(delegate { SelectedTag.SSTSStart(); outputBox.Text = "Logging started."; });
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            Run(delegate { SelectedTag.SSTSStop(); outputBox.Text = "Logging stopped."; });
        }

        private void resetButton_Click(object sender, EventArgs e)
        {
            Run(delegate { SelectedTag.SSTSReset(); outputBox.Text = "Memory reset."; });
        }

        private void setDateButton_Click(object sender, EventArgs e)
        {
            Run(delegate
            {
                // The same value is written and shown, so the message matches what the tag
                // received.
                DateTime now = DateTime.Now;
                SelectedTag.SetDate(now);
                outputBox.Text = "Tag date set to " + now + ".";
            });
        }

        private void saveConfButton_Click(object sender, EventArgs e)
        {
            Run(delegate
            {
                // Read before the dialog, so a tag error shows before any file is chosen;
                // cancelling writes no file.
                Configuration conf = SelectedTag.getConfigurationFromTag();
                saveFileDialog1.Filter = "xml files (*.xml)|*.xml";
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Disposing the stream closes the file before the success message.
                    using (Stream stream = saveFileDialog1.OpenFile())
                        SelectedTag.SerializeConf(stream, conf);
                    outputBox.Text = "Configuration saved to " + saveFileDialog1.FileName + ".";
                }
            });
        }

        private void loadConfButton_Click(object sender, EventArgs e)
        {
            Run(delegate
            {
                // Checked before the dialog, so no file is picked when no tag is selected.
                SSTS tag = SelectedTag;
                openFileDialog1.Filter = "xml files (*.xml)|*.xml";
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    Configuration conf;
                    // The file is closed before the tag is written; a file that fails to
                    // deserialize throws here, and setConfigurationToTag is never reached.
                    using (Stream stream = openFileDialog1.OpenFile())
                        conf = tag.DeserializeConf(stream);
                    tag.setConfigurationToTag(conf);
                    outputBox.Text = "Configuration " + openFileDialog1.FileName + " written to the tag.";
                }
            });
        }

        private void chartButton_Click(object sender, EventArgs e)
        {
            // Each click opens another non-modal window, and the form stays usable while it is
            // shown.
            Run(delegate { new HistogramsTempTime(SelectedTag, chartButton).Show(); });
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Dispose disconnects the reader when the window closes.
            if (reader != null)
                reader.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Lays out the controls and hooks each button's Click to its handler; portBox holds the
        /// TCP and RS232 enum names with TCP selected, and the address defaults to 127.0.0.1.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.addressBox = new TextBox();
            this.portBox = new ComboBox();
            this.connectButton = new Button();
            this.readerInfoLabel = new Label();
            this.inventoryButton = new Button();
            this.tagList = new ListBox();
            this.statusButton = new Button();
            this.startButton = new Button();
            this.stopButton = new Button();
            this.resetButton = new Button();
            this.setDateButton = new Button();
            this.saveConfButton = new Button();
            this.loadConfButton = new Button();
            this.chartButton = new Button();
            this.outputBox = new TextBox();
            this.saveFileDialog1 = new SaveFileDialog();
            this.openFileDialog1 = new OpenFileDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(55, 20);
            this.label1.Text = "Reader";
            // 
            // addressBox
            // 
            this.addressBox.Location = new Point(70, 12);
            this.addressBox.Name = "addressBox";
            this.addressBox.Size = new Size(170, 20);
            this.addressBox.Text = "127.0.0.1";
            // 
            // portBox
            // 
            this.portBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.portBox.Items.AddRange(new object[] { CAENRFIDPort.CAENRFID_TCP.ToString(), CAENRFIDPort.CAENRFID_RS232.ToString() });
            this.portBox.Location = new Point(250, 12);
            this.portBox.Name = "portBox";
            this.portBox.SelectedIndex = 0;
            this.portBox.Size = new Size(140, 21);
            // 
            // connectButton
            // 
            this.connectButton.Location = new Point(400, 10);
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new Size(90, 25);
            this.connectButton.Text = "Connect";
            this.connectButton.Click += new EventHandler(this.connectButton_Click);
            // 
            // readerInfoLabel
            // 
            this.readerInfoLabel.Location = new Point(12, 45);
            this.readerInfoLabel.Name = "readerInfoLabel";
            this.readerInfoLabel.Size = new Size(478, 20);
            this.readerInfoLabel.Text = "Not connected";
            // 
            // inventoryButton
            // 
            this.inventoryButton.Location = new Point(12, 72);
            this.inventoryButton.Name = "inventoryButton";
            this.inventoryButton.Size = new Size(90, 25);
            this.inventoryButton.Text = "Inventory";
            this.inventoryButton.Click += new EventHandler(this.inventoryButton_Click);
            // 
            // tagList
            // 
            this.tagList.Location = new Point(12, 105);
            this.tagList.Name = "tagList";
            this.tagList.Size = new Size(300, 264);
            this.tagList.SelectedIndexChanged += new EventHandler(this.tagList_SelectedIndexChanged);
            // 
            // statusButton
            // 
            this.statusButton.Location = new Point(330, 105);
            this.statusButton.Name = "statusButton";
            this.statusButton.Size = new Size(160, 25);
            this.statusButton.Text = "Status";
            this.statusButton.Click += new EventHandler(this.statusButton_Click);
            // 
            // startButton
            // 
            this.startButton.Location = new Point(330, 135);
            this.startButton.Name = "startButton";
            this.startButton.Size = new Size(160, 25);
            this.startButton.Text = "Start logging";
            this.startButton.Click += new EventHandler(this.startButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.Location = new Point(330, 165);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new Size(160, 25);
            this.stopButton.Text = "Stop logging";
            this.stopButton.Click += new EventHandler(this.stopButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.Location = new Point(330, 195);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new Size(160, 25);
            this.resetButton.Text = "Reset memory";
            this.resetButton.Click += new EventHandler(this.resetButton_Click);
            // 
            // setDateButton
            // 
            this.setDateButton.Location = new Point(330, 225);
            this.setDateButton.Name = "setDateButton";
            this.setDateButton.Size = new Size(160, 25);
            this.setDateButton.Text = "Set date and time";
            this.setDateButton.Click += new EventHandler(this.setDateButton_Click);
            // 
            // saveConfButton
            // 
            this.saveConfButton.Location = new Point(330, 255);
            this.saveConfButton.Name = "saveConfButton";
            this.saveConfButton.Size = new Size(160, 25);
            this.saveConfButton.Text = "Save configuration...";
            this.saveConfButton.Click += new EventHandler(this.saveConfButton_Click);
            // 
            // loadConfButton
            // 
            this.loadConfButton.Location = new Point(330, 285);
            this.loadConfButton.Name = "loadConfButton";
            this.loadConfButton.Size = new Size(160, 25);
            this.loadConfButton.Text = "Load configuration...";
            this.loadConfButton.Click += new EventHandler(this.loadConfButton_Click);
            // 
            // chartButton
            // 
            this.chartButton.Location = new Point(330, 315);
            this.chartButton.Name = "chartButton";
            this.chartButton.Size = new Size(160, 25);
            this.chartButton.Text = "Temperature chart";
            this.chartButton.Click += new EventHandler(this.chartButton_Click);
            // 
            // outputBox
            // 
            this.outputBox.Location = new Point(505, 12);
            this.outputBox.Multiline = true;
            this.outputBox.Name = "outputBox";
            this.outputBox.ReadOnly = true;
            this.outputBox.ScrollBars = ScrollBars.Vertical;
            this.outputBox.Size = new Size(375, 357);
            // 
            // MainForm
            // 
            this.ClientSize = new Size(892, 381);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.addressBox);
            this.Controls.Add(this.portBox);
            this.Controls.Add(this.connectButton);
            this.Controls.Add(this.readerInfoLabel);
            this.Controls.Add(this.inventoryButton);
            this.Controls.Add(this.tagList);
            this.Controls.Add(this.statusButton);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.setDateButton);
            this.Controls.Add(this.saveConfButton);
            this.Controls.Add(this.loadConfButton);
            this.Controls.Add(this.chartButton);
            this.Controls.Add(this.outputBox);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "DemoSSTS";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
