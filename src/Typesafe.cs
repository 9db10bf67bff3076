/*
 * Extension and static helpers for null and bindability checks, identity casts, cloning, enum
 * parsing and listing, and list index bounds.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using System.Collections;
using Agilent.B1500.Library;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    static class Typesafe
    {
        /// <summary>
        /// Returns its argument unchanged. Giving T explicitly converts the value to T at the call
        /// site.
        /// </summary>
        public static T Cast<T>(this T x)
        {
            return x;
        }


        public static T ThrowForNull<T>(this T x)
        {
            // For a non-nullable value type such as KeyValuePair the comparison is always false,
            // so the value passes straight through.
            if (x == null) { throw new ArgumentNullException(); }

            return x;
        }

        public static ServiceInterface.Sample<T, T> ThrowForNull<T>(ServiceInterface.Sample<T, T> p)
        {
            // Checks both components and returns the pair itself.
            ThrowForNull<T>(p.X);
            ThrowForNull<T>(p.Y);

            return p;
        }


        public static T ThrowForNotBindable<T>(T x) where T : ModuleBinding
        {
            ThrowForNull<T>(x);

            if (!x.IsBindable) { throw new ArgumentException(); }

            return x;
        }


        public static T Clone<T>(T x) where T : ICloneable
        {
            return (T)(x.Clone());
        }


        public static void ParseAsCaseInsensitiveEnum<T>(String value, ref T x)
        {
            // Enum.Parse throws ArgumentException for a name it does not know, and case is ignored
            // here.
            x = (T)Enum.Parse(typeof(T), value, true);
        }

        public static void ParseAsCaseSensitiveEnum<T>(String value, ref T x)
        {
            x = (T)Enum.Parse(typeof(T), value, false);
        }

        public static DescriptorSet EnumerateEnumInUppercase<T>(T x)
        {
            // The argument x is used only to infer T.
            T[] array = (T[])Enum.GetValues(typeof(T));

            DescriptorSet set = new DescriptorSet();

            for (int i = 0; i < array.Length; i++) {
                set.Add(new Descriptor(array[i].ToString().ToUpper()));
            }

            return set;
        }


        public static Boolean Indexiable<T>(Int32 index, IList<T> list)
        {
            // True only for 0 <= index < Count, so index 3 in a list of 3 items gives false.
            return (list != null) && (index < list.Count) && !(index < 0);
        }
    }
}
