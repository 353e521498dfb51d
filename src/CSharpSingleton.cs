/// <summary>
/// Lazily builds one T per closed generic type. The nested class's static constructor runs once, on
/// the first read of Instance. T needs a public parameterless constructor.
/// </summary>
public class CSharpSingleton<T>
{
    public static T Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    private class Nested
    {
        static Nested()
        {
            instance = (T)System.Activator.CreateInstance(typeof(T), new object[0]);
        }

        internal static readonly T instance;
    }
}
