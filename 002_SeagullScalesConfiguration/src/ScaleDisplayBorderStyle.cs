/*
 * Border styles a scale display can use, edited through ScaleBorderConverter.
 */
using System.ComponentModel;

namespace Seagull.Scales.Configuration
{
    [TypeConverter(typeof(ScaleBorderConverter))]
    public enum ScaleDisplayBorderStyle
    {
        None,
        Solid,
        Fixed3D,
    }
}
