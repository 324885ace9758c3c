namespace ZenroLin.Mobile.DataGridExtensions
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A numeric column edited with a NumericUpDown; a value outside the control's range is
    /// brought to its nearest end when a cell is edited.
    /// </summary>
    public class DataGridCustomUpDownColumn : DataGridCustomColumnBase
    {
        protected override Control CreateHostedControl()
        {
            return new NumericUpDown();
        }

        private NumericUpDown UpDown
        {
            get { return (NumericUpDown)this.HostedControl; }
        }

        protected override object GetHostedControlValue()
        {
            return this.UpDown.Value;
        }

        protected override void SetHostedControlValue(object value)
        {
            decimal number = IsNull(value) ? this.UpDown.Minimum : Convert.ToDecimal(value);
            this.UpDown.Value = Math.Max(this.UpDown.Minimum, Math.Min(this.UpDown.Maximum, number));
        }
    }
}
