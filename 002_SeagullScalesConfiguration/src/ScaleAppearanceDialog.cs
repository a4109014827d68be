using System.Windows.Forms;

namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// Edits the circular gauge's appearance in a property grid beside a live preview. OK saves the
    /// edits into the settings it was given; Cancel saves nothing.
    /// </summary>
    public class ScaleAppearanceDialog : Form
    {
        public ScaleAppearanceDialog(ScaleAppearanceSettings settings, Weight.WeightUnits weightUnits)
        {
            Text = "Scale appearance";
            ScaleInput preview = new ScaleInput { Dock = DockStyle.Fill };
            preview.SelectScaleAppearance(settings);
            preview.SetViewMode(ScaleInput.ViewMode.Display, false, false, false);
            CircularScalePropertyGridData gridData = new CircularScalePropertyGridData(preview, weightUnits, preview.CircularScaleDisplay);
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Right, Width = 320, SelectedObject = gridData };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.AddRange(new Control[] { preview, grid, buttons });
            AcceptButton = ok;
            CancelButton = cancel;
            Width = 700;
            Height = 450;
            FormClosed += (sender, e) =>
            {
                if (DialogResult == DialogResult.OK)
                {
                    gridData.SavePropertyGridData(settings);
                }
            };
        }
    }
}
