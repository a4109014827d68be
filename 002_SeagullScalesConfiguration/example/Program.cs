using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Seagull.Scales.Configuration
{
    // Does the host's part: a window that shows a scale's weight.
    // Usage: ScalesExample port=PATH [model=SICS|SICS Checkout] [tare=Scale|Emulated] [min=WEIGHT]
    //        [units=Pounds|Ounces|Kilograms|Grams] [view=Display|Entry|Bar] [print=true]
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            foreach (string[] pair in args.Select(arg => arg.Split(new[] { '=' }, 2)))
            {
                options[pair[0]] = pair[1];
            }
            Func<string, string, string> option = (name, otherwise) => options.ContainsKey(name) ? options[name] : otherwise;
            var settings = new ScaleSettings { WeightUnits = (Weight.WeightUnits)Enum.Parse(typeof(Weight.WeightUnits), option("units", "Pounds")) };
            var definition = new ScaleDefinition
            {
                PortName = option("port", "/dev/ttyS0"),
                ScaleModel = option("model", "SICS"),
                TareMethod = (TareMethod)Enum.Parse(typeof(TareMethod), option("tare", "Scale")),
            };
            definition.ProtocolSettings.MinimumStableWeight = new Weight(double.Parse(option("min", "0")), settings.WeightUnits);

            var form = new Form { Text = "Scale", Width = 480, Height = 480 };
            var scaleInput = new ScaleInput { Dock = DockStyle.Fill };
            var externalTare = new TextBox();
            var setExternalTare = new Button { Text = "External tare", AutoSize = true };
            var appearance = new Button { Text = "Appearance...", AutoSize = true };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { externalTare, setExternalTare, appearance });
            form.Controls.AddRange(new Control[] { scaleInput, bar });

            var helper = new ScaleControlHelper(scaleInput);
            helper.OnCapturedWeight += (sender, e) => Console.WriteLine("Captured: net " + Show(e.NetWeight) + ", tare " + Show(e.TareWeight));
            helper.OnRetake += (sender, e) => Console.WriteLine("Retake");
            setExternalTare.Click += (sender, e) => Console.WriteLine(helper.SetExternalTareWeight(externalTare.Text)
                ? "External tare: " + externalTare.Text : "Not a number: " + externalTare.Text);
            appearance.Click += (sender, e) =>
            {
                using (var dialog = new ScaleAppearanceDialog(settings.ScaleAppearanceSettings, settings.WeightUnits))
                {
                    if (dialog.ShowDialog(form) == DialogResult.OK)
                    {
                        helper.SelectScaleAppearance(settings.ScaleAppearanceSettings);
                    }
                }
            };
            form.Load += (sender, e) =>
            {
                helper.HWndToNotify = form.Handle;
                helper.SetScaleSettings(settings, form.BackColor, form.ForeColor);
                helper.SetViewMode((ScaleInput.ViewMode)Enum.Parse(typeof(ScaleInput.ViewMode), option("view", "Display")), true, true, true);
                helper.PrintAfterCapture = option("print", "false") == "true";
                if (!helper.StartConnection(new SicsScale(), definition))
                {
                    form.Close();
                }
            };
            form.FormClosed += (sender, e) => helper.StopConnection();
            Application.Run(form);
        }

        static string Show(Weight weight)
        {
            return Weight.GetDisplayedWeight(weight.Value, weight.Units, 2, true);
        }
    }
}
