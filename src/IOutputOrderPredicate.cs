/*
 * Contract for anything that carries a readable and writable integer output order.
 */
using System;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface IOutputOrderPredicate
    {
        Int32 OutputOrder { get; set; }
    }
}
