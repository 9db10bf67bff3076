using System;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// One computed column: ID = Lhs op Rhs in Unit, where each operand names a column or is a
    /// number such as "1m".
    /// </summary>
    [Serializable]
    public class ArithmeticBinomialOperation : ICloneable
    {
        public enum Arithmetics { add, subtract, multiply, divide }

        public ArithmeticBinomialOperation(string id)
        {
            this.ID = id;
            this.Unit = PhysicalUnit.None;
            this.Lhs = string.Empty;
            this.Rhs = string.Empty;
        }

        public string ID { get; set; }

        public PhysicalUnit Unit { get; set; }

        public Arithmetics Arithmetic { get; set; }

        public string Lhs { get; set; }

        public string Rhs { get; set; }

        public bool Enabled { get; set; }

        public object Clone() { return this.MemberwiseClone(); }
    }
}
