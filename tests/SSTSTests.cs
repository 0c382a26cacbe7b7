/*
 * Drives the SSTS tag class, its configuration XML, and the MainForm and HistogramsTempTime
 * windows against the reader on the loopback address, using the first two tags of one inventory:
 * one that is logging and one that is stopped. WithMessageBoxesClosed runs each window job on its
 * own STA thread, dismisses the message boxes and save dialogs it raises, and returns how many
 * boxes it closed so tests can count the messages shown. Each test builds both SSTS objects on a
 * fresh connection, and the Xml and Parse helpers turn a Configuration into UTF-8 XML text and
 * back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.renvolor.RFIDLibrary;
using DemoSSTS;
using Xunit;
using ZedGraph;

namespace Tests
{
    /// <summary>
    /// SSTS over the library and the stand-in reader, on the two tags of stubs/sststags.txt: tag 1
    /// logs with timestamps, tag 2 is stopped and stores none.
    /// </summary>
    [Collection("reader")]
    public class SSTSTests : IDisposable
    {
        readonly CAENRFIDReader reader = new CAENRFIDReader();
        readonly CAENRFIDTag[] tags;
        readonly SSTS logging, stopped;

        public SSTSTests()
        {
            reader.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.1");
            // Tags are taken by position in the inventory, so tags[0] is the logging tag and
            // tags[1] the stopped one.
            tags = reader.GetSource("Source_0").InventoryTag();
            logging = new SSTS(tags[0]);
            stopped = new SSTS(tags[1]);
        }

        public void Dispose()
        {
            reader.Dispose();
        }

        static string Innermost(Exception e)
        {
            // Wrapped errors are unwound to the innermost one, whose message is what the tests
            // compare.
            while (e.InnerException != null)
                e = e.InnerException;
            return e.Message;
        }

        /// <summary>
        /// Runs a WinForms job on an STA thread while a timer closes the message boxes it shows.
        /// </summary>
        static int WithMessageBoxesClosed(Action job)
        {
            int closed = 0;
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // A Windows Forms timer ticks only through this thread's message loop, which a
                // modal message box or dialog keeps running, so the handler can reach the box
                // while the job is blocked inside it.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 })
                {
                    timer.Tick += (s, e) =>
                    {
                        // Boxes are matched by the type name of their form and copied to a list
                        // first, since closing one changes Application.OpenForms while it is being
                        // enumerated.
                        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().FullName.Contains("MessageBox")).ToList())
                        {
                            box.Close();
                            closed++;
                        }
                        // A file dialog is answered with the file name already set on it.
                        foreach (Button save in Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Button>()).Where(b => b.Text.Replace("&", "") == "Save").ToList())
                            save.PerformClick();
                    };
                    timer.Start();
                    // An exception, a failed Assert included, is kept and thrown again on the test
                    // thread, since one left on this thread would not fail the test.
                    try { job(); }
                    catch (Exception e) { error = e; }
                }
            });
            // Windows Forms and its common dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception("UI job failed", error);
            return closed;
        }

        [Fact]
        public void MainWindowConnectsShowsTheReaderAndListsTheTags()
        {
            string info = null;
            object[] listed = null;
            int messages = WithMessageBoxesClosed(() =>
            {
                using (MainForm window = new MainForm())
                {
                    window.Show();
                    // Connecting to an address with no reader is expected to show one message box
                    // and leave the label at its not-connected text, which is why exactly one box
                    // is counted.
                    window.Controls["addressBox"].Text = "127.0.0.9";
                    ((Button)window.Controls["connectButton"]).PerformClick();
                    Assert.Equal("Not connected", window.Controls["readerInfoLabel"].Text);

                    window.Controls["addressBox"].Text = "127.0.0.1";
                    ((Button)window.Controls["connectButton"]).PerformClick();
                    ((Button)window.Controls["inventoryButton"]).PerformClick();
                    info = window.Controls["readerInfoLabel"].Text;
                    listed = ((ListBox)window.Controls["tagList"]).Items.Cast<object>().ToArray();
                    window.Close();
                }
            });

            Assert.Equal(1, messages);
            Assert.Equal("Model: R-STANDIN   Serial number: SN000001", info);
            // Each ID is listed as hex bytes, each followed by a space.
            Assert.Equal(new object[] { "E2 00 68 0A 00 00 00 00 00 00 00 01 ", "E2 00 68 0A 00 00 00 00 00 00 00 02 " }, listed);
        }

        [Fact]
        public void StatusDecodesAlarmsCountersValuesAndDates()
        {
            SSTS.SSTSStatusInfo info = logging.GetStatusInfo();

            // Tag 1 reports high battery, two raised alarms, the second of four bins in alarm, and
            // bin counters that sum to 2 + 16 + 5 + 1 = 24, the same count getNumSamples returns.
            Assert.Equal(SSTS.StatusRegisterBitMask.BatteryHigh, info.BatteryLevel);
            Assert.Equal(new[] { false, true, true, false, false }, new[] { info.ETAAlarm, info.HistoThresholdAlarm, info.MeanKineticsAlarm, info.ArrheniusAlarm, info.MemoryFull });
            Assert.Equal(new[] { false, true, false, false }, info.BinAlarm);
            Assert.Equal(new ushort[] { 2, 16, 5, 1 }, info.bincounter);
            Assert.Equal(new[] { 5f, 6.5f }, new[] { info.LastSample, info.MKTValue });
            Assert.Equal(0.42f, info.ArrheniusValue, 5);
            Assert.Equal(24, logging.getNumSamples());
            Assert.True(logging.IsLogging());
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), logging.getInitDate());
            Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0), logging.getShippingDate());
            Assert.Equal(new DateTime(2026, 12, 3, 18, 0, 0), logging.getETA());
            Assert.Equal(new DateTime(2026, 12, 1, 15, 0, 0), logging.getStopDate());
            Assert.Equal(new ushort[] { 2, 5 }, logging.getChipRevision());

            SSTS.SSTSStatusInfo other = stopped.GetStatusInfo();
            Assert.Equal(SSTS.StatusRegisterBitMask.BatteryMid, other.BatteryLevel);
            Assert.Equal(new[] { true, true, false, true, true }, new[] { other.ETAAlarm, other.HistoThresholdAlarm, other.MeanKineticsAlarm, other.ArrheniusAlarm, other.MemoryFull });
            // The start delay (1800 s) is enabled on tag 2, so it is added to the shipping date.
            Assert.Equal(new DateTime(2026, 11, 20, 8, 30, 0), stopped.getShippingDate());
        }

        [Fact]
        public void StartsAndStopsLogging()
        {
            stopped.SSTSStart();
            Assert.True(stopped.IsLogging());
            stopped.SSTSStop();
            Assert.False(stopped.IsLogging());
        }

        [Fact]
        public void ResetAndDateAreRefusedWhileLoggingAndSetOtherwise()
        {
            // While the tag logs, the reset is refused with a plain Exception and the date change
            // fails with the refusal nested inside; the unchanged initial date shows nothing was
            // written.
            Assert.Equal("Can't reset during logging", Assert.Throws<Exception>(() => logging.SSTSReset()).Message);
            Assert.StartsWith("Cannot set param during the logging", Innermost(Assert.ThrowsAny<Exception>(() => logging.SetDate(DateTime.Now))));
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), logging.getInitDate());

            DateTime date = new DateTime(2026, 12, 14, 10, 11, 12);
            // On the stopped tag the date is set first and the reset follows, and the new date
            // must still be there after the reset.
            stopped.SetDate(date);
            stopped.SSTSReset();
            Assert.Equal(date, stopped.getInitDate());
            // The two bytes at 0x14 of bank 3 are read directly, and the second one masked with
            // ControlRegisterBitMask.ResetMemory must give 1.
            Assert.Equal(1, reader.GetSource("Source_0").ReadTagData_EPC_C1G2(tags[1], 3, 0x14, 2)[1] & SSTS.ControlRegisterBitMask.ResetMemory);
        }

        static string Xml(SSTS tag, Configuration conf)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                tag.SerializeConf(stream, conf);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static Configuration Parse(SSTS tag, string xml)
        {
            return tag.DeserializeConf(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
        }

        [Fact]
        public void ConfigurationReadWrittenBackAndReadAgain()
        {
            // The raw bytes at 0x14 are kept so that writing the original XML back can be shown to
            // restore them exactly.
            byte[] control = reader.GetSource("Source_0").ReadTagData_EPC_C1G2(tags[1], 3, 0x14, 2);
            string before = Xml(stopped, stopped.getConfigurationFromTag());
            Assert.Contains("<SamplingInterval>900</SamplingInterval>", before);
            Assert.Contains("<EnableStartStopButton>true</EnableStartStopButton>", before);

            // A start delay above 32767 s is read back as the same unsigned value.
            string changed = before.Replace("<ShelfQ10>2.5<", "<ShelfQ10>3.5<").Replace("<StartDelay>1800<", "<StartDelay>40000<");
            stopped.setConfigurationToTag(Parse(stopped, changed));

            // Comparing the whole XML read back shows both edits landed and nothing else moved.
            Assert.Equal(changed, Xml(stopped, stopped.getConfigurationFromTag()));
            stopped.setConfigurationToTag(Parse(stopped, before));
            Assert.Equal(control, reader.GetSource("Source_0").ReadTagData_EPC_C1G2(tags[1], 3, 0x14, 2));
        }

        [Fact]
        public void AMalformedFileOrValueLeavesTheTagAsItWas()
        {
            string before = Xml(stopped, stopped.getConfigurationFromTag());

            Assert.ThrowsAny<Exception>(() => Parse(stopped, before.Substring(0, 300)));
            // The bad ShelfRefTime is paired with a valid ShelfQ10 change, so the final comparison
            // shows that a failing value keeps the valid one from being written as well.
            Assert.ThrowsAny<Exception>(() => stopped.setConfigurationToTag(Parse(stopped, before.Replace("<ShelfRefTime>480<", "<ShelfRefTime>abc<").Replace("<ShelfQ10>2.5<", "<ShelfQ10>3.5<"))));

            Assert.Equal(before, Xml(stopped, stopped.getConfigurationFromTag()));
        }

        static PointPairList Chart(SSTS tag, int bands)
        {
            PointPairList points = null;
            WithMessageBoxesClosed(() =>
            {
                using (HistogramsTempTime chart = new HistogramsTempTime(tag, new Button()))
                {
                    chart.Show();
                    ZedGraphControl graph = chart.Controls.OfType<ZedGraphControl>().Single();
                    // Refresh loads the samples; bands are counted as the boxes placed in
                    // chart-fraction X and Y-scale units, one per expected band.
                    chart.Controls.OfType<Button>().Single(b => b.Text == "Refresh").PerformClick();
                    Assert.Single(graph.GraphPane.CurveList);
                    points = (PointPairList)graph.GraphPane.CurveList[0].Points;
                    Assert.Equal(bands, graph.GraphPane.GraphObjList.OfType<BoxObj>().Count(b => b.Location.CoordinateFrame == CoordType.XChartFractionYScale));
                    chart.Close();
                }
            });
            return points;
        }

        [Fact]
        public void ChartTakesStoredTimestamps()
        {
            PointPairList points = Chart(logging, 4);

            Assert.Equal(24, points.Count);
            Assert.Equal(new[] { 4.0, 4.5, 5.0 }, points.Take(3).Select(p => p.Y));
            Assert.Equal(new DateTime(2026, 12, 1, 9, 15, 0), new XDate(points[0].X).DateTime);
            Assert.Equal(new DateTime(2026, 12, 1, 15, 0, 0), new XDate(points[23].X).DateTime);
        }

        [Fact]
        public void ChartRebuildsTimesFromTheBinIntervals()
        {
            // The stopped tag stores no timestamps, so the times of its 30 points are rebuilt from
            // the bin intervals and the start delay.
            PointPairList points = Chart(stopped, 3);

            Assert.Equal(30, points.Count);
            Assert.Equal(new[] { -2.0, -1.5, -1.0, 0.5, 2.0 }, points.Take(5).Select(p => p.Y));
            // Shipping 08:00, plus the 1800 s start delay once, plus the first 1800 s interval.
            Assert.Equal(new DateTime(2026, 11, 20, 9, 0, 0), new XDate(points[0].X).DateTime);
            // Samples up to 0 °C come every 1800 s, up to 10 °C every 900 s.
            Assert.Equal(new[] { 1800.0, 1800, 900, 900 }, Enumerable.Range(1, 4).Select(i => Math.Round((new XDate(points[i].X).DateTime - new XDate(points[i - 1].X).DateTime).TotalSeconds)));
        }

        [Fact]
        public void ChartReadsTheLimitsAgainWhenTheFirstReadFails()
        {
            int messages = WithMessageBoxesClosed(() =>
            {
                // Disconnecting before the window is built makes its first read of the limits
                // fail; reconnecting before Show lets the later read succeed and draw all 3 bands.
                reader.Disconnect();
                using (HistogramsTempTime chart = new HistogramsTempTime(stopped, new Button()))
                {
                    reader.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.1");
                    chart.Show();
                    Assert.Equal(3, chart.Controls.OfType<ZedGraphControl>().Single().GraphPane.GraphObjList.OfType<BoxObj>().Count());
                    chart.Close();
                }
            });

            // The failed read at opening, then the download's message.
            Assert.Equal(2, messages);
        }

        [Fact]
        public void DumpWritesTheChartedTimesOnA24HourClock()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            WithMessageBoxesClosed(() =>
            {
                using (HistogramsTempTime chart = new HistogramsTempTime(logging, new Button()))
                {
                    chart.Show();
                    ((SaveFileDialog)typeof(HistogramsTempTime).GetField("saveFileDialog1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(chart)).FileName = file;
                    chart.Controls.OfType<Button>().Single(b => b.Text == "Dump").PerformClick();
                    chart.Close();
                }
            });

            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(26, lines.Length);
            Assert.Equal("12/01/2026 13.00.00\t4", lines[17]);
        }

        [Fact]
        public void StoreXmlBinsWritesSixteenBins()
        {
            string file = Path.GetTempFileName();
            // StoreXmlBins writes the file without a tag, and the stopped tag's DeserializeConf
            // only parses it; the fourth item is the bins section.
            BinUtil.StoreXmlBins(file);

            using (FileStream stream = File.OpenRead(file))
                Assert.Equal(16, ((ConfigurationBins)stopped.DeserializeConf(stream).Items[3]).Bin.Length);
            File.Delete(file);
        }
    }
}
