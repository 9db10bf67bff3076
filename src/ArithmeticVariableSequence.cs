namespace Agilent.B1500.Test.Methods.TracerTest {
    using Agilent.B1500.DataModels;
    using System;

    /// <summary>Represents a variable which holds a double-precision floating-point value as its mothod of managing that value.</summary>
    /// <typeparam name="TIndex">A type of the accessor index.</typeparam>
    public class ArithmeticVariableSequence<TIndex> : IArithmeticOperand {

        /// <summary>Creates a new instance of <see cref="ArithmeticVariableSequence&lt;TIndex&gt;"/>.</summary>
        /// <param name="indexer">An <see cref="ArithmeticVariableIndexer&lt;TIndex&gt;"/> that holds the current index.</param>
        /// <param name="accessor">An <see cref="IAccessor"/> interface that reads from and writes its underlying value.</param>
        public ArithmeticVariableSequence(ArithmeticVariableIndexer<TIndex> indexer, IAccessor accessor) {
            // Both dependencies are required; null throws at construction rather than at first
            // use.
            this.indexer = Typesafe.ThrowForNull(indexer);
            this.accessor = Typesafe.ThrowForNull(accessor);
        }

        #region IArithmeticOperand members

        /// <summary>Substitutes the specified value on behalf of the evaluative substance at the current index.</summary>
        /// <param name="value">The <see cref="double"/> value to be assigned.</param>
        /// <returns>Returns this object upon successful substitution.</returns>
        public IArithmeticOperand Substitute(IQualifiedDouble value) {
            try {
                // The stored value is a clone so later changes by the caller do not reach the
                // sequence.
                accessor[indexer.Index] = Typesafe.Clone(Typesafe.ThrowForNull(value));
            } catch (IndexOutOfRangeException) {
            } catch (ArgumentException) {
            }

            return this;
        }

        /// <summary>Returns the value of its evaluative substance at the current index pointer.</summary>
        public IQualifiedDouble Evaluate() {
            IQualifiedDouble value = null;

            try {
                value = accessor[indexer.Index];
            } catch (IndexOutOfRangeException) {
            } catch (ArgumentException) {
            }
            if (value != null) {
                // A clone is returned so the caller cannot change the stored value.
                return Typesafe.Clone(value);
            } else return new FullScaleQualifiedDouble(double.NaN);
        }

        #endregion

        private readonly ArithmeticVariableIndexer<TIndex> indexer;

        private readonly IAccessor accessor;

        /// <summary>Represents an indexed random accessor to a set of double precision floating-point values as an element of an variable sequence.</summary>
        public interface IAccessor {

            /// <summary>Gets and sets a qualified value of the element at the specified index.</summary>
            /// <param name="index"></param>
            /// <exception cref="IndexOutOfRangeException"/>
            /// <exception cref="System.ArgumentException"/>
            IQualifiedDouble this[TIndex index] { get; set; }
        }
    }
}
