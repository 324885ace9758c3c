using ZenroLin.Mobile.Controls;

namespace ZenroLin.Mobile
{
    /// <summary>
    /// The program's start: no arguments, "-autologin" (or "last"), or a user name and password.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            ZenroLinApplication.Run(args.Length > 0 ? args[0] : null, args.Length > 1 ? args[1] : null);
        }
    }
}
