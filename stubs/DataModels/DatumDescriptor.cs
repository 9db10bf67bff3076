// Stand-in for the host's DataModels.DatumDescriptor: names one column of measured data, with its
// unit and the range it is shown in.
namespace Agilent.B1500.DataModels
{
    public class DatumDescriptor : Descriptor
    {
        private readonly PhysicalUnit unit;
        private readonly QualifiedDoubleRange range;

        public DatumDescriptor(string name) : this(name, null, PhysicalUnit.None, null) { }

        /// <summary>
        /// The label (text shown for the column) is not kept: this stand-in shows the name. A null
        /// range means no fixed range.
        /// </summary>
        public DatumDescriptor(string name, string label, PhysicalUnit unit, QualifiedDoubleRange range) : base(name)
        {
            this.unit = unit ?? PhysicalUnit.None;
            this.range = range;
        }

        public PhysicalUnit Unit { get { return this.unit; } }

        public QualifiedDoubleRange Range { get { return this.range; } }
    }
}
