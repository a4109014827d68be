/*
 * Connects a scale to the on-screen ScaleInput control. It starts and stops a ScaleCommunicator
 * and receives each reading in OnWeightUpdated, where it converts the reading to the chosen units
 * and subtracts any external tare. It then posts the net, tare and gross strings to the control's
 * UI thread. Readings, tares and captured values are shared between the communicator's callbacks
 * and UI calls under _threadSyncObject, while _weightUnits has its own lock. Capturing freezes the
 * current net and tare, raises OnCapturedWeight and turns the capture button into a redo; clicking
 * it again clears the capture and raises OnRetake. StartConnection must run before the capture and
 * tare buttons act, and StopConnection unhooks them and zeroes the display.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

using Seagull.Controls;
using Seagull.Scales.Configuration.Properties;

namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// Each instance serves one ScaleInput and holds at most one live communicator; starting a new
    /// connection stops the old one first.
    /// </summary>
    public class ScaleControlHelper
    {
        private const int ScaleUIUpdateInteval = 300;
        /// <summary>
        /// Guards the readings, the captured and external tares and the communicator. C# locks are
        /// re-entrant, so OnWeightUpdated can call captureButton_Click and CaptureWeight while it
        /// already holds this lock.
        /// </summary>
        private object _threadSyncObject = new object();
        /// <summary>
        /// Guards only _weightUnits, so a unit change from the UI need not wait for a reading in
        /// progress. OnWeightUpdated takes it inside _threadSyncObject, and the shown code never
        /// takes them in the reverse order.
        /// </summary>
        private object _weightUnitsSyncObject = new object();
        private ScaleInput _scaleInput = null;
        private ScaleDefinition _scaleDefinition = null;
        private IScale _protocol = null;
        private Weight.WeightUnits _weightUnits = Weight.WeightUnits.Pounds;
        private Weight _weight = null;
        private Weight _tareWeight = null;
        /// <summary>
        /// Non-null while a capture is held; the print properties and text getters prefer it over
        /// the live reading.
        /// </summary>
        private Weight _capturedNetWeight = null;
        private Weight _capturedTareWeight = null;
        /// <summary>
        /// Tare typed in through SetExternalTareWeight. Once set, it is subtracted from every
        /// reading, added to every displayed tare and gross, and keeps the scale's own tare buttons
        /// disabled.
        /// </summary>
        private Weight _externalTareWeight;
        private bool _stable = false;
        private bool _autoCaptureStableWeight = false;
        private bool _printAfterCapture = false;
        /// <summary>
        /// While true, auto-capture is held off until the reading drops below the protocol's
        /// minimum stable weight, so a load left on the scale after a print is not captured again.
        /// </summary>
        private bool _watchForZero = false;
        private ScaleCommunicator _scaleCommunicator = null;
        /// <summary>
        /// True while the capture button means capture; false after a capture, when the button
        /// means redo.
        /// </summary>
        private bool _capturing = true;
        private const int WM_USER = 0x0400;                         // Start of a range of window messages that an application can allocate for its own use.
        private const int WM_COMMAND = 0x0111;                      // The WM_COMMAND message is sent when the user selects a command item from a menu, when a control sends a notification message to its parent window, or when an accelerator keystroke is translated.
        private const int EN_CHANGE = 0x0300;                       // The user has modified the text in an edit control. The notification message is sent after the system displays the altered text.

        enum ExpectedScaleResponseType
        {
            None,
            StableWeight,
            ImmediateWeight,
            TareWeight,
            TareCommandAcknowledgment,
        };

        #region properties
        public bool AutoCaptureStableWeight
        {
            // Auto-capture is on if the caller asked for it or if the connected scale model forces
            // it; setting false cannot turn off a forced one.
            get { return this._autoCaptureStableWeight || this.AlwaysAutoCaptureStableWeight; }
            set
            {
                _autoCaptureStableWeight = value;
            }
        }

        private bool AlwaysAutoCaptureStableWeight { get; set; }

        public bool PrintAfterCapture
        {
            get { return _printAfterCapture; }
            set
            {
                _printAfterCapture = value;
                // Arming the watch together with printing means the scale must first read below
                // the minimum stable weight before the next auto-capture can fire.
                _watchForZero = value;
            }
        }

        public string NetWeightText
        {
            get
            {
                return GetDisplayedWeight(this.NetWeightForPrint.Value);
            }
        }

        public string GrossWeightText
        {
            get
            {
                lock (_threadSyncObject)
                {
                    // NetWeightForPrint returns a fresh Weight, so adding the tare to it leaves
                    // the stored readings untouched. For example, a captured net of 10 with a
                    // captured tare of 2 and an external tare of 0.5 gives a gross of 12.5.
                    Weight weight = this.NetWeightForPrint;
                    weight.Add(this.CombinedTareWeightForPrint);
                    return GetDisplayedWeight(weight.Value);
                }
            }
        }

        public string TareWeightText
        {
            get
            {
                return GetDisplayedWeight(this.CombinedTareWeightForPrint.Value);
            }
        }

        private IntPtr _hWndToNotify = IntPtr.Zero;

        public IntPtr HWndToNotify
        {
            get { return _hWndToNotify; }
            set { _hWndToNotify = value; }
        }

        /// <summary>
        /// Returns the captured net if one is held, otherwise the live reading, otherwise zero,
        /// each copied into a new Weight in the current units.
        /// </summary>
        private Weight NetWeightForPrint
        {
            get
            {
                Weight netWeight = new Weight(0, _weightUnits);
 
                lock (_threadSyncObject)
                {
                    if (_capturedNetWeight != null)
                    {
                        netWeight.Add(_capturedNetWeight);
                    }
                    else if (_weight != null)
                    {
                        netWeight.Add(_weight);
                    }
                }

                return netWeight;
            }
        }

        /// <summary>
        /// Takes the captured tare in preference to the live scale tare, then adds the external
        /// tare. For example, with no capture, a scale tare of 1 and an external tare of 0.5 give
        /// 1.5.
        /// </summary>
        private Weight CombinedTareWeightForPrint
        {
            get
            {
                Weight combinedTareWeight = new Weight(0, _weightUnits);
 
                lock (_threadSyncObject)
                {
                    if (_capturedTareWeight != null)
                    {
                        combinedTareWeight.Add(_capturedTareWeight);
                    }
                    else if (_tareWeight != null)
                    {
                        combinedTareWeight.Add(_tareWeight);
                    }

                    // add the external tare weight, if there is one.
                    if (_externalTareWeight != null)
                    {
                        combinedTareWeight.Add(_externalTareWeight);
                    }
                }

                return combinedTareWeight;
            }
        }

        public float GaugeSizeRatio
        {
            get
            {
                return this._scaleInput.GaugeSizeRatio;
            }
        }

        public Size GaugeControlCellSize
        {
            get
            {
                return this._scaleInput.GaugeControlCellSize;
            }
        }
        #endregion

        public ScaleControlHelper(ScaleInput scaleInput)
        {
            _scaleInput = scaleInput;
            _weightUnits = Weight.WeightUnits.Pounds;
        }

        public void SetViewMode(ScaleInput.ViewMode viewMode,
                                bool showCaptureButton,
                                bool showTarButton,
                                bool showClearTareWeightButton)
        {
            // The buttons are refreshed as if the gauge were hidden, so in Display mode all three
            // start disabled until ShowGauge(true) arrives with a reading.
            this._scaleInput.SetViewMode(viewMode, showCaptureButton, showTarButton, showClearTareWeightButton);

            this.UpdateButtons(false);

            this.UpdateWeightAppearance();
        }

        public void SetScaleSettings(ScaleSettings settings, Color backgroundColor, Color foreColor)
        {
            SelectScaleAppearance(settings.ScaleAppearanceSettings);
            this._scaleInput.SetBackgroundColor(backgroundColor);
 
            this._scaleInput.ForeColor = foreColor;

            SetWeightUnits(settings.WeightUnits);
        }

        public void SelectScaleAppearance(ScaleAppearanceSettings settings)
        {
            this._scaleInput.SelectScaleAppearance(settings);
            this.UpdateWeightAppearance();
        }

        public void SetWeightUnits(Weight.WeightUnits units)
        {
            lock (_weightUnitsSyncObject)
            {
                _weightUnits = units;
            }
            this.UpdateWeightAppearance();
        }

        private void UpdateWeightAppearance()
        {
            // Bar view shows a zero net and tare rather than the live reading.
            if (this._scaleInput.GetViewMode() == ScaleInput.ViewMode.Bar)
            {
                Weight emptyWeight = new Weight(0, this._weightUnits);
                SetScaleValue(emptyWeight, emptyWeight);
                return;
            }

            lock (_threadSyncObject)
            {
                SetScaleValue(this._weight, this._tareWeight);
            }
        }

        /// <summary>
        /// Parses with the current culture's number format. On failure nothing changes and the
        /// method returns false.
        /// </summary>
        public bool SetExternalTareWeight(String weightValue)
        {
            double valueDouble = 0;
            if (double.TryParse(weightValue, out valueDouble))
            {
                lock (_threadSyncObject)
                {
                    _externalTareWeight = new Weight(valueDouble, _weightUnits);
                }

                // Both scale-tare buttons go off because CanSetTare and the clear-tare rule in
                // UpdateButtons both require that no external tare be set.
                _scaleInput.TareButton.Enabled = false;
                _scaleInput.ClearTareWeightButton.Enabled = false;

                // since we can't automatically set an external tare weight, something
                // is different than what we thought - cancel the automatic tare process.
                if (_scaleCommunicator != null)
                {
                    _scaleCommunicator.ClearEmulatedTareWeight();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only queues the update onto the control's UI thread; the display changes later, using
        /// the weights exactly as they were passed.
        /// </summary>
        public void SetScaleValue(Weight netWeight, Weight tareWeight)
        {
            this._scaleInput.SynchronizationContext.Post(obj => { this.SetScaleValueAsync(netWeight, tareWeight); }, null);
        }

        private string _savedDisplayedNetWeight;
        private string _savedDisplayedGrossWeight;
        private string _savedDisplayedTareWeight;
        /// <summary>
        /// Runs on the UI thread. A null net shows a blank net and gross, and a null tare with no
        /// external tare shows a blank tare and makes the gross equal the net.
        /// </summary>
        private void SetScaleValueAsync(Weight netWeight, Weight tareWeight)
        {
            var digitsAfterDecimalPoint = this._scaleInput.DigitsAfterDecimalPoint;
            var weightUnitsVisible = this._scaleInput.WeightUnitsVisible;

            double netWeightValue = (netWeight != null) ? netWeight.Value : 0;
            String displayedNetWeight = (netWeight == null)
                ? null
                : Weight.GetDisplayedWeight(netWeight.Value, netWeight.Units, digitsAfterDecimalPoint, weightUnitsVisible);

            Weight combinedTareWeight = null;
            // The external tare is added to whatever tare the scale reports. For example, a scale
            // tare of 1 and an external tare of 0.5 display a tare of 1.5, and a net of 3 then
            // gives a gross of 4.5.
            if (tareWeight != null || this._externalTareWeight != null)
            {
                combinedTareWeight = new Weight(0, this._weightUnits);
                combinedTareWeight.Add(tareWeight);
                combinedTareWeight.Add(_externalTareWeight);
            }

            String displayedTareWeight = (combinedTareWeight == null) 
                ? null
                : Weight.GetDisplayedWeight(combinedTareWeight.Value, combinedTareWeight.Units, digitsAfterDecimalPoint, weightUnitsVisible);

            string displayedGrossWeight = null;
            Weight grossWeight = null;
            if (netWeight != null && combinedTareWeight != null)
            {
                grossWeight = netWeight + combinedTareWeight;
            }
            else if (netWeight != null && combinedTareWeight == null)
            {
                grossWeight = netWeight;
            }
            if (grossWeight != null)
            {
                displayedGrossWeight = Weight.GetDisplayedWeight(grossWeight.Value, grossWeight.Units,
                    digitsAfterDecimalPoint, weightUnitsVisible);
            }

            this._scaleInput.SetScaleValue(netWeightValue, displayedNetWeight, displayedGrossWeight, displayedTareWeight);

            // The host window is told only when a displayed string changed, including a change to
            // or from blank, so identical text on repeated readings sends nothing. The saved
            // strings are updated only while a window is set.
            if (_hWndToNotify != IntPtr.Zero)
            {
                if ((displayedNetWeight != null && displayedNetWeight.CompareTo(_savedDisplayedNetWeight) != 0)
                    || (displayedGrossWeight != null && displayedGrossWeight.CompareTo(_savedDisplayedGrossWeight) != 0)
                    || (displayedTareWeight != null && displayedTareWeight.CompareTo(_savedDisplayedTareWeight) != 0)
                    || (displayedNetWeight == null && _savedDisplayedNetWeight != null)
                    || (displayedGrossWeight == null && _savedDisplayedGrossWeight != null)
                    || (displayedTareWeight == null && _savedDisplayedTareWeight != null) )
                {
                    // Sends EN_CHANGE in the high word of wParam with a zero control id and
                    // handle, the way an edit control reports a text change; EN_CHANGE << 16 is
                    // 0x03000000.
                    SendMessage(_hWndToNotify, WM_COMMAND, EN_CHANGE << 16, 0);
                }

                _savedDisplayedNetWeight = displayedNetWeight;
                _savedDisplayedGrossWeight = displayedGrossWeight;
                _savedDisplayedTareWeight = displayedTareWeight;
            }
        }

        private delegate void ShowGaugeDelegate(bool show);

        /// <summary>
        /// May be called from the communicator's thread, so the work is marshalled onto the
        /// control's thread when needed.
        /// </summary>
        public void ShowGauge(bool show)
        {
            if (this._scaleInput.InvokeRequired)
            {
                this._scaleInput.BeginInvoke(new ShowGaugeDelegate(ShowGaugeAsync), show);
            }
            else
            {
                ShowGaugeAsync(show);
            }
        }

        private void ShowGaugeAsync(bool show)
        {
            this._scaleInput.ShowGauge(show);
            this.UpdateButtons(show);
        }

        /// <summary>
        /// In Display mode, each button needs a visible gauge and a connection. Tare also needs
        /// CanSetTare, and clear-tare needs no external tare plus either emulated taring or a
        /// protocol clear command. In Entry mode only the capture button is touched, and only when
        /// auto-capture is on.
        /// </summary>
        private void UpdateButtons(bool gaugeVisible)
        {
            if (_scaleInput.GetViewMode() == ScaleInput.ViewMode.Display)
            {
                _scaleInput.CaptureButton.Enabled = gaugeVisible && _scaleCommunicator != null;
                _scaleInput.TareButton.Enabled = gaugeVisible && this.CanSetTare();
                _scaleInput.ClearTareWeightButton.Enabled = gaugeVisible && this._externalTareWeight == null && _scaleCommunicator != null
                                            && (this._scaleCommunicator.TareMethod == TareMethod.Emulated
                                            || _scaleCommunicator.Protocol.HasClearTareWeightCommand);
            }
            else if (_scaleInput.GetViewMode() == ScaleInput.ViewMode.Entry)
            {
                if (AutoCaptureStableWeight)
                {
                    _scaleInput.CaptureButton.Enabled = gaugeVisible && _scaleCommunicator != null;
                }
            }
        }

        /// <summary>
        /// Tare is possible only with no external tare and a connection whose protocol has a tare
        /// command or whose tare is emulated.
        /// </summary>
        private bool CanSetTare()
        {
            return this._externalTareWeight == null && _scaleCommunicator != null
                && (_scaleCommunicator.Protocol.HasTareCommand
                || _scaleCommunicator.TareMethod == TareMethod.Emulated);
        }

        private string GetDisplayedWeight(double weightValue)
        {
            return Weight.GetDisplayedWeight(weightValue, _weightUnits,
                _scaleInput.DigitsAfterDecimalPoint, this._scaleInput.WeightUnitsVisible);
        }

        public event EventHandler<CapturedWeightArg> OnCapturedWeight;
        public event EventHandler OnRetake;
        private const int WM_FINISH_WIZARD = 0x04F1;               // Finish wizard control.

        /// <summary>
        /// Does nothing until a reading has arrived. Otherwise it freezes the current net and tare
        /// as the captured values and shows the net. Each OnCapturedWeight subscriber is started
        /// asynchronously with its own event argument, so the handlers do not hold up this call.
        /// </summary>
        public void CaptureWeight()
        {
            lock (_threadSyncObject)
            {
                if (_weight != null)
                {
                    _capturedNetWeight = _weight;
                    _capturedTareWeight = _tareWeight;

                    this._scaleInput.SetCapturedWeight(Weight.GetDisplayedWeight(_capturedNetWeight.Value, _capturedNetWeight.Units,
                        _scaleInput.DigitsAfterDecimalPoint, this._scaleInput.WeightUnitsVisible));

                    if (this.OnCapturedWeight != null)
                    {
                        foreach (EventHandler<CapturedWeightArg> eventCaller in this.OnCapturedWeight.GetInvocationList())
                        {
                            eventCaller.BeginInvoke(this, new CapturedWeightArg(_capturedNetWeight, _capturedTareWeight), null, null);
                        }
                    }

                    // Button text changes are posted to the UI thread because this method can run
                    // on the communicator's thread through auto-capture.
                    this._scaleInput.SynchronizationContext.Post(obj => { _scaleInput.CaptureButton.Text = Resources.IdsRedo; }, null);
                    _capturing = false;

                    // With auto-capture and print-after-capture, the host is told to finish, from
                    // the UI thread and not under the lock. A model that forces auto-capture pauses
                    // the readings instead, and a retake resumes them.
                    if (this.AutoCaptureStableWeight && this.PrintAfterCapture)
                    {
                        this._scaleInput.SynchronizationContext.Post(obj => { SendMessage(_hWndToNotify, WM_FINISH_WIZARD, 0, 0); }, null);
                    }
                    else if (this.AlwaysAutoCaptureStableWeight)
                    {
                        this.PauseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Reverses a capture: the print properties fall back to the live reading and OnRetake
        /// subscribers start asynchronously. The button reads capture again, and readings resume if
        /// a forced auto-capture had paused them.
        /// </summary>
        public void ClearCapturedWeight()
        {
            lock (_threadSyncObject)
            {
                _capturedNetWeight = null;
                _capturedTareWeight = null;
                this._scaleInput.SetCapturedWeight(String.Empty);

                if (this.OnRetake != null)
                {
                    foreach (EventHandler eventCaller in this.OnRetake.GetInvocationList())
                    {
                        eventCaller.BeginInvoke(this, new EventArgs(), null, null);
                    }
                }

                this._scaleInput.SynchronizationContext.Post(obj => { _scaleInput.CaptureButton.Text = Resources.IdsCapture; }, null);
                _capturing = true;

                this.ResumeConnection();
            }
        }

        /// <summary>
        /// Returns false after showing the error if the communicator cannot open. The button
        /// handlers and the WeightUpdated subscription are added only after a successful open.
        /// </summary>
        public bool StartConnection(IScale protocol, ScaleDefinition scaleDefinition)
        {
            lock (_threadSyncObject)
            {
                if (this._scaleCommunicator != null)
                {
                    this.StopConnection();
                }

                _scaleDefinition = scaleDefinition;

                ScaleModel scaleModel = ScaleModelsDepot.GetScaleModel(_scaleDefinition.ScaleModel);
                if (scaleModel != null)
                {
                    // Must be set before the communicator starts, because AutoCaptureStableWeight,
                    // which includes this flag, is passed to it.
                    this.AlwaysAutoCaptureStableWeight = scaleModel.AlwaysAutoCaptureStableWeight;
                }
                else
                {
                    this.AlwaysAutoCaptureStableWeight = false;
                }

                _capturing = true;
                _protocol = protocol;

                _scaleCommunicator = new ScaleCommunicator();
                TareMethod appliedTareMethod;
                try
                {
                    appliedTareMethod = _scaleCommunicator.StartConnection(protocol, scaleDefinition, this.AutoCaptureStableWeight);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, Resources.IdsCannotOpenScaleConnection, 
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                _scaleInput.CaptureButton.Click += new EventHandler(captureButton_Click);
                _scaleInput.TareButton.Click += new EventHandler(tareButton_Click);
                _scaleInput.ClearTareWeightButton.Click += new EventHandler(clearTareWeightButton_Click);

                _scaleInput.TareButton.Enabled = this.CanSetTare();
                // Uses the tare method returned by the communicator rather than the protocol's
                // tare command alone.
                _scaleInput.ClearTareWeightButton.Enabled =
                    (appliedTareMethod == TareMethod.Emulated || protocol.HasClearTareWeightCommand);

                _scaleCommunicator.WeightUpdated += new EventHandler<WeightUpdatedEventArgs>(OnWeightUpdated);
            }
            return true;
        }

        public void StopConnection()
        {
            lock (_threadSyncObject)
            {
                if (this._scaleCommunicator != null)
                {
                    this._scaleCommunicator.StopConnection();
                    // A new delegate for the same method and instance compares equal, so this
                    // removes the earlier subscription.
                    _scaleCommunicator.WeightUpdated -= new EventHandler<WeightUpdatedEventArgs>(OnWeightUpdated);
                }
                this._scaleCommunicator = null;

                _scaleInput.CaptureButton.Enabled = false;
                _scaleInput.TareButton.Enabled = false;
                _scaleInput.ClearTareWeightButton.Enabled = false;
                _scaleInput.CaptureButton.Click -= new EventHandler(captureButton_Click);
                _scaleInput.TareButton.Click -= new EventHandler(tareButton_Click);
                _scaleInput.ClearTareWeightButton.Click -= new EventHandler(clearTareWeightButton_Click);

                // Resets the display to zero with no tare, so the gross equals the zero net, and
                // drops the capture.
                _capturedNetWeight = null;
                _capturedTareWeight = null;
                SetScaleValue(new Weight(0, _weightUnits), null);
                this._scaleInput.SetCapturedWeight(String.Empty);

                this._scaleInput.SynchronizationContext.Post(obj => { _scaleInput.CaptureButton.Text = Resources.IdsCapture; }, null);
            }
        }

        /// <summary>
        /// Among the shown callers, only the forced auto-capture path in CaptureWeight pauses, and
        /// ClearCapturedWeight resumes.
        /// </summary>
        private void PauseConnection()
        {
            if (this._scaleCommunicator != null)
            {
                this._scaleCommunicator.Paused = true;
            }
        }

        private void ResumeConnection()
        {
            if (this._scaleCommunicator != null)
            {
                this._scaleCommunicator.Paused = false;
            }
        }

        /// <summary>
        /// Handles each reading from the communicator. A null weight after a tare command becomes a
        /// zero, unstable reading with zero tare. A null weight in any other case hides the gauge
        /// and disarms the watch for zero.
        /// </summary>
        private void OnWeightUpdated(object sender, WeightUpdatedEventArgs args)
        {
            lock (_threadSyncObject)
            {
                _weight = args.Weight;
                _tareWeight = args.TareWeight;
                _stable = args.Stable;

                if (_weight == null)
                {
                    if (args.WeightCommandType == WeightCommandType.Tare)
                    {
                        _weight = new Weight(0, _weightUnits);
                        _tareWeight = _weight;
                        _stable = false;
                    }
                    else
                    {
                        ShowGauge(false);
                        _watchForZero = false;
                    }
                }

                if (_weight != null)
                {
                    ShowGauge(true);

                    lock (_weightUnitsSyncObject)
                    {
                        // Readings in other units are converted to the selected ones under the
                        // units lock, so a concurrent SetWeightUnits cannot leave net and tare in
                        // different units.
                        if (_weight.Units != _weightUnits)
                        {
                            _weight = Weight.Convert(_weight, _weightUnits);
                        }

                        if (_tareWeight.Units != _weightUnits)
                        {
                            _tareWeight = Weight.Convert(_tareWeight, _weightUnits);
                        }
                    }

                    // The result is clamped at zero: a reading of 1.0 with an external tare of 1.5
                    // shows 0, not -0.5.
                    if (_externalTareWeight != null)
                    {
                        _weight.Subtract(_externalTareWeight);
                        if (_weight.Value < 0)
                        {
                            _weight.Value = 0;
                        }
                    }

                    this.UpdateWeightAppearance();
 
                    // Once the load drops below the minimum stable weight, the watch ends and the
                    // next stable load can be captured.
                    if (_watchForZero && this.AutoCaptureStableWeight && this.PrintAfterCapture &&
                               _weight < _scaleDefinition.ProtocolSettings.MinimumStableWeight)
                    {
                        _watchForZero = false;
                    }

                    // Auto-capture fires only while no capture is held and the watch is off, and
                    // only when the reading is stable and at or above the minimum. Because
                    // _capturing is true here, the click handler captures rather than clears.
                    if (_capturing && this.AutoCaptureStableWeight &&
                        !_watchForZero && _stable && _weight >= _scaleDefinition.ProtocolSettings.MinimumStableWeight)
                    {
                        this.captureButton_Click(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles between capturing and clearing according to _capturing, whether the button was
        /// clicked or auto-capture called it with null arguments.
        /// </summary>
        void captureButton_Click(object sender, EventArgs e)
        {
            lock (_threadSyncObject)
            {
                if (this._capturing)
                {
                    this.CaptureWeight();
                }
                else
                {
                    this.ClearCapturedWeight();
                }
            }
        }

        void clearTareWeightButton_Click(object sender, EventArgs e)
        {
            if (this._scaleCommunicator != null)
            {
                this._scaleCommunicator.ClearTareWeight();
            }
        }

        void tareButton_Click(object sender, EventArgs e)
        {
            if (this._scaleCommunicator != null)
            {
                this._scaleCommunicator.Tare();
            }
        }

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
    }

}
