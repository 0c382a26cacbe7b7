/*
 * Shows a window that plots temperature samples from an SSTS object against time with ZedGraph,
 * and can dump the same samples to a text file. Draw builds a new pane on each call. When the
 * device stored timestamps, they are plotted as given. Otherwise each sample's time is rebuilt
 * from the shipping date and from a sampling interval picked by comparing the sample with the high
 * limits. Draw also fills the sample arrays that the Dump handler later writes, and the caller's
 * button stays disabled until this window closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using System.IO;
using System.Drawing.Drawing2D;

namespace DemoSSTS
{
    public class HistogramsTempTime : Form
    {
        private GraphPane myPane;
        private PointPairList list;
        private LineItem myCurve;
        private SSTS TheSSTS;
        private PointPairList timeTemp;
        /// <summary>
        /// Set by Draw when timestamps are stored, and read back by the Dump handler.
        /// </summary>
        private SSTS.SampleTimeStamp[] samplets;
        /// <summary>
        /// Holds the untimestamped samples. It runs parallel to samplefts, so index i in both
        /// arrays refers to the same reading.
        /// </summary>
        private float[] samplef;
        private DateTime[] samplefts;
        /// <summary>
        /// Holds the high limits, read in the constructor or lazily by Draw. Index j of this array
        /// is paired with entry j of the sampling-interval array.
        /// </summary>
        private float[] hls;
        private Color[] limitColor = { Color.Red, Color.Purple, Color.White, Color.Blue, Color.Yellow };
        /// <summary>
        /// Disabled while this form is open and re-enabled in the FormClosed handler.
        /// </summary>
        private Button ParentFormButton;

        private IContainer components;
        private GraphPane zed1;
        private ZedGraphControl zedGraphControl2;
        private Button button4;
        private Button button3;
        private SaveFileDialog saveFileDialog1;

        public HistogramsTempTime(SSTS tag, Button parentFormButton)
        {
            InitializeComponent();
            this.TheSSTS = tag;
            this.ParentFormButton = parentFormButton;
            ParentFormButton.Enabled = false;
            try
            {
                // The high limits are read here. If this read fails, the next Draw (Refresh) reads
                // them again.
                this.hls = TheSSTS.getHighLimits();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error while reading tag data.Retry with \"Refresh Button\"", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // This must follow InitializeComponent, which sets PointDateFormat to "g" and would
            // otherwise override this value.
            zedGraphControl2.PointDateFormat = "dd/MM/yyyy HH.mm.ss";
        }

        private void Histograms_Load(object sender, EventArgs e)
        {
            Draw(zedGraphControl2);
        }

        /// <summary>
        /// The pane is replaced on every call, so a Refresh does not pile curves, limit boxes or
        /// title text onto earlier ones. Any exception aborts the remaining setup and shows a
        /// message.
        /// </summary>
        private void Draw(ZedGraphControl zgc)
        {
            zgc.GraphPane = new GraphPane();
            myPane = zgc.GraphPane;
            myPane.Title.Text = "Temperature Graph";
            myPane.YAxis.Title.Text = "Temperature (°C)";
            myPane.XAxis.Scale.FontSpec.Angle = 90;
            myPane.XAxis.Scale.FontSpec.IsBold = true;
            myPane.XAxis.Scale.FontSpec.Size = 10;
            PointPairList list = new PointPairList();
            LineItem myCurve2 = null;

            try
            {
                // Retries the limit read when the constructor's attempt failed.
                if (hls == null)
                    hls = TheSSTS.getHighLimits();

                if (TheSSTS.isDataStampStored())
                {
                    samplets = TheSSTS.getMemorySampleTime();

                    for (int i = 0; i < samplets.Length; i++)
                    {
                        DateTime d = samplets[i].timestamp;
                        // XDate turns the DateTime into the numeric date value that the date axis
                        // uses.
                        list.Add(new XDate(d), samplets[i].temperature);
                    }
                    myCurve2 = myPane.AddCurve("label", list, Color.Blue, SymbolType.Circle);
                }
                else
                {
                    samplef = TheSSTS.getMemorySample();
                    ushort[] si = TheSSTS.getSamplingInterval();
                    DateTime shippingDate = TheSSTS.getShippingDate();
                    samplefts = new DateTime[samplef.Length];

                    // If a sample is above every limit, no match is found, and the interval chosen
                    // for the previous sample is kept.
                    ushort currentInterval = si[0];
                    double time = 0;
                    DateTime timeInstant = new DateTime();

                    // getShippingDate already holds the start delay when it is enabled, so the
                    // first sample is counted from the shipping date plus the delay.

                    for (int i = 0; i < samplef.Length; i++)
                    {
                        // The first limit in array order that the sample does not exceed selects
                        // si[j]. This indexing needs si to have at least as many entries as hls.
                        for (int j = 0; j < hls.Length; j++)
                        {
                            if (samplef[i] <= hls[j])
                            {
                                currentInterval = si[j];
                                break;
                            }
                        }

                        // Moves time up to the next multiple of the current interval, always
                        // strictly later. For example, time 25 with interval 10 gives (2+1)*10 =
                        // 30, and time 0 with interval 60 gives 60. So the first sample lands one
                        // interval after the shipping date.
                        time = ((int)(time / currentInterval) + 1) * currentInterval;
                        timeInstant = shippingDate.AddSeconds(time);
                        samplefts[i] = timeInstant;
                        list.Add(new XDate(timeInstant), samplef[i]);
                    }

                    myCurve2 = myPane.AddCurve("label", list, Color.Blue, SymbolType.Diamond);
                }

                myPane.XAxis.Type = AxisType.Date;
                myPane.XAxis.Scale.FontSpec.Angle = 65;

                myPane.XAxis.Title.Text = "Time";
                myPane.XAxis.Scale.FontSpec.IsBold = true;
                myPane.XAxis.Scale.FontSpec.Size = 12;
                myPane.XAxis.Scale.Format = "dd/MM/yyyy HH.mm.ss";

                myPane.Legend.IsVisible = false;

                float width = 0f;
                // Draws one shaded band per limit, with its top at the rounded limit. BoxObj's
                // fourth argument is the band's height in degrees, even though the variable is
                // called width.
                for (int i = 0; i < hls.Length; i++)
                {
                    if (i == 0)
                    {
                        // The first band reaches from the first limit down to -20, the Y-axis
                        // minimum. For example, a limit of 8.04 gives a top of 8.0 and a height of
                        // Round(28.04, 1) = 28.0.
                        width = (float)Math.Round(Math.Abs(-20 - hls[i]), 1);
                        BoxObj obj = new BoxObj(0, Math.Round(hls[i], 1), 1, width);
                        obj.Fill = new Fill(Color.Red);
                        obj.ZOrder = ZOrder.E_BehindCurves;
                        obj.IsClippedToChartRect = true;
                        // X is given as a fraction of the chart width, so 0 to 1 spans the whole
                        // chart whatever the time range; Y is in degrees on the temperature scale.
                        obj.Location.CoordinateFrame = CoordType.XChartFractionYScale;

                        // A dash-dot line marks the limit across the full chart width.
                        LineObj tbArrow = new LineObj(Color.Red, 0, Math.Round(hls[i], 1), 1, Math.Round(hls[i], 1));
                        tbArrow.IsClippedToChartRect = true;
                        tbArrow.ZOrder = ZOrder.E_BehindCurves;
                        tbArrow.Line.Style = DashStyle.DashDot;
                        tbArrow.Location.CoordinateFrame = CoordType.XChartFractionYScale;
                        tbArrow.Line.Width = 1.2f;

                        myPane.GraphObjList.Add(obj);
                        myPane.GraphObjList.Add(tbArrow);
                    }
                    else
                    {
                        // Each later band fills the gap back to the previous limit. For example,
                        // with limits 8 and 25 the second band covers 25 down to 8. This height is
                        // not rounded.
                        width = Math.Abs(hls[i - 1] - hls[i]);

                        BoxObj obj = new BoxObj(0, Math.Round(hls[i], 1), 1, width);
                        obj.Fill = new Fill(Color.Red);
                        obj.ZOrder = ZOrder.E_BehindCurves;
                        obj.IsClippedToChartRect = true;
                        obj.Location.CoordinateFrame = CoordType.XChartFractionYScale;

                        LineObj tbArrow = new LineObj(Color.Red, 0, Math.Round(hls[i], 1), 1, Math.Round(hls[i], 1));
                        tbArrow.IsClippedToChartRect = true;
                        tbArrow.ZOrder = ZOrder.E_BehindCurves;
                        tbArrow.Line.Style = DashStyle.DashDot;
                        tbArrow.Location.CoordinateFrame = CoordType.XChartFractionYScale;
                        tbArrow.Line.Width = 1.2f;
                        myPane.GraphObjList.Add(obj);
                        myPane.GraphObjList.Add(tbArrow);
                    }
                }

                // Adds the dates to the title only once per Draw, because the pane and its title
                // are new each time.
                myPane.Title.Text = myPane.Title.Text + "(Shipping Date:" + TheSSTS.getShippingDate().ToString("dd/MM/yyyy HH.mm.ss") + " ; Stop Date:" + TheSSTS.getStopDate().ToString("dd/MM/yyyy HH.mm.ss") + ")";

                myPane.XAxis.Title.FontSpec.Size = 10f;
                myPane.YAxis.Title.FontSpec.Size = 10f;
                myPane.Title.FontSpec.Size = 12f;

                myPane.XAxis.Scale.FontSpec.Size = 10f;
                myPane.YAxis.Scale.FontSpec.Size = 10f;
                // The Y range is fixed, so the first band's bottom edge at -20 lines up with the
                // axis minimum.
                myPane.YAxis.Scale.Min = -20;
                myPane.YAxis.Scale.Max = 70;

                myCurve2.Line.Width = 1.5f;
                myCurve2.Symbol.Fill = new Fill(Color.White);
                myCurve2.Symbol.Size = 5;

                myPane.Chart.Fill = new Fill(Color.White);

                // Fits the pane to the control's current display area before the scales are
                // recalculated.
                Rectangle rect = zgc.DisplayRectangle;
                using (Graphics g = zgc.CreateGraphics())
                    myPane.ReSize(g, new RectangleF(rect.Location, new SizeF(rect.Size.Width, rect.Size.Height)));

                DateTime shipDate = TheSSTS.getShippingDate();
                DateTime stopDate = TheSSTS.getStopDate();

                // Recalculates the auto-scaled date axis from the new curve; the Y limits set
                // above stay fixed.
                zgc.AxisChange();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error in data reading.Please retry pressing the Refresh button.", "Error", MessageBoxButtons.OK);
            }
            // Hiding and then showing the control forces it to repaint with the new pane.
            zgc.Hide();
            zgc.Show();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Draw(zedGraphControl2);
        }

        /// <summary>
        /// Writes the arrays that Draw last filled, so the dumped times match the plotted ones,
        /// including the rebuilt times when no timestamps are stored.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "txt files (*.txt)|*.txt";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Stream myStream;
                // OpenFile creates or overwrites the file the user picked.
                if ((myStream = saveFileDialog1.OpenFile()) != null)
                {
                    StreamWriter stream = new StreamWriter(myStream);
                    try
                    {
                        if (TheSSTS.isDataStampStored())
                        {
                            // The header carries today's date in the current culture's short date
                            // format.
                            stream.WriteLine("              Easy2Log Temperature Dump (" + DateTime.Today.ToShortDateString() + ")");
                            stream.WriteLine("");
                            for (int i = 0; i < samplets.Length; i++)
                            {
                                // This uses a month-first 24-hour format, unlike the day-first
                                // format on the chart.
                                stream.WriteLine(samplets[i].timestamp.ToString("MM/dd/yyyy HH.mm.ss") + "\t" + samplets[i].temperature.ToString());
                            }
                        }
                        else
                        {
                            stream.WriteLine("              Easy2Log Temperature Dump (" + DateTime.Today.ToShortDateString() + ")");
                            stream.WriteLine("");
                            for (int i = 0; i < samplef.Length; i++)
                            {
                                // Uses the times Draw computed in samplefts, not times read again
                                // from the device.
                                stream.WriteLine(samplefts[i].ToString("MM/dd/yyyy HH.mm.ss") + "\t" + samplef[i].ToString());
                            }
                        }
                    }
                    finally
                    {
                        // Closing the writer flushes the buffered lines to the file.
                        // The finally closes it even when writing fails.
                        stream.Close();
                        myStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gives control back to the caller's button that was disabled in the constructor.
        /// </summary>
        private void HistogramsTempTime_FormClosed(object sender, FormClosedEventArgs e)
        {
            ParentFormButton.Enabled = true;
        }

        /// <summary>
        /// Disposes the designer components container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the chart and the Dump and Refresh buttons. It also wires Load to the first Draw
        /// and FormClosed to re-enabling the parent button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HistogramsTempTime));
            this.zedGraphControl2 = new ZedGraphControl();
            this.button4 = new Button();
            this.button3 = new Button();
            this.saveFileDialog1 = new SaveFileDialog();
            this.SuspendLayout();
            // 
            // zedGraphControl2
            // 
            this.zedGraphControl2.BackgroundImage = (Image)resources.GetObject("zedGraphControl2.BackgroundImage");
            this.zedGraphControl2.BorderStyle = BorderStyle.Fixed3D;
            this.zedGraphControl2.EditButtons = MouseButtons.Left;
            this.zedGraphControl2.EditModifierKeys = Keys.Alt;
            this.zedGraphControl2.IsAutoScrollRange = false;
            this.zedGraphControl2.IsEnableHEdit = false;
            this.zedGraphControl2.IsEnableHPan = true;
            this.zedGraphControl2.IsEnableHZoom = true;
            this.zedGraphControl2.IsEnableVEdit = false;
            this.zedGraphControl2.IsEnableVPan = true;
            this.zedGraphControl2.IsEnableVZoom = true;
            this.zedGraphControl2.IsPrintFillPage = true;
            this.zedGraphControl2.IsPrintKeepAspectRatio = true;
            this.zedGraphControl2.IsScrollY2 = false;
            this.zedGraphControl2.IsShowContextMenu = true;
            this.zedGraphControl2.IsShowCopyMessage = true;
            this.zedGraphControl2.IsShowCursorValues = false;
            this.zedGraphControl2.IsShowHScrollBar = false;
            this.zedGraphControl2.IsShowPointValues = false;
            this.zedGraphControl2.IsShowVScrollBar = false;
            this.zedGraphControl2.IsSynchronizeXAxes = false;
            this.zedGraphControl2.IsSynchronizeYAxes = false;
            this.zedGraphControl2.IsZoomOnMouseCenter = false;
            this.zedGraphControl2.LinkButtons = MouseButtons.Left;
            this.zedGraphControl2.LinkModifierKeys = Keys.Alt;
            this.zedGraphControl2.Location = new Point(4, 2);
            this.zedGraphControl2.Name = "zedGraphControl2";
            this.zedGraphControl2.PanButtons = MouseButtons.Left;
            this.zedGraphControl2.PanButtons2 = MouseButtons.Middle;
            this.zedGraphControl2.PanModifierKeys = Keys.Shift;
            this.zedGraphControl2.PanModifierKeys2 = Keys.None;
            this.zedGraphControl2.PointDateFormat = "g";
            this.zedGraphControl2.PointValueFormat = "G";
            this.zedGraphControl2.ScrollMaxX = 0D;
            this.zedGraphControl2.ScrollMaxY = 0D;
            this.zedGraphControl2.ScrollMaxY2 = 0D;
            this.zedGraphControl2.ScrollMinX = 0D;
            this.zedGraphControl2.ScrollMinY = 0D;
            this.zedGraphControl2.ScrollMinY2 = 0D;
            this.zedGraphControl2.Size = new Size(885, 571);
            this.zedGraphControl2.TabIndex = 0;
            this.zedGraphControl2.ZoomButtons = MouseButtons.Left;
            this.zedGraphControl2.ZoomButtons2 = MouseButtons.None;
            this.zedGraphControl2.ZoomModifierKeys = Keys.None;
            this.zedGraphControl2.ZoomModifierKeys2 = Keys.None;
            this.zedGraphControl2.ZoomStepFraction = 0.1D;
            // 
            // button4
            // 
            this.button4.Location = new Point(514, 596);
            this.button4.Name = "button4";
            this.button4.Size = new Size(79, 28);
            this.button4.TabIndex = 1;
            this.button4.Text = "Dump";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // button3
            // 
            this.button3.Location = new Point(289, 596);
            this.button3.Name = "button3";
            this.button3.Size = new Size(75, 28);
            this.button3.TabIndex = 2;
            this.button3.Text = "Refresh";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // HistogramsTempTime
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(893, 636);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.zedGraphControl2);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "HistogramsTempTime";
            this.Text = "Histogram temperature\\time";
            this.Load += new EventHandler(this.Histograms_Load);
            this.FormClosed += new FormClosedEventHandler(this.HistogramsTempTime_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
