/*
 * Setup-side profile for I/V traces. Each new instance is tied to a newly created
 * IvTracerTestProfile. Clone goes through the base copy constructor, which shares the source's
 * test profile and copies its name and description.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Library;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  [Guid("794BCC1B-1334-4850-B12C-5DEFE15A0015"), FunctionModule(typeof(CodeModule), typeof(DataModule), typeof(PrivateProfile), ModificationControl = false)]
  [XmlRoot("IvTracerTestSetupProfile", Namespace = "Agilent.B1500.Test.Methods.TracerTest")]
  public class IvTracerTestSetupProfile : TracerTestSetupProfile
  {
    public IvTracerTestSetupProfile() : base(new IvTracerTestProfile()) { }
    protected IvTracerTestSetupProfile(IvTracerTestSetupProfile x) : base(x) { }

    public override object Clone() { return new IvTracerTestSetupProfile(this); }
  }
}
