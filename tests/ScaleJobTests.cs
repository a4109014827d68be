/*
 * Drives a ScaleInput end to end: each test starts a Python scale script on a fresh temp path,
 * shows the control in a form, connects a ScaleControlHelper to that path with a SicsScale, and
 * feeds loads by writing pound values to the script's standard input. Assertions read the helper's
 * weight texts, the control's gauge and buttons, and the events the helper raises. They poll
 * through Until so the Windows Forms message loop keeps running on the test thread. Dispose stops
 * the connection before closing the form and the script.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Seagull.Scales.Configuration;
using Xunit;
using Units = Seagull.Scales.Configuration.Weight.WeightUnits;

/// <summary>
/// Tests in this collection run one at a time, since each shows a form and some redirect the whole
/// process's standard error.
/// </summary>
[CollectionDefinition("Windows", DisableParallelization = true)]
public class WindowsCollection
{
}

// Each test runs a ScaleInput in a shown form against the stand-in scale of stubs/.
[Collection("Windows")]
public class ScaleJobTests : IDisposable
{
    /// <summary>
    /// Path handed to the script; the script creating it signals that it is ready, which the
    /// constructor waits for at its end.
    /// </summary>
    private readonly string _port = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly Process _scale;
    private readonly Form _form = new Form();
    private readonly ScaleInput _input = new ScaleInput { Dock = DockStyle.Fill };
    private readonly ScaleControlHelper _helper;
    /// <summary>
    /// Set by the helper's capture and retake events; each test instance starts with null and
    /// false.
    /// </summary>
    private CapturedWeightArg _captured;
    private bool _retaken;

    public ScaleJobTests()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries' folder to the first folder that holds stubs.
        while (!Directory.Exists(Path.Combine(root, "stubs")))
        {
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        }
        // Standard input is redirected so tests can write one load per line, and can close it to
        // make the scale go silent.
        _scale = Process.Start(new ProcessStartInfo("python3", Path.Combine(root, "stubs", "scale.py") + " " + _port)
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
        });
        _form.Controls.Add(_input);
        _form.Show();
        _helper = new ScaleControlHelper(_input);
        _helper.OnCapturedWeight += (sender, e) => _captured = e;
        _helper.OnRetake += (sender, e) => _retaken = true;
        Assert.True(Until(() => File.Exists(_port)));
    }

    public void Dispose()
    {
        // The connection is stopped before the form it updates is disposed; closing standard input
        // then lets the script end, with five seconds allowed.
        _helper.StopConnection();
        _form.Dispose();
        _scale.StandardInput.Close();
        _scale.WaitForExit(5000);
    }

    private static bool Until(Func<bool> condition, double seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        // Application.DoEvents runs pending messages, so the control's timers and events advance
        // while waiting; the condition is checked once more after the timeout, so one that turns
        // true on the last pass still counts.
        while (!condition() && clock.Elapsed.TotalSeconds < seconds)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        return condition();
    }

    /// <summary>
    /// The minimum stable weight is given in pounds, matching the loads written by Load.
    /// </summary>
    private void Start(TareMethod tareMethod = TareMethod.Scale, string model = "SICS", double minimum = 0)
    {
        var definition = new ScaleDefinition { PortName = _port, ScaleModel = model, TareMethod = tareMethod };
        definition.ProtocolSettings.MinimumStableWeight = new Weight(minimum, Units.Pounds);
        Assert.True(_helper.StartConnection(new SicsScale(), definition));
    }

    // Puts a load on the platter and waits until it shows and has settled.
    private void Load(double pounds, string shown)
    {
        _scale.StandardInput.WriteLine(pounds);
        _scale.StandardInput.Flush();
        Assert.True(Until(() => _helper.NetWeightText == shown));
        // A condition that never holds turns Until into a plain 1.2 second pump of the message
        // loop.
        Until(() => false, 1.2);
    }

    [Fact]
    public void LiveWeightsFollowTheScaleAndNoAnswerHidesTheGauge()
    {
        Start();
        Load(2.5, "2.50 lb");
        Assert.Equal("2.50 lb", _helper.GrossWeightText);
        Assert.Equal("0.00 lb", _helper.TareWeightText);
        Assert.True(_input.CircularScaleDisplay.Visible);
        Assert.Equal(2.5f, _input.CircularScaleDisplay.Value);

        // Closing the script's input makes the scale stop answering, which must hide the gauge;
        // stopping the connection then resets its value to zero.
        _scale.StandardInput.Close();
        Assert.True(Until(() => !_input.CircularScaleDisplay.Visible));
        _helper.StopConnection();
        Assert.True(Until(() => _input.CircularScaleDisplay.Value == 0));
    }

    [Fact]
    public void CaptureFreezesTheWeightAndRedoClearsIt()
    {
        Start();
        Load(2.5, "2.50 lb");
        _input.CaptureButton.PerformClick();
        Assert.True(Until(() => _captured != null && _input.CaptureButton.Text == "Redo"));
        Assert.Equal(2.5, _captured.NetWeight.Value);
        // While the weight is captured, a 3 lb load must not change the shown net weight.
        _scale.StandardInput.WriteLine(3);
        Until(() => false, 1);
        Assert.Equal("2.50 lb", _helper.NetWeightText);

        _input.CaptureButton.PerformClick();
        // Clicking Redo raises OnRetake, turns the button back to Capture and lets the live 3 lb
        // reading through.
        Assert.True(Until(() => _retaken && _input.CaptureButton.Text == "Capture"));
        Assert.True(Until(() => _helper.NetWeightText == "3.00 lb"));

        // A capture ends with its connection.
        _input.CaptureButton.PerformClick();
        Assert.True(Until(() => _input.CaptureButton.Text == "Redo"));
        _helper.StopConnection();
        // The new connection must show live readings again rather than the frozen one.
        Start();
        Load(2, "2.00 lb");
    }

    [Fact]
    public void AModelThatForcesAutoCaptureTakesAStableWeightFromTheMinimumAndFinishes()
    {
        using (var stderr = new StandardErrorCapture())
        {
            _helper.HWndToNotify = _form.Handle;
            _helper.PrintAfterCapture = true;
            // This model captures on its own once a stable reading reaches the 1 lb minimum: 0.5
            // lb is passed over and 2 lb is captured.
            Start(model: "SICS Checkout", minimum: 1);
            Load(0.5, "0.50 lb");
            Assert.Null(_captured);
            _scale.StandardInput.WriteLine(2);
            Assert.True(Until(() => _captured != null));
            Assert.Equal(2, _captured.NetWeight.Value);
            // With HWndToNotify and PrintAfterCapture set, the finish is seen as a message to the
            // form's handle in the captured standard error, matched by its text.
            Assert.True(Until(() => stderr.Text.Contains("0x4f1")));
        }
    }

    /// <summary>
    /// Both tare methods must give the same texts: gross 2.50, tare 2.50 and net 0.00, then back to
    /// net 2.50 after clearing.
    /// </summary>
    [Theory]
    [InlineData(TareMethod.Scale)]
    [InlineData(TareMethod.Emulated)]
    public void TareAndClearTare(TareMethod tareMethod)
    {
        Start(tareMethod);
        Load(2.5, "2.50 lb");
        _input.TareButton.PerformClick();
        Assert.True(Until(() => _helper.NetWeightText == "0.00 lb" && _helper.TareWeightText == "2.50 lb"));
        Assert.Equal("2.50 lb", _helper.GrossWeightText);
        _input.ClearTareWeightButton.PerformClick();
        Assert.True(Until(() => _helper.NetWeightText == "2.50 lb" && _helper.TareWeightText == "0.00 lb"));
    }

    [Fact]
    public void AnExternalTareIsTakenOffEachReadingAndNoNumberIsRefused()
    {
        Start();
        Load(2, "2.00 lb");
        // The tare is parsed from text: 2.00 gross minus 0.50 gives 1.50 net.
        Assert.True(_helper.SetExternalTareWeight("0.5"));
        Assert.True(Until(() => _helper.NetWeightText == "1.50 lb"));
        Assert.Equal("0.50 lb", _helper.TareWeightText);
        Assert.Equal("2.00 lb", _helper.GrossWeightText);
        // Text that is not a number is refused with false.
        Assert.False(_helper.SetExternalTareWeight("half a pound"));
        Assert.False(_input.TareButton.Enabled);
    }

    [Fact]
    public void UnitsAppearanceAndBarView()
    {
        // Settings are applied before connecting: kilograms for display and a gauge maximum of 5.
        var settings = new ScaleSettings { WeightUnits = Units.Kilograms };
        settings.ScaleAppearanceSettings.CircularScaleProperties.MaximumValue = 5;
        _helper.SetScaleSettings(settings, Color.White, Color.Black);
        Start();
        // 2.20462 lb is 1 kg, so the text reads 1.00 kg and the gauge value sits near 1.
        Load(2.20462, "1.00 kg");
        Assert.Equal(5, _input.CircularScaleDisplay.MaxValue);
        Assert.True(Until(() => Math.Abs(_input.CircularScaleDisplay.Value - 1) < 0.01));

        // In bar view the circular gauge is not fed, so a 2 kg load leaves its value at 0.
        _helper.SetViewMode(ScaleInput.ViewMode.Bar, false, false, false);
        Load(4.40924, "2.00 kg");
        Assert.Equal(0, _input.CircularScaleDisplay.Value);
    }

    [Fact]
    public void TheHostIsToldOnlyWhenTheShownTextsChange()
    {
        using (var stderr = new StandardErrorCapture())
        {
            // Standard error lines start with this text when the helper notifies the form;
            // counting them measures how often the host was told.
            string notification = "SendMessage (" + _form.Handle + ", 0x111, 0x3000000";
            _helper.HWndToNotify = _form.Handle;
            Start();
            Load(2, "2.00 lb");
            int count = stderr.Count(notification);
            Assert.True(count > 0);
            // A second with the weight unchanged must add no notification, while a new weight must
            // add at least one.
            Until(() => false, 1);
            Assert.Equal(count, stderr.Count(notification));
            Load(3, "3.00 lb");
            Assert.True(stderr.Count(notification) > count);
        }
    }

    [Fact]
    public void GridEditsShowOnTheLiveGaugeAndSaveIntoSettings()
    {
        // The grid data wraps the live gauge, so edits through it show at once; the descriptor
        // checks cover the names, category, help text and choices a property grid displays.
        var data = new CircularScalePropertyGridData(_input, Units.Pounds, _input.CircularScaleDisplay);
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(data);
        Assert.Equal("Maximum value", properties["MaximumValue"].DisplayName);
        Assert.Equal("Scale display", properties["BorderStyle"].Category);
        Assert.Equal("The border around the scale display.", properties["BorderStyle"].Description);
        Assert.Equal(new[] { "None", "Solid", "Fixed3D" },
            properties["BorderStyle"].Converter.GetStandardValues().Cast<object>().Select(value => value.ToString()));

        // Values are set through the descriptors, as a property grid does.
        properties["MaximumValue"].SetValue(data, 50f);
        properties["BorderStyle"].SetValue(data, ScaleDisplayBorderStyle.Solid);
        Assert.Equal(50, _input.CircularScaleDisplay.MaxValue);
        // Odd values still paint.
        data.MinimumValue = 80;
        data.MajorTickDivisions = 0;
        data.TickMarkTextPointSize = -3;
        _input.CircularScaleDisplay.DrawToBitmap(new Bitmap(200, 200), new Rectangle(0, 0, 200, 200));

        var settings = new ScaleAppearanceSettings();
        // Saving and applying to a new ScaleInput carries the values over, and the Solid border
        // comes out as FixedSingle.
        data.SavePropertyGridData(settings);
        var other = new ScaleInput();
        other.SelectScaleAppearance(settings);
        Assert.Equal(50, other.CircularScaleDisplay.MaxValue);
        Assert.Equal(0, other.CircularScaleDisplay.MajorTickDivisions);
        Assert.Equal(BorderStyle.FixedSingle, other.BorderStyle);
    }

    // Sends this process's standard error, where Mono prints each SendMessage call, to a file.
    private sealed class StandardErrorCapture : IDisposable
    {
        private readonly string _path = Path.GetTempFileName();
        /// <summary>
        /// Standard error's descriptor is duplicated before the redirect so Dispose can put it
        /// back.
        /// </summary>
        private readonly int _saved = dup(2);

        public StandardErrorCapture()
        {
            // Opens the temp file and points descriptor 2 at it, so native writes to standard
            // error land in the file.
            dup2(open(_path, 1 | 0x200), 2);
        }

        public string Text
        {
            // FileShare.ReadWrite lets the file be read while descriptor 2 still has it open for
            // writing.
            get { using (var reader = new StreamReader(new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd(); }
        }

        public int Count(string line)
        {
            // Counts lines that begin with the given text, not lines that merely contain it.
            return Text.Split('\n').Count(text => text.StartsWith(line));
        }

        public void Dispose()
        {
            dup2(_saved, 2);
        }

        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        private static extern int open(string path, int flags);
    }
}
