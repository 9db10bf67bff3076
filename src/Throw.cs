/*
 * Argument guards that throw when a value is null, when an array holds a null, or when a module
 * binding is not bindable. The array checks turn an ArgumentNullException from any element into
 * ArgumentException, so a null array gives ArgumentNullException while a null element gives
 * ArgumentException.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using TM = Agilent.B1500.Transport;

    internal class Throw
    {
        public static void ForNotBindable(Agilent.B1500.Library.ModuleBinding binding)
        {
            ForNull(binding);

            if (binding.IsBindable == false)
                throw new ArgumentException();
        }

        public static void ForNotBindableItem(Agilent.B1500.Library.ModuleBinding[] array)
        {
            ForNull(array);

            try
            {
                foreach (var element in array)
                    ForNotBindable(element);
            }
            catch (ArgumentNullException)
            {
                throw new ArgumentException();
            }
        }

        public static void ForNull(System.Object x)
        {
            if (x == null)
                throw new ArgumentNullException();
        }

        public static void ForNullItem(System.Array array)
        {
            ForNull(array);

            try
            {
                foreach (var element in array)
                    ForNull(element);
            }
            catch (ArgumentNullException)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// A null params array passes without error and only its elements are checked, so
        /// ForNullArgs(null) does nothing.
        /// </summary>
        public static void ForNullArgs(params object[] objs)
        {
            if (objs != null)
                foreach (object element in objs)
                    ForNull(element);
        }
    }
}
