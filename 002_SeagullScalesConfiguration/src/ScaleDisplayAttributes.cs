using System;
using System.ComponentModel;

using Seagull.Scales.Configuration.Properties;

namespace Seagull.Scales.Configuration
{
    // The framework's Category, DisplayName and Description attributes, with the text looked up in the
    // resources by its key.
    [AttributeUsage(AttributeTargets.Property)]
    class ScaleDisplayCategoryAttribute : CategoryAttribute
    {
        public ScaleDisplayCategoryAttribute(string key) : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return Resources.ResourceManager.GetString(value, Resources.Culture);
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    class ScaleDisplayNameAttribute : DisplayNameAttribute
    {
        public ScaleDisplayNameAttribute(string key) : base(Resources.ResourceManager.GetString(key, Resources.Culture))
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    class ScaleDisplayDescriptionAttribute : DescriptionAttribute
    {
        public ScaleDisplayDescriptionAttribute(string key) : base(Resources.ResourceManager.GetString(key, Resources.Culture))
        {
        }
    }

    class ScaleBorderConverter : EnumConverter
    {
        public ScaleBorderConverter() : base(typeof(ScaleDisplayBorderStyle))
        {
        }
    }
}
