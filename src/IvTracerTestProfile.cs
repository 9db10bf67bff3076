/*
 * Defines the I/V trace test profile, a concrete TracerTestProfile. It reports a fixed name, a
 * fixed description and an icon through the base class's GetName, GetDescription and GetIcon
 * overrides.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Library;
using ProviderModuleType = Agilent.B1500.Test.Methods.TracerTest.IvTracerTestProvider;
using ServiceType = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ITracerTestProfile;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  [Guid("1285986A-EDB8-4095-BC79-89C6CB6F8BF9"), FunctionModule(typeof(CodeModule), typeof(DataModule), typeof(PrivateProfile), ModificationControl = false)]
  [XmlRoot("IvTracerTestProfile", Namespace = "Agilent.B1500.Test.Methods.TracerTest")]
  public class IvTracerTestProfile : TracerTestProfile, ServiceType
  {
    /// <summary>
    /// IvTracerTestProvider.CreateSetup compares an incoming package's Name with this value and
    /// returns null when they differ.
    /// </summary>
    public const String Name = "I/V Trace";

    public IvTracerTestProfile() { }

    protected override String GetName() { return Name; }
    protected override String GetDescription() { return "I/V Trace Measurement using SMU(s)"; }

    protected override Image GetIcon() { return CreateIcon(); }
    /// <summary>
    /// The Bitmap(Type, String) constructor loads the manifest resource IvTracerTestProfile.bmp
    /// scoped to this type's namespace, and each GetIcon call creates a new Image.
    /// </summary>
    private static Image CreateIcon() { return new Bitmap(typeof(IvTracerTestProfile), typeof(IvTracerTestProfile).Name + ".bmp"); }
  }
}
