/*
 * Holds a single index of any type, which can be read and replaced through Index with no checks.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class ArithmeticVariableIndexer<T>
    {
        private T index;


        public ArithmeticVariableIndexer(T value)
        {
            this.index = value;
        }


        public T Index
        {
            get { return this.index; }
            set { this.index = value; }
        }
    }
}
