/*
 * Three check modes with explicit values 1 to 3; none has the value 0.
 */
namespace ZenroLin.Mobile.Controls
{
    public enum enumAbsentItemCheckMode
    {
        Absent = 1,
        Used = 2,
        Delivery = 3,
    }
}
