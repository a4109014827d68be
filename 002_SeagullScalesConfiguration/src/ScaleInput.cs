using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Seagull.Controls;
using Seagull.Scales.Configuration.Properties;

namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// Shows a scale's weight: the circular gauge, the net, gross, tare and captured texts, and the
    /// Capture, Tare and Clear tare buttons that ScaleControlHelper joins to the scale.
    /// </summary>
    public class ScaleInput : UserControl
    {
        public enum ViewMode
        {
            Display,
            Entry,
            Bar,
        }

        private ViewMode _viewMode = ViewMode.Display;
        private Label _netWeightLabel = new Label { AutoSize = true };
        private Label _grossWeightLabel = new Label { AutoSize = true };
        private Label _tareWeightLabel = new Label { AutoSize = true };
        private Label _capturedWeightLabel = new Label { AutoSize = true };

        public ScaleInput()
        {
            // Made on the UI thread, so posts to it run there.
            SynchronizationContext = new WindowsFormsSynchronizationContext();
            FlowLayoutPanel texts = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            texts.Controls.AddRange(new Control[] { _netWeightLabel, _grossWeightLabel, _tareWeightLabel, _capturedWeightLabel });
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { CaptureButton, TareButton, ClearTareWeightButton });
            Controls.AddRange(new Control[] { CircularScaleDisplay, texts, buttons });
            SetScaleValue(0, null, null, null);
        }

        internal CircularScaleBaseControl CircularScaleDisplay { get; } = new CircularScaleBaseControl { Dock = DockStyle.Fill };

        public Button CaptureButton { get; } = new Button { Text = Resources.IdsCapture, AutoSize = true };

        public Button TareButton { get; } = new Button { Text = "Tare", AutoSize = true };

        public Button ClearTareWeightButton { get; } = new Button { Text = "Clear tare", AutoSize = true };

        public SynchronizationContext SynchronizationContext { get; private set; }

        public int DigitsAfterDecimalPoint { get; set; } = 2;

        public bool WeightUnitsVisible { get; set; } = true;

        // The gauge's share of the control's height.
        public float GaugeSizeRatio
        {
            get { return Height == 0 ? 0 : (float)CircularScaleDisplay.Height / Height; }
        }

        public Size GaugeControlCellSize
        {
            get { return CircularScaleDisplay.Size; }
        }

        public void SetViewMode(ViewMode viewMode, bool showCaptureButton, bool showTareButton, bool showClearTareWeightButton)
        {
            _viewMode = viewMode;
            CaptureButton.Visible = showCaptureButton;
            TareButton.Visible = showTareButton;
            ClearTareWeightButton.Visible = showClearTareWeightButton;
        }

        public ViewMode GetViewMode()
        {
            return _viewMode;
        }

        public void SetBackgroundColor(Color color)
        {
            BackColor = color;
        }

        public void SelectScaleAppearance(ScaleAppearanceSettings settings)
        {
            CircularScaleProperties properties = settings.CircularScaleProperties;
            CircularScaleDisplay.MinValue = properties.MinimumValue;
            CircularScaleDisplay.MaxValue = properties.MaximumValue;
            CircularScaleDisplay.MajorTickDivisions = properties.MajorTickDivisions;
            CircularScaleDisplay.MinorTickDivisions = properties.MinorTickDivisions;
            CircularScaleDisplay.TickMarkTextPointSize = properties.TickMarkTextPointSize;
            BorderStyle = (BorderStyle)settings.BorderStyle;
        }

        public void GetScaleTypeProperties(out CircularScaleProperties circularScaleProperties, out DigitalScaleProperties digitalScaleProperties)
        {
            circularScaleProperties = new CircularScaleProperties
            {
                MinimumValue = CircularScaleDisplay.MinValue,
                MaximumValue = CircularScaleDisplay.MaxValue,
                MajorTickDivisions = CircularScaleDisplay.MajorTickDivisions,
                MinorTickDivisions = CircularScaleDisplay.MinorTickDivisions,
                TickMarkTextPointSize = CircularScaleDisplay.TickMarkTextPointSize,
            };
            digitalScaleProperties = new DigitalScaleProperties();
        }

        public void SetScaleValue(double value, string netWeight, string grossWeight, string tareWeight)
        {
            CircularScaleDisplay.Value = (float)value;
            _netWeightLabel.Text = "Net: " + netWeight;
            _grossWeightLabel.Text = "Gross: " + grossWeight;
            _tareWeightLabel.Text = "Tare: " + tareWeight;
        }

        public void ShowGauge(bool show)
        {
            CircularScaleDisplay.Visible = show;
        }

        // May be called off the UI thread.
        public void SetCapturedWeight(string capturedWeight)
        {
            SynchronizationContext.Post(state => { _capturedWeightLabel.Text = "Captured: " + capturedWeight; }, null);
        }
    }
}
