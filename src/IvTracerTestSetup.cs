/*
 * Binds the generic tracer test setup to an IvTracer and forwards each abstract hook of
 * TracerTestSetup to the one tracer each instance holds. The hooks are abort, read, write, scoping
 * and tracking. Every constructor subscribes CompleteTracing to the tracer's Completed event, and
 * that handler is what wakes the base class's WaitForCompletion. Cloning builds a new instance
 * with its own tracer, then copies state by writing a package image of the source and reading it
 * into the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using ServiceType = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.IIvTracerTestSetup;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  [Guid("7013870C-57F9-47c8-B4E8-65B71001D232"), FunctionModule(typeof(CodeModule), typeof(DataModule), typeof(PrivateProfile), ModificationControl = false)]
  [XmlRoot("IvTracerTestSetup", Namespace = "Agilent.B1500.Test.Methods.TracerTest")]
  public class IvTracerTestSetup : TracerTestSetup, ServiceType
  {
    /// <summary>
    /// Readonly, so the tracer is created once per instance; both Tracer properties return this
    /// same object.
    /// </summary>
    private readonly IvTracer tracer;

    public IvTracerTestSetup() : base(new IvTracerTestSetupProfile())
    {
      tracer = new IvTracer(Setup.GlobalContext);
      tracer.Completed += CompleteTracing;
    }
    public IvTracerTestSetup(ITracerTestOptions options) : base(new IvTracerTestSetupProfile())
    {
      tracer = new IvTracer(Setup.GlobalContext, options);
      tracer.Completed += CompleteTracing;
    }
    public IvTracerTestSetup(ISetupContext context) : base(new IvTracerTestSetupProfile())
    {
      tracer = new IvTracer(Typesafe.ThrowForNull(context));
      tracer.Completed += CompleteTracing;
    }
    public IvTracerTestSetup(ISetupContext context, TraceTracking tracking) : base(new IvTracerTestSetupProfile())
    {
      tracer = new IvTracer(Typesafe.ThrowForNull(context));
      tracer.SetTracking(tracking);
      tracer.Completed += CompleteTracing;
    }
    /// <summary>
    /// The base copy constructor copies only the profile, and the new tracer gets neither the
    /// source's options nor its tracking. Clone fills in the rest from the package image
    /// afterwards.
    /// </summary>
    private IvTracerTestSetup(IvTracerTestSetup x) : base(x)
    {
      tracer = new IvTracer(Setup.GlobalContext);
      tracer.Completed += CompleteTracing;
    }

    [XmlIgnore]
    IIvTracer<System.Double, System.Double> ServiceType.Tracer { get { return tracer; } }

    /// <summary>
    /// Gets the tracer of the IV trace setup object.
    /// </summary>
    [XmlIgnore]
    public IvTracer Tracer { get { return tracer; } }

    public override object Clone() { return Clone(this); }

    protected override void AbortTracing() { tracer.Abort(); }
    protected override TracerTestSetupProfile CreateProfile() { return new IvTracerTestSetupProfile(); }
    protected override void Read(Transport.ISetReader reader) { tracer.Read(reader); }
    protected override void Write(Transport.ISetWriter writer) { tracer.Write(writer); }
    /// <summary>
    /// ScopeSetting is read through the tracer's ITracer&lt;double, double&gt; interface view.
    /// </summary>
    protected override IScopeSetting<System.Double, System.Double> GetScoping() { ITracer<double, double> x = tracer; return x.ScopeSetting; }
    protected override KeyValuePair<TraceTrackKey, ExtendedSample<DataModels.IQualifiedDouble>[][]> GetTracked()
    {
      ITraceTracker x = Typesafe.Cast<ITracer<double, double>>(tracer).Tracker;
      // Only the first tracked entry is returned. When Count is 0, the result is
      // TraceTrackKey.Empty with a zero-length array of sample rows.
      return x.Count > 0 ? x.RecallAt(0) : CreateEmptyTrack();
    }
    protected override void Track(KeyValuePair<TraceTrackKey, ExtendedSample<DataModels.IQualifiedDouble>[][]> track) { tracer.Track(track); }
    protected override TraceTracking QueryTracking() { return tracer.GetTracking(); }
    protected override void ApplyTracking(TraceTracking tracking) { tracer.SetTracking(tracking); }

    private static IvTracerTestSetup Clone(IvTracerTestSetup x)
    {
      IvTracerTestSetup result = new IvTracerTestSetup(x);
      using (MemoryStream image = new MemoryStream())
      {
        x.WritePackageImage(image);
        // Writing leaves the stream at its end, so it must be rewound before the copy reads the
        // same bytes back.
        image.Position = 0;
        result.ReadPackageImage(image);
      }
      return result;
    }
    private static KeyValuePair<TraceTrackKey, ExtendedSample<DataModels.IQualifiedDouble>[][]> CreateEmptyTrack()
    {
      return new KeyValuePair<TraceTrackKey, ExtendedSample<DataModels.IQualifiedDouble>[][]>(TraceTrackKey.Empty, new ExtendedSample<DataModels.IQualifiedDouble>[0][]);
    }
  }
}
