/*
 * Declares the named entry tree used to transfer tracer settings. The abstract root always carries
 * a Scope entry. Under Scope, the X and Y data each have an Identifier and a Unit, and the X and Y
 * axes each have a Scale and a Range running from InitialPoint to TerminalPoint. AutoRanging is a
 * single value. The strings passed to each constructor are the entry ids.
 */
using System;

using Agilent.B1500.Library;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  public abstract class TracerSettingXferEntry : XferEntry
  {
    public readonly ScopeEntry Scope;

    /// <summary>
    /// Subclasses pass their own id, and Scope is built here so that every derived entry has it.
    /// </summary>
    protected TracerSettingXferEntry(String id) : base(id) { Scope = new ScopeEntry("Scope"); }

    public sealed class ScopeEntry : XferEntry
    {
      public readonly DataEntry XData, YData;
      public readonly AxisEntry XAxis, YAxis;
      public readonly UnitaryXferEntry AutoRanging;

      public ScopeEntry(String id) : base(id)
      {
        XData = new DataEntry("XData"); YData = new DataEntry("YData");
        XAxis = new AxisEntry("XAxis"); YAxis = new AxisEntry("YAxis");
        AutoRanging = new UnitaryXferEntry("AutoRanging");
      }
    }

    public sealed class DataEntry : XferEntry
    {
      public readonly UnitaryXferEntry Identifier;
      public readonly UnitaryXferEntry Unit;

      public DataEntry(String id) : base(id) { Identifier = new UnitaryXferEntry("Identifier"); Unit = new UnitaryXferEntry("Unit"); }
    }

    public sealed class AxisEntry : XferEntry
    {
      public readonly UnitaryXferEntry Scale;
      public readonly DirectionalSegmentEntry Range;

      public AxisEntry(String id) : base(id) { Scale = new UnitaryXferEntry("Scale"); Range = new DirectionalSegmentEntry("Range"); }
    }

    public sealed class DirectionalSegmentEntry : XferEntry
    {
      public readonly UnitaryXferEntry InitialPoint, TerminalPoint;

      public DirectionalSegmentEntry(String id) : base(id) { InitialPoint = new UnitaryXferEntry("InitialPoint"); TerminalPoint = new UnitaryXferEntry("TerminalPoint"); }
    }

    /// <summary>
    /// Nested here for derived entries to use; the Scope tree itself does not include it.
    /// </summary>
    public sealed class ChannelUnitOptionEntry : XferEntry
    {
      public readonly UnitaryXferEntry Order;
      public readonly UnitaryXferEntry Models;

      public ChannelUnitOptionEntry(String id) : base(id) { Order = new UnitaryXferEntry("Order"); Models = new UnitaryXferEntry("Models"); }
    }
  }
}
