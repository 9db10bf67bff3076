/*
 * Base for entries identified by a string id, which must not be null and is what ToString returns.
 */
using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  public abstract class XferEntry
  {
    private readonly String id;
    protected XferEntry(String id) { this.id = Typesafe.ThrowForNull(id); }
    public override String ToString() { return id; }
  }
}
