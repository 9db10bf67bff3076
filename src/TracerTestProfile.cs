/*
 * Abstract base for tracer test profiles. Its Binding type refers to a profile through the
 * library's module binding for XML serialization.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Library;
using ServiceType = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ITracerTestProfile;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  [Guid("EA646693-AB52-4768-88D7-F5DA8801F2DC"), FunctionModule(typeof(CodeModule), typeof(DataModule), typeof(PrivateProfile), ModificationControl = false)]
  [XmlRoot("TracerTestProfile", Namespace = "Agilent.B1500.Test.Methods.TracerTest")]
  public abstract class TracerTestProfile : Methods.TestProfile, ServiceType
  {
    protected TracerTestProfile() { }

    /// <summary>
    /// Intended for binding this named TracerTestProfile object unitarily at XML serialization/de-serialization.
    /// </summary>
    [XmlRoot("Binding", Namespace = "Agilent.B1500.Test.Methods.TracerTest.TracerTestProfile")]
    public new class Binding : Library.ModuleBinding, ICloneable
    {
      public Binding() { }
      public Binding(TracerTestProfile target) : base(target) { }
      /// <summary>
      /// The copy carries only the source's ModuleId, so it refers to the same profile rather than
      /// to a clone of it.
      /// </summary>
      protected Binding(TracerTestProfile.Binding x) : base(x.ModuleId) { }

      /// <summary>
      /// The cast throws InvalidCastException when the bound module is not a TracerTestProfile.
      /// </summary>
      public new TracerTestProfile Bound { get { return (TracerTestProfile)base.FunctionModule; } }
      public virtual TracerTestProfile.Binding Clone() { return new TracerTestProfile.Binding(this); }
      Object ICloneable.Clone() { return Clone(); }
    }
  }
}
