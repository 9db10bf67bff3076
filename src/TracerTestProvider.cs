/*
 * Abstract provider that wraps one TracerTestProfile, reports its name and description, and leaves
 * setup creation to subclasses. CompareTo, Equals and GetHashCode all go by the profile's Name, so
 * two providers whose profiles share a name count as equal.
 */
using System;

using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using ServiceType = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ITracerTestDescriptor;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  public abstract class TracerTestProvider : AutoMarshalByRefObject, ServiceType
  {
    private TracerTestProfile profile;

    /// <summary>
    /// Implement to create a <see cref="TracerTestSetup"/> instance.
    /// </summary>
    abstract public TracerTestSetup CreateSetup();

    /// <summary>
    /// Implement to create a <see cref="TracerTestSetup"/> instance.
    /// </summary>
    abstract public TracerTestSetup CreateSetup(String name, Transport.TracerTestSetup package);

    protected TracerTestProvider(TracerTestProfile profile)
    {
      // A null profile throws here, so Name and Description never dereference a null field later.
      Throw.ForNull(profile);
      this.profile = profile;
    }

    #region Service Interface

    public String Name { get { return profile.Name; } }
    public String Description { get { return profile.Description; } }
    public String Tag { get { return null; } }

    ITracerTestProfile ServiceType.Profile { get { return profile; } }
    public TracerTestProfile Profile { get { return profile; } }

    public virtual object Clone() { return this; }
    /// <summary>
    /// A null or non-provider argument leaves x null, and the resulting NullReferenceException is
    /// reported as ArgumentException. String.CompareTo is culture-sensitive.
    /// </summary>
    public int CompareTo(object obj) { try { TracerTestProvider x = obj as TracerTestProvider; return Name.CompareTo(x.Name); } catch (NullReferenceException) { throw new ArgumentException(); } }
    /// <summary>
    /// Any exception from CompareTo, including that ArgumentException, yields false.
    /// </summary>
    public override bool Equals(object obj) { try { return CompareTo(obj) == 0; } catch { return false; } }
    public override int GetHashCode() { return Name.GetHashCode(); }

    #endregion // Service Interface
  }
}
