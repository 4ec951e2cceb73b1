/*
 * Converts .NET values to and from Java objects by wrapping them in JavaHolder, so they can travel
 * through Java-typed APIs such as filter results. ToNetObject unwraps the value and disposes the
 * wrapper.
 */
using System;

namespace Flamingo.Droid
{
    public static class ObjectExtensions
    {
        public static TObject ToNetObject<TObject>(this Java.Lang.Object value)
        {
            if (value == null)
                return default(TObject);
            var holder = value as JavaHolder;
            if (holder == null)
                throw new InvalidOperationException("Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");
            try
            {
                return (TObject)holder.Instance;
            }
            finally
            {
                value.Dispose();
            }
        }

        public static Java.Lang.Object ToJavaObject<TObject>(this TObject value)
        {
            // Null references map to null, but value types are always wrapped, even when they
            // equal their default.
            if (Object.Equals(value, default(TObject)) && !typeof(TObject).IsValueType)
                return null;
            return new JavaHolder(value);
        }
    }
}
