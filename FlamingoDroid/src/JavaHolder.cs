/*
 * Wraps any .NET object in a Java object so it can pass through Java-typed APIs.
 */
namespace Flamingo.Droid
{
    public class JavaHolder : Java.Lang.Object
    {
        public readonly object Instance;

        public JavaHolder(object instance)
        {
            Instance = instance;
        }
    }
}
