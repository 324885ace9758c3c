/*
 * A plain holder of four settable properties with no logic.
 */
namespace ZenroLin.Mobile.WorkItems
{
  public class CheckingItemSummaryItem
  {
    public string Question { get; set; }
    public bool IsIdeal { get; set; }
    public int RiskIndex { get; set; }
    public int Result { get; set; }
  }
}
