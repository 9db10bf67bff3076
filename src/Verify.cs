/*
 * Null checks that run Throw.ForNull and hand the argument back, with one overload for cloneable
 * values and one for any object.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    class Verify
    {
        public static ICloneable NotNull(ICloneable x)
        {
            Throw.ForNull(x);


            return x;
        }

        public static object NotNull(object x)
        {
            Throw.ForNull(x);


            return x;
        }
    }
}
