/*
 * Supplies I/V trace setups for an IvTracerTestProfile, either new on the global instrument
 * context or rebuilt from a transport package.
 */
using System;

using Agilent.B1500.Library;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  public class IvTracerTestProvider : TracerTestProvider
  {
    public IvTracerTestProvider() : base(new IvTracerTestProfile()){}

    public override object Clone() { return this; }
    public override TracerTestSetup CreateSetup() { return new IvTracerTestSetup(Instrumentation.Models.AgB1500A.Primitives.Setup.GlobalContext); }
    public override TracerTestSetup CreateSetup(String name, Transport.TracerTestSetup package)
    {
      // A null package throws here, but a package naming a different profile yields null instead
      // of an exception.
      if (Typesafe.ThrowForNull(package).Name != Agilent.B1500.Test.Methods.TracerTest.IvTracerTestProfile.Name)
        return null; // The package is not for this provider.
      // The parameterless constructor builds the setup, then Import sets its name and reads the
      // package's parameter set.
      IvTracerTestSetup setup = new IvTracerTestSetup();
      setup.Import(name, package);
      return setup;
    }
  }
}
