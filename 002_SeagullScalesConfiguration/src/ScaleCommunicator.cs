using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// Talks to a scale on a serial port. Its own thread asks for the weight and the tare every 300 ms
    /// and raises WeightUpdated; tare commands are queued to that thread. With the emulated tare the
    /// communicator keeps the gross weight at Tare() and reports net and tare from it.
    /// </summary>
    public class ScaleCommunicator
    {
        private const int PollInterval = 300;
        private readonly Queue<string> _commands = new Queue<string>();
        private SerialPort _port;
        private volatile bool _running;
        private bool _autoCaptureStableWeight;
        private Weight _lastWeight;
        private Weight _emulatedTareWeight;

        public event EventHandler<WeightUpdatedEventArgs> WeightUpdated;

        public bool Paused { get; set; }

        public TareMethod TareMethod { get; private set; }

        public IScale Protocol { get; private set; }

        /// <summary>
        /// Opens the port and starts polling; throws when the port can't be opened.
        /// </summary>
        public TareMethod StartConnection(IScale protocol, ScaleDefinition scaleDefinition, bool autoCaptureStableWeight)
        {
            Protocol = protocol;
            // A protocol without a tare command can only tare here.
            TareMethod = protocol.HasTareCommand ? scaleDefinition.TareMethod : TareMethod.Emulated;
            _autoCaptureStableWeight = autoCaptureStableWeight;
            _port = new SerialPort(scaleDefinition.PortName, scaleDefinition.ProtocolSettings.BaudRate);
            _port.NewLine = "\r\n";
            _port.ReadTimeout = 1000;
            _port.Open();
            _running = true;
            new Thread(Poll) { IsBackground = true }.Start();
            return TareMethod;
        }

        public void StopConnection()
        {
            _running = false;
            if (_port != null)
            {
                _port.Close();
            }
        }

        public void Tare()
        {
            lock (_commands)
            {
                if (TareMethod == TareMethod.Emulated)
                {
                    _emulatedTareWeight = _lastWeight;
                }
                else
                {
                    _commands.Enqueue(Protocol.TareCommand);
                }
            }
        }

        public void ClearTareWeight()
        {
            lock (_commands)
            {
                if (TareMethod == TareMethod.Emulated)
                {
                    _emulatedTareWeight = null;
                }
                else if (Protocol.HasClearTareWeightCommand)
                {
                    _commands.Enqueue(Protocol.ClearTareWeightCommand);
                }
            }
        }

        public void ClearEmulatedTareWeight()
        {
            lock (_commands)
            {
                _emulatedTareWeight = null;
            }
        }

        private void Poll()
        {
            while (_running)
            {
                string command = null;
                lock (_commands)
                {
                    if (_commands.Count > 0)
                    {
                        command = _commands.Dequeue();
                    }
                }

                Weight weight;
                bool stable;
                if (command != null)
                {
                    // An accepted tare command shows as a Tare update with no weight.
                    if (Ask(command, out weight, out stable))
                    {
                        Raise(new WeightUpdatedEventArgs(null, null, false, WeightCommandType.Tare));
                    }
                }
                else if (!Paused)
                {
                    ReadWeight();
                }
                Thread.Sleep(PollInterval);
            }
        }

        private void ReadWeight()
        {
            Weight weight;
            Weight tareWeight = null;
            bool stable;
            Ask(_autoCaptureStableWeight ? Protocol.StableWeightCommand : Protocol.ImmediateWeightCommand, out weight, out stable);
            if (weight != null)
            {
                // A weight always comes with a tare, zero when there is none.
                tareWeight = new Weight(0, weight.Units);
                Weight scaleTareWeight;
                bool tareStable;
                lock (_commands)
                {
                    _lastWeight = weight;
                    if (TareMethod == TareMethod.Emulated)
                    {
                        tareWeight.Add(_emulatedTareWeight);
                        weight = new Weight(weight.Value - tareWeight.Value, weight.Units);
                    }
                }
                if (TareMethod == TareMethod.Scale && Ask(Protocol.TareWeightCommand, out scaleTareWeight, out tareStable))
                {
                    tareWeight.Add(scaleTareWeight);
                }
            }
            Raise(new WeightUpdatedEventArgs(weight, tareWeight, stable, WeightCommandType.Weight));
        }

        /// <summary>
        /// Sends a command and reads its answer; false on an error answer or none.
        /// </summary>
        private bool Ask(string command, out Weight weight, out bool stable)
        {
            weight = null;
            stable = false;
            try
            {
                _port.DiscardInBuffer();
                _port.WriteLine(command);
                return Protocol.ReadAnswer(_port.ReadLine(), out weight, out stable);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Raise(WeightUpdatedEventArgs args)
        {
            EventHandler<WeightUpdatedEventArgs> weightUpdated = WeightUpdated;
            if (_running && weightUpdated != null)
            {
                weightUpdated(this, args);
            }
        }
    }
}
