
/*
 * Three field-only attributes, each passing its one string straight to DefaultConfigAttributeBase.
 * They differ only by type, so code that reads them can tell an icon default, a sound default and
 * a general style default apart.
 */
namespace ZenroLin.Mobile.Configuration
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class DefaultStyleConfigIconAttribute : DefaultConfigAttributeBase
    {
        public DefaultStyleConfigIconAttribute(string value)
            : base(value)
        {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class DefaultStyleConfigSoundAttribute : DefaultConfigAttributeBase
    {
        public DefaultStyleConfigSoundAttribute(string value)
            : base(value)
        {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class DefaultStyleConfigAttribute : DefaultConfigAttributeBase
    {
        public DefaultStyleConfigAttribute(string value)
            : base(value)
        {
        }
    }
}
