namespace ZenroLin.Mobile.Core
{
    /// <summary>
    /// Value object that represents the general result of invoke a function that participates in chain of responsibility.
    /// If any handles handles the call then set Handled to true.
    /// If the call to the chain is finished, set Done to true otherwise process continues to next handler.
    /// Returns a information Message for the owner of the call.
    /// </summary>
    public class NextResult
    {
        /// <summary>
        /// Handled and Done are independent: a handler may handle the call yet let the chain
        /// continue.
        /// </summary>
        public  bool Handled { get; set; }
        public  bool Done { get; set; }
        public string Message { get; set; }
    }
}
