/*
 * Radio button sets with two answers (YesNo) or three answers (YesNoNotApplicable).
 */
namespace ZenroLin.Mobile.Controls
{
    public enum enumRadioButtonConfigurations
    {
        YesNo = 0,
        YesNoNotApplicable = 1,
    }
}
