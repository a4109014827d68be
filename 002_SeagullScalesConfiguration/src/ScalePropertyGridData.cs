using System.ComponentModel;
using System.Windows.Forms;

namespace Seagull.Scales.Configuration
{
    /// <summary>
    /// The settings that every scale display shares, shown in a property grid. Each property reads
    /// and writes the live ScaleInput, so edits show at once.
    /// </summary>
    class ScalePropertyGridData
    {
        protected ScaleInput _scaleInput;

        internal ScalePropertyGridData(ScaleInput scaleInput, Weight.WeightUnits weightUnits)
        {
            _scaleInput = scaleInput;
        }

        public virtual void SavePropertyGridData(ScaleAppearanceSettings appearanceSettings)
        {
            appearanceSettings.BorderStyle = this.BorderStyle;
        }

        // None, Solid and Fixed3D stand at the same numbers as the control's BorderStyle.
        [ScaleDisplayCategory("ScalePropertyGridCategory_ScaleDisplayOptions")]
        [ScaleDisplayName("ScalePropertyGridName_BorderStyle")]
        [DefaultValue(ScaleDisplayBorderStyle.None)]
        [ScaleDisplayDescription("ScalePropertyGridPropertyDescription_BorderStyle")]
        public ScaleDisplayBorderStyle BorderStyle
        {
            get
            {
                return (ScaleDisplayBorderStyle)this._scaleInput.BorderStyle;
            }
            set
            {
                this._scaleInput.BorderStyle = (BorderStyle)value;
            }
        }
    }
}
