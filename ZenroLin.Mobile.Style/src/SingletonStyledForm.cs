namespace ZenroLin.Mobile.Style
{
    /// <summary>
    /// A styled form of which the program keeps one instance; a closed (disposed) one is made anew.
    /// </summary>
    public class SingletonStyledForm<T> : StyledForm where T : SingletonStyledForm<T>, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
