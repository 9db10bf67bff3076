namespace Agilent.B1500.Test.Methods.TracerTest {
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Spa.Functions;
    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
    using Agilent.B1500.Transport;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Operations = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ArithmeticBinomialOperation;
    using Sample = ServiceInterface.Sample<double, double>;
    using Unit = ServiceInterface.Sample<DataModels.PhysicalUnit, DataModels.PhysicalUnit>;

    /// <summary>Provides a set of arithmetic operation parameters.</summary>
    public class ArithmeticOperationSetting : InstrumentalSetting, IArithmeticChannelSetting, IArithmeticOperationSetting {

        /// <summary>Creates a new instance of <see cref="ArithmeticOperationSetting"/>.</summary>
        /// <param name="context">The setup context.</param>
        public ArithmeticOperationSetting(ISetupContext context) : base(context) {
            // Six fixed slots are built once; nothing in this class adds or removes them, so Count
            // and the index ranges stay 0..5.
            this.samplers = CreateInitialSamplers();
            // An empty handler lets NotifyIdChange raise the event without checking for null
            // subscribers.
            this.IdChanged = delegate { };
        }

        #region IArithmeticOperationSetting members

        /// <summary>
        /// The interface members take the lock, while the public members of the same name read the
        /// list without it.
        /// </summary>
        int IArithmeticOperationSetting.Count {
            get {
                lock (sync) return this.samplers.Count;
            }
        }

        /// <summary>Gets the total number of the columns of the arithmetic expression.</summary>
        public int Count {
            get {
                return this.samplers.Count;
            }
        }

        Operations IArithmeticOperationSetting.this[int index] {
            get {
                lock (sync) {
                    // A clone is handed out so a caller cannot change the stored operation outside
                    // the setter and its change notification.
                    return Typesafe.Clone(this.samplers[index].Key);
                }
            }
            set {
                lock (sync) {
                    var pair = this.samplers[index];
                    var previous = pair.Key;
                    // The stored value is a clone of the argument, and the slot's buffer is reset
                    // so samples of the old expression are not reused; a null value throws before
                    // the slot is changed.
                    this.samplers[index] = new KeyValuePair<Operations, ArithmeticSamplerBuffer>(Typesafe.Clone(Typesafe.ThrowForNull(value)), this.samplers[index].Value.Reset());
                    // The event is raised while the lock is still held, so handlers run inside it.
                    this.NotifyIdChange(previous, value);
                }
            }
        }

        /// <summary>Gets an arithmetic operation setting of the specified index.</summary>
        /// <param name="index">A zero-based index.</param>
        public Operations this[int index] {
            get {
                // Unlike the interface indexer, this returns the stored instance itself, so
                // changes through it raise no IdChanged.
                return this.samplers[index].Key;
            }
        }

        /// <summary>Gets the total number of the enabled operations of the arithmetic expression.</summary>
        public int CountEnabled() {
            var total = 0;

            for (var i = 0; i < this.samplers.Count; i++) {
                if (this.samplers[i].Key.Enabled) {
                    ++total;
                }
            }

            return total;
        }

        /// <summary>Enumerates the operands of the arithmetic expression.</summary>
        /// <remarks>The value is either discrete or binomial measurement data.</remarks>
        public IList<string> EnumerateOperands() {
            var operands = new List<string>();

            for (var i = 0; i < this.samplers.Count; i++) {
                // Disabled operations add nothing, so the result holds two entries for each
                // enabled slot, in slot order, duplicates included.
                var operation = this.samplers[i].Key;   //-- current operation

                if (operation.Enabled) {
                    //-- append left- and right-hand operands --//
                    operands.Add(operation.Lhs);
                    operands.Add(operation.Rhs);
                }
            }

            return operands;
        }

        /// <summary>Gets the all arithmetic samplers of the enabled operations.</summary>
        public IList<KeyValuePair<Operations, IArithmeticSamplerBuffer<double, double>>> GetSamplers() {
            lock (sync) {
                var pairs = new List<KeyValuePair<Operations, IArithmeticSamplerBuffer<double, double>>>();

                for (var i = 0; i < this.samplers.Count; i++) {
                    var pair = this.samplers[i];    //-- Current pair --//
                    var operation = pair.Key;       //-- Current operation --//

                    // Only enabled slots are returned, but each keeps its own buffer, so the
                    // pairing with its operation is preserved.
                    if (operation.Enabled) pairs.Add(new KeyValuePair<Operations, IArithmeticSamplerBuffer<double, double>>(operation, pair.Value));
                }

                return pairs;
            }
        }

        /// <summary>Resets all arithmetic samplers of the arithmetic expression.</summary>
        /// <param name="delay">The delay [s] in seconds to start sampling.</param>
        /// <param name="duration">The act duration [s] in seconds to sample.</param>
        /// <returns>Returns the collection of the enabled operations.</returns>
        public IList<KeyValuePair<Operations, ArithmeticSamplerBuffer>> ResetSamplers(double delay, double duration) {
            lock (sync) {
                var pairs = new List<KeyValuePair<Operations, ArithmeticSamplerBuffer>>();

                for (var i = 0; i < this.samplers.Count; i++) {
                    var pair = this.samplers[i];

                    // Every buffer is reset, disabled ones included, so re-enabling a slot later
                    // starts from a fresh buffer.
                    pair.Value.Reset(delay, duration);
                    if (pair.Key.Enabled) {
                        pairs.Add(pair);
                    }
                }

                return pairs;
            }
        }

        /// <summary>Sets up the operation settings for TESTER-DP/BI/NBI control.</summary>
        /// <param name="data">The measuring item names associated to the channel.</param>
        /// <param name="generators">The the assemble of the <see cref="NanDataGenerator"/> which will generate prime spot data.</param>
        public void Collect(StringCollection data, List<NanDataGenerator> generators) {
            Typesafe.ThrowForNull(data);
            Typesafe.ThrowForNull(generators);

            lock (sync)
                for (var index = this.samplers.Count; index > 0;) {
                    var operation = this.samplers[--index].Key; //-- Current operation --//

                    if (operation.Enabled && data.Contains(operation.ID)) {
                        // The calculated column is not requested from the instrument; a NaN
                        // generator stands in for it, and its operands are requested in its place.
                        generators.Insert(0, new NanDataGenerator(new DataModels.DatumDescriptor(operation.ID)));
                        data.Remove(operation.ID);
                        // Operands are added only when absent, so two operations sharing a column
                        // request it once.
                        if (!data.Contains(operation.Lhs)) {
                            data.Add(operation.Lhs);
                        }
                        if (!data.Contains(operation.Rhs)) {
                            data.Add(operation.Rhs);
                        }
                    }
                }
        }

        /// <summary>Retrieves the both arithmetic source elements and arithmetic operators as its lists.</summary>
        /// <param name="operands">A <see cref="IList&lt;IArithmeticOperand&gt;"/> that will at first take the corresponding operands.</param>
        /// <param name="operators">A <see cref="IList&lt;IList&lt;IArithmeticOperator&gt;&gt;"/> that will at first take the operator that follow the corersponding operand.</param>
        public void Compose(IList<KeyValuePair<string, IArithmeticOperand>> operands, IList<IList<IArithmeticOperator>> operators) {
            Typesafe.ThrowForNull(operands);
            Typesafe.ThrowForNull(operators);

            for (var i = 0; i < this.samplers.Count; i++) {
                // Operators are appended in slot order, so a later operation can use a column
                // computed by an earlier one.
                Compose(this.samplers[i].Key, operands, operators);
            }
        }

        /// <summary>Determines if the specified active data and so on has been changed.</summary>
        /// <param name="data">The datum names of the horizontal and vertical axes.</param>
        /// <param name="range">The <see cref="Range&lt;double, double&gt;"/> which the graph's vertical and horizontal range are specified by.</param>
        /// <param name="unit">The <see cref="Unit"/> pair that specify the unit of physical quantity.</param>
        public bool Predicate(ServiceInterface.Sample<string, string> data, ref Range<double, double> range, ref Unit unit) {
            // Copies of the incoming range and unit are kept so the return value can tell whether
            // anything was changed.
            var ranges = new Range<double, double>(range);  //-- The previous range pair --//
            var units = new Unit(unit);                     //-- The previous unit pair --//

            // For each operation specifications --//
            for (var i = 0; i < this.samplers.Count; i++) {
                var operation = this.samplers[i].Key;   //-- Current operation --//

                //-- Proceed to the following iteration if the current operation is disabled. --//
                if (!operation.Enabled) continue;

                //-- Find the pair that both datum has which match the X-axis's ID --//
                if (data.X == operation.ID) {
                    // A calculated X column gets a fixed horizontal range of -1 to 1 while the
                    // vertical range is kept.
                    range = new Range<double, double>(new Sample(-1, range.Minimum.Y), new Sample(1, range.Maximum.Y));
                    unit.X = operation.Unit;
                }

                //-- Find the pair that both datum has which match the Y-axis's ID --//
                if (data.Y == operation.ID) {
                    // When both axes are calculated columns, this second assignment keeps the X
                    // range just set, giving -1 to 1 on both axes.
                    range = new Range<double, double>(new Sample(range.Minimum.X, -1), new Sample(range.Maximum.X, 1));
                    unit.Y = operation.Unit;
                }
            }

            return !range.Equals(ranges) || !unit.Equals(units);
        }

        /// <summary>Reads a new value from the specified setter.</summary>
        /// <param name="xfer"></param>
        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.ArithmeticsEntry> xfer) {
            ICollectionReader reader = null;

            //-- Retrieve the reader for the arithmetic operation parameters from the setter --//
            xfer.IO.Get(xfer.Entry.ToString(), ref reader);
            // A missing collection leaves all six operations at their current values.
            if (reader == null) {
                return;
            }

            //-- Read the contents of each elements resides in thr arithmetic operation parameter --//

            // Read the maximum number of the binomials --//
            for (int i = 0, e = Math.Min(this.samplers.Count, reader.ItemCount); i < e; i++) {
                ISetReader binomial = null;

                //-- Retrieve the reader for each binomial elements from the reader --//
                reader.Get(i, ref binomial);
                if (binomial == null) {
                    // A missing item stops reading, so later slots keep their current values.
                    return;
                }

                //-- Read the contents of each elements resides in thr binomial operation parameter --//
                Read(this.samplers[i].Key, Xfer.Argue(binomial, xfer.Entry.Binomial));
            }
        }

        /// <summary>Writes the specified value into the specified getter.</summary>
        /// <param name="xfer"></param>
        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.ArithmeticsEntry> xfer) {
            ICollectionWriter writer = null;

            //-- Retrieve the writer for the arithmetic operation parameters from the getter --//
            xfer.IO.Get(xfer.Entry.ToString(), ref writer);

            //-- Write the contents of each elements resides in thr arithmetic operation parameter --//

            //-- Write all of the binomials --//
            for (int i = 0, e = this.samplers.Count; i < e; i++) {
                ISetWriter binomial = null;

                //-- Retrieve the writer for each binomial elements from the writer --//
                writer.Get(xfer.Entry.Binomial.ToString(), ref binomial);

                //-- Write the contents of each elements resides in thr binomial operation parameter --//
                Write(this.samplers[i].Key, Xfer.Argue(binomial, xfer.Entry.Binomial));
            }
        }

        #endregion

        /// <summary>Extracts the setting commands which this setting object entails.</summary>
        /// <param name="commands">A <see cref="List&lt;ICommandCache&gt;"/> which constracts the setting commands.</param>
        protected override void CollectSetting(List<ICommandCache> commands) {}

        #region private members
        /// <summary>Notifies the change of the specified identifier.</summary>
        /// <param name="predecessor">A predecessor of binomial operation parameter.</param>
        /// <param name="successor">A successor of binomial operation parameter.</param>
        private void NotifyIdChange(Operations predecessor, Operations successor) {
            // Listeners are told only when the set of visible IDs can differ: the same ID whose
            // enabled state flips, or a new ID where either side is enabled.
            if (predecessor.ID == successor.ID) {
                if (predecessor.Enabled != successor.Enabled) this.IdChanged(this, EventArgs.Empty);
            } else if (predecessor.Enabled || successor.Enabled) this.IdChanged(this, EventArgs.Empty);
        }

        /// <summary>Composes the arithmetic operators of specified arithmetic operation into the specified collections.</summary>
        /// <param name="operation">Arithmetic element.</param>
        /// <param name="operands">Operands.</param>
        /// <param name="operators">Operators.</param>
        static void Compose(Operations operation, IList<KeyValuePair<string, IArithmeticOperand>> operands, IList<IList<IArithmeticOperator>> operators) {
            //-- Return if the current operation is disabled. --//
            if (!operation.Enabled) return;

            //-- Find the left- and right-hand operand indexed for the current operation --//
            var lhs = Find(operands, operation.Lhs); if (lhs == null) return;
            // An unresolved operand skips the operation without adding an operator list, so the
            // remaining operations still compose.
            var rhs = Find(operands, operation.Rhs); if (rhs == null) return;

            //-- Find the operand indexed for the result of the current operation --//
            var value = Find(operands, operation.ID); if (value == null) return;

            Compose(operation.Arithmetic, value, lhs, rhs, operators);
        }

        /// <summary>Composes the arithmetic operators corresponding to the specified binomial expression.</summary>
        /// <param name="arithmetic">A binomial expression.</param>
        /// <param name="value">A value operand.</param>
        /// <param name="lhs">A left-hand operand.</param>
        /// <param name="rhs">A right-hand operand.</param>
        /// <param name="operators">A <see cref="IList&lt;IList&lt;IArithmeticOperator&gt;&gt;"/> reference where the operator sequence will be.</param>
        static void Compose(Operations.Arithmetics arithmetic, IArithmeticOperand value, IArithmeticOperand lhs, IArithmeticOperand rhs, IList<IList<IArithmeticOperator>> operators) {
            // Each operation yields a two-step list: copy the left operand into the result, then
            // combine the right operand into it.
            var opt_list = new List<IArithmeticOperator>();

            opt_list.Add(new ArithmeticSubstitution(value, lhs));
            switch (arithmetic) {
                // An unknown arithmetic value adds nothing, so that operation produces no result.
                default: return;//-- returns silently --//
                case Operations.Arithmetics.add: opt_list.Add(new ArithmeticAddition(value, rhs)); break;
                case Operations.Arithmetics.subtract: opt_list.Add(new ArithmeticSubtraction(value, rhs)); break;
                case Operations.Arithmetics.multiply: opt_list.Add(new ArithmeticMultiplication(value, rhs)); break;
                case Operations.Arithmetics.divide: opt_list.Add(new ArithmeticDivision(value, rhs)); break;
            }
            operators.Add(opt_list);
        }

        /// <summary>Searches the correspondent arithmetic operand by its identifier.</summary>
        /// <param name="operands">A collection of arithmetic operands to be searched by key return from the Key property.</param>
        /// <param name="key">The key to the desired arithmetic operands.</param>
        static IArithmeticOperand Find(IList<KeyValuePair<string, IArithmeticOperand>> operands, string key) {
            var count = operands.Count;

            for (var i = 0; i < count; i++) {
                KeyValuePair<string, IArithmeticOperand> pair = operands[i];

                // The first entry with a matching key wins; later duplicates are ignored.
                if (pair.Key == key) return pair.Value;
            }

            //-- In case no correspondent operand was found, assume the variable of the given key --//
            try {
                // An unknown key falls back to a new variable; if that constructor throws, the
                // caller drops the operation.
                return new ArithmeticVariable(key);
            } catch {
                return null;
            }
        }

        /// <summary>Reads the contents of the specified arithmetic operation parameter.</summary>
        /// <param name="binomial">An <see cref="Operations"/> sets its members the contents being read.</param>
        /// <param name="xfer">An <see cref="XferArgs&lt;ISetReader, IvTracerSettingXferEntry.ArithmeticBinomialEntry&gt;"/> object holding the entry to the arithmetic operation parameters and the source reader.</param>
        static void Read(Operations binomial, XferArgs<ISetReader, IvTracerSettingXferEntry.ArithmeticBinomialEntry> xfer) {
            {//-- ID --//
                IElementReader<string> reader = null;

                xfer.IO.Get(xfer.Entry.ID.ToString(), ref reader);
                binomial.ID = reader.Read(new StringParser());
            }
            {//-- Unit --//
                IElementReader<string> reader = null;

                xfer.IO.Get(xfer.Entry.Unit.ToString(), ref reader);
                // The unit is stored as text and parsed here; Write stores it through ToString, so
                // the two must round-trip.
                binomial.Unit = PhysicalUnit.Parse(reader.Read(new StringParser()));
            }
            {//-- Binomial --//
                IElementReader<Operations.Arithmetics> reader = null;

                xfer.IO.Get(xfer.Entry.Arithmetic.ToString(), ref reader);
                binomial.Arithmetic = reader.Read(new EnumParser<Operations.Arithmetics>());
            }
            {//-- Lhs --//
                IElementReader<string> reader = null;

                xfer.IO.Get(xfer.Entry.Lhs.ToString(), ref reader);
                binomial.Lhs = reader.Read(new StringParser());
            }
            {//-- Rhs --//
                IElementReader<string> reader = null;

                xfer.IO.Get(xfer.Entry.Rhs.ToString(), ref reader);
                binomial.Rhs = reader.Read(new StringParser());
            }
            {//-- Enabled --//
                IElementReader<bool> reader = null;

                xfer.IO.Get(xfer.Entry.Enabled.ToString(), ref reader);
                binomial.Enabled = reader.Read(new BoolParser());
            }
        }

        /// <summary>Writes the contents into the specified arithmetic operation parameter.</summary>
        /// <param name="binomial">An <see cref="Operations"/> which the contents are going to be written from.</param>
        /// <param name="xfer">An <see cref="XferArgs&lt;ISetWriter&gt;"/> object holding the entry to the arithmetic operation parameters and the destinated setter.</param>
        static void Write(Operations binomial, XferArgs<ISetWriter, IvTracerSettingXferEntry.ArithmeticBinomialEntry> xfer) {
            {//-- ID --//
                IElementWriter<string> writer = null;

                xfer.IO.Get(xfer.Entry.ID.ToString(), ref writer);
                writer.Write(new StringTextizer(), binomial.ID);
            }
            {//-- Unit --//
                IElementWriter<string> writer = null;

                xfer.IO.Get(xfer.Entry.Unit.ToString(), ref writer);
                writer.Write(new StringTextizer(), binomial.Unit.ToString());
            }
            {//-- Binomial --//
                IElementWriter<Operations.Arithmetics> writer = null;

                xfer.IO.Get(xfer.Entry.Arithmetic.ToString(), ref writer);
                writer.Write(new EnumTextizer<Operations.Arithmetics>(), binomial.Arithmetic);
            }
            {//-- Lhs --//
                IElementWriter<string> writer = null;

                xfer.IO.Get(xfer.Entry.Lhs.ToString(), ref writer);
                writer.Write(new StringTextizer(), binomial.Lhs);
            }
            {//-- Rhs --//
                IElementWriter<string> writer = null;

                xfer.IO.Get(xfer.Entry.Rhs.ToString(), ref writer);
                writer.Write(new StringTextizer(), binomial.Rhs);
            }
            {//-- Enabled --//
                IElementWriter<bool> writer = null;

                xfer.IO.Get(xfer.Entry.Enabled.ToString(), ref writer);
                writer.Write(new BoolTextizer(), binomial.Enabled);
            }
        }

        /// <summary>Creates new instance of initial arithmetic operation setting.</summary>
        static IList<KeyValuePair<Operations, ArithmeticSamplerBuffer>> CreateInitialSamplers() {
            var pairs = new List<KeyValuePair<Operations, ArithmeticSamplerBuffer>>();

            // The default IDs OP1 to OP6 give each slot a distinct column name until the user
            // renames it.
            pairs.Add(new KeyValuePair<Operations, ArithmeticSamplerBuffer>(new Operations("OP1"), new ArithmeticSamplerBuffer()));
            pairs.Add(new KeyValuePair<Operations, ArithmeticSamplerBuffer>(new Operations("OP2"), new ArithmeticSamplerBuffer()));
            pairs.Add(new KeyValuePair<Operations, ArithmeticSamplerBuffer>(new Operations("OP3"), new ArithmeticSamplerBuffer()));
            pairs.Add(new KeyValuePair<Operations, ArithmeticSamplerBuffer>(new Operations("OP4"), new ArithmeticSamplerBuffer()));
            pairs.Add(new KeyValuePair<Operations, ArithmeticSamplerBuffer>(new Operations("OP5"), new ArithmeticSamplerBuffer()));
            pairs.Add(new KeyValuePair<Operations, ArithmeticSamplerBuffer>(new Operations("OP6"), new ArithmeticSamplerBuffer()));

            return pairs;
        }

        /// <summary>The six arithmetic operations, each paired with the buffer that samples its result.</summary>
        private readonly IList<KeyValuePair<Operations, ArithmeticSamplerBuffer>> samplers;

        /// <summary>Represents the event that is raised when a column's ID has been changed.</summary>
        public event EventHandler IdChanged;
        #endregion
    }
}
