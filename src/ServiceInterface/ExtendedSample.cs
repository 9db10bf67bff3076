namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// One row of a trace: X and Y are its first two columns, the others follow.
    /// </summary>
    public class ExtendedSample<T>
    {
        private readonly T[] data;

        public ExtendedSample(T[] data) { this.data = data; }

        public T[] Data { get { return this.data; } }

        public T X { get { return this.data[0]; } }

        public T Y { get { return this.data[1]; } }
    }
}
