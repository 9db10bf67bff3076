// Stand-in for the host's Test.Methods.TestSetupProfile: the function module holding the name and
// description of one setup and the kind of test it is.
using System;
using Agilent.B1500.Library;

namespace Agilent.B1500.Test.Methods
{
    public abstract class TestSetupProfile : FunctionModule, ICloneable
    {
        protected TestSetupProfile() { }

        protected TestSetupProfile(TestSetupProfile x) { if (x == null) { throw new ArgumentNullException("x"); } }

        public abstract object Clone();

        protected abstract string GetName();

        /// <summary>
        /// Sets the name and gives the name now held.
        /// </summary>
        protected abstract string SetName(string value);

        protected abstract string GetDescription();

        protected abstract TestProfile GetTestProfile();

        /// <summary>
        /// A setup name must hold more than blanks; gives the name, else throws ArgumentException.
        /// </summary>
        protected string VerifyName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) { throw new ArgumentException("A setup name must not be empty.", "name"); }
            return name;
        }

        public class Binding : ModuleBinding
        {
            public Binding() { }

            public Binding(TestSetupProfile target) : base(target) { }

            protected Binding(TestSetupProfile.Binding x) : base(x.ModuleId) { }

            public new TestSetupProfile Bound { get { return (TestSetupProfile)this.FunctionModule; } }

            public virtual TestSetupProfile.Binding Clone() { return new TestSetupProfile.Binding(this); }
        }
    }
}
