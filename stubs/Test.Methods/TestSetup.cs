// Stand-in for the host's Test.Methods.TestSetup: the function module of one configured test,
// which the host runs, stores (as a Transport envelope) and restores.
using System;
using System.IO;
using Agilent.B1500.Analysis.Methods;
using Agilent.B1500.Library;
using Agilent.B1500.Library.ServiceInterface;

namespace Agilent.B1500.Test.Methods
{
    public abstract class TestSetup : FunctionModule, ICloneable
    {
        protected TestSetup() { }

        protected TestSetup(TestSetup x) { if (x == null) { throw new ArgumentNullException("x"); } }

        public abstract event DataEventHandler DataReady;

        public abstract event DataEventHandler DataSealed;

        public abstract void SetExternalScriptContextQuery(ScriptContextQuery query);

        public abstract void Evaluate(IScriptContext context);

        public abstract void BindOutput(AnalysisSuiteSelector analysisSelector);

        public abstract bool Run();

        public abstract void Abort();

        public abstract void Flush(IScriptContext external);

        /// <summary>
        /// Takes back the result of an earlier run: the suite and its data stream.
        /// </summary>
        public abstract void Restore(AnalysisSuite suite, TestDataStream stream);

        public abstract void Import(Transport.TestSetup envelope);

        public abstract void Export(out Transport.TestSetup envelope);

        protected abstract TestSetupProfile GetTestSetupProfile();

        public abstract object Clone();

        /// <summary>
        /// Writes the exported envelope to the stream as XML.
        /// </summary>
        public void WritePackageImage(Stream stream)
        {
            Transport.TestSetup envelope;
            this.Export(out envelope);
            envelope.Save(stream);
        }

        /// <summary>
        /// Imports the envelope read from the stream; broken XML throws XmlException.
        /// </summary>
        public void ReadPackageImage(Stream stream) { this.Import(Transport.TestSetup.Load(stream)); }

        public class Binding : ModuleBinding
        {
            public Binding() { }

            public Binding(TestSetup target) : base(target) { }

            protected Binding(TestSetup.Binding x) : base(x.ModuleId) { }

            public new TestSetup Bound { get { return (TestSetup)this.FunctionModule; } }

            public virtual TestSetup.Binding Clone() { return new TestSetup.Binding(this); }
        }
    }
}
