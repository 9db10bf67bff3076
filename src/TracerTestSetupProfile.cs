using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using ServiceType = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ITracerTestSetupProfile;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  [Guid("37EC559B-008A-49a7-AF51-13225D662356"), FunctionModule(typeof(CodeModule), typeof(DataModule), typeof(PrivateProfile), ModificationControl = false)]
  [XmlRoot("TracerTestSetupProfile", Namespace = "Agilent.B1500.Test.Methods.TracerTest")]
  public abstract class TracerTestSetupProfile : TestSetupProfile, ServiceType
  {
    private TracerTestProfile testProfile;
    private String name;
    private String description;

    protected TracerTestSetupProfile(TracerTestProfile testProfile)
    {
      // The setup name and description start as copies of the test profile's values.
      this.testProfile = Typesafe.ThrowForNull(testProfile);
      name = testProfile.Name;
      description = testProfile.Description;
    }
    protected TracerTestSetupProfile(TracerTestSetupProfile x) : base(Typesafe.ThrowForNull(x))
    {
      testProfile = x.testProfile;
      name = x.name;
      description = x.description;
    }

    #region Service Interface

    [XmlIgnore]
    System.String ServiceType.Name { get { return name; } set { name = VerifyName((value == null) ? testProfile.Name : value.Trim()); } }
    /// <summary>
    /// Gets and sets the new name. If the specified value is null, this object will have the default name of the <see cref="ITracerTestSetupProfile.TestProfile"/>.
    /// </summary>
    public String Name { get { return name; } set { name = (value == null) ? testProfile.Name : value.Trim(); } }
    [XmlIgnore]
    System.String ServiceType.Description { get { return description; } set { description = (value == null) ? String.Empty : value; } }
    /// <summary>
    /// Gets and sets the new description. If the specified value is null, this object will have an empty description.
    /// </summary>
    public String Description { get { return description; } set { description = (value == null) ? String.Empty : value; } }

    [XmlIgnore]
    ITracerTestProfile ServiceType.TestProfile { get { return testProfile; } }
    /// <summary>
    /// Gets the associated <see cref="TracerTestProfile" />.
    /// </summary>
    public TracerTestProfile TestProfile { get { return testProfile; } }

    #endregion // Service Interface

    /// <summary>
    /// Gets the current name without exception.
    /// </summary>
    protected override System.String GetName() { return name; }
    /// <summary>
    /// Unlike Name, a null value here gives an empty name, not the test profile's name.
    /// </summary>
    protected override System.String SetName(System.String value) { return name = (value == null) ? String.Empty : value.Trim(); }
    /// <summary>
    /// Gets the current description without exception.
    /// </summary>
    protected override System.String GetDescription() { return description; }

    protected override TestProfile GetTestProfile() { return testProfile; }

    /// <summary>
    /// Intended for binding this named TracerTestSetupProfile object unitarily at XML serialization.
    /// </summary>
    [XmlRoot("Binding", Namespace = "Agilent.B1500.Test.Methods.TracerTest.TracerTestSetupProfile")]
    public new class Binding : TestSetupProfile.Binding
    {
      public Binding() { }
      public Binding(TracerTestSetupProfile target) : base(target) { }
      protected Binding(TracerTestSetupProfile.Binding x) : base(x) { }

      public new TracerTestSetupProfile Bound { get { return (TracerTestSetupProfile)base.Bound; } }
      public override Methods.TestSetupProfile.Binding Clone() { return new TracerTestSetupProfile.Binding(this); }
    }
  }
}
