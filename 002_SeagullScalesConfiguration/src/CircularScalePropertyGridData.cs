/*
 * Exposes a circular gauge's range, tick divisions and tick label size as properties for a
 * property grid, reading and writing each one straight through to the display control so edits
 * show at once. The attributes supply resource keys for the category, name and description. They
 * also supply the DefaultValue that the grid compares against to bold a changed value and to reset
 * it. Saving first lets the base class store the common settings, then asks the scale input for
 * its circular properties and stores them in the appearance settings.
 */
using System.ComponentModel;

using Seagull.Controls;

namespace Seagull.Scales.Configuration
{
    class CircularScalePropertyGridData : ScalePropertyGridData
    {
        /// <summary>
        /// The live control that every property below edits; the values are kept only there, not in
        /// this object.
        /// </summary>
        private CircularScaleBaseControl _circularScaleDisplay;

        internal CircularScalePropertyGridData(ScaleInput scaleInput, Weight.WeightUnits
            weightUnits, CircularScaleBaseControl circularScaleDisplay)
            : base(scaleInput, weightUnits)
        {
            _circularScaleDisplay = circularScaleDisplay;
        }

        /// <summary>
        /// The base call runs first to write the shared settings. The circular properties are then
        /// taken from the scale input, and the digital ones fetched alongside them are discarded.
        /// </summary>
        public override void SavePropertyGridData(ScaleAppearanceSettings appearanceSettings)
        {
            base.SavePropertyGridData(appearanceSettings);

            CircularScaleProperties circularScaleProperties;
            DigitalScaleProperties digitalScaleProperties;

            this._scaleInput.GetScaleTypeProperties(out circularScaleProperties, out digitalScaleProperties);

            appearanceSettings.CircularScaleProperties = circularScaleProperties;
        }

        /// <summary>
        /// Minimum and maximum are set independently; nothing here keeps the minimum below the
        /// maximum.
        /// </summary>
        [ScaleDisplayCategory("ScalePropertyGridCategory_ScaleDisplayOptions")]
        [ScaleDisplayName("ScalePropertyGridName_MinimumValue")]
        [DefaultValue(0f)]
        [ScaleDisplayDescription("ScalePropertyGridPropertyDescription_MinimumValue")]
        public float MinimumValue
        {
            get
            {
                return this._circularScaleDisplay.MinValue;
            }
            set
            {
                this._circularScaleDisplay.MinValue = value;
            }
        }

        [ScaleDisplayDescription("ScalePropertyGridPropertyDescription_MaximumValue")]
        [ScaleDisplayCategory("ScalePropertyGridCategory_ScaleDisplayOptions")]
        [DefaultValue(100f)]
        [ScaleDisplayName("ScalePropertyGridName_MaximumValue")]
        public float MaximumValue
        {
            get
            {
                return this._circularScaleDisplay.MaxValue;
            }
            set
            {
                this._circularScaleDisplay.MaxValue = value;
            }
        }

        /// <summary>
        /// Major and minor divisions are passed to the control unchecked, so any limits on them are
        /// the control's own.
        /// </summary>
        [DefaultValue(10)]
        [ScaleDisplayName("ScalePropertyGridName_MajorTickDivisions")]
        [ScaleDisplayDescription("ScalePropertyGridPropertyDescription_MajorTickDivisions")]
        [ScaleDisplayCategory("ScalePropertyGridCategory_ScaleDisplayOptions")]
        public int MajorTickDivisions
        {
            get
            {
                return this._circularScaleDisplay.MajorTickDivisions;
            }
            set
            {
                this._circularScaleDisplay.MajorTickDivisions = value;
            }
        }

        [ScaleDisplayName("ScalePropertyGridName_MinorTickDivisions")]
        [DefaultValue(2)]
        [ScaleDisplayDescription("ScalePropertyGridPropertyDescription_MinorTickDivisions")]
        [ScaleDisplayCategory("ScalePropertyGridCategory_ScaleDisplayOptions")]
        public int MinorTickDivisions
        {
            get
            {
                return this._circularScaleDisplay.MinorTickDivisions;
            }
            set
            {
                this._circularScaleDisplay.MinorTickDivisions = value;
            }
        }

        [ScaleDisplayName("ScalePropertyGridName_TickMarkTextPointSize")]
        [ScaleDisplayDescription("ScalePropertyGridPropertyDescription_TickMarkTextPointSize")]
        [ScaleDisplayCategory("ScalePropertyGridCategory_ScaleDisplayOptions")]
        [DefaultValue(8f)]
        public float TickMarkTextPointSize
        {
            get
            {
                return this._circularScaleDisplay.TickMarkTextPointSize;
            }
            set
            {
                this._circularScaleDisplay.TickMarkTextPointSize = value;
            }
        }
    }
}
