/*
 * Base for tracer test setups. Run, Evaluate, Flush and the data events do nothing, and tracing is
 * delegated to abstract hooks. A subclass wires CompleteTracing to its tracer, which stores the
 * outcome and pulses WaitForCompletion through a private lock object. The name and description
 * live in a bound TracerTestSetupProfile, which SecureProfile replaces with a new profile when the
 * binding cannot resolve. Import and Export move parameters to and from transport packages, and
 * PackageIO carries the same state as bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

using Agilent.B1500.Analysis.Methods;
using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Nls;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport.ServiceInterface;
using Agilent.B1500.Transport;
using ServiceType = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ITracerTestSetup;

namespace Agilent.B1500.Test.Methods.TracerTest
{
  [Guid("968BF49A-CE12-4c1a-90C6-C806FDFCF100"), FunctionModule(typeof(CodeModule), typeof(DataModule), typeof(PrivateProfile), ModificationControl = false)]
  [XmlRoot("TracerTestSetup", Namespace = "Agilent.B1500.Test.Methods.TracerTest")]
  public abstract class TracerTestSetup : Methods.TestSetup, ServiceType
  {
    private TracerTestSetupProfile.Binding profile;
    /// <summary>
    /// Lock used only by WaitForCompletion and CompleteTracing; copies get their own, so waiters
    /// are never shared between instances.
    /// </summary>
    private readonly Object completion;
    /// <summary>
    /// Outcome of the last completed trace. It is replaced under the completion lock and starts as
    /// ExceptionEventArgs.Empty.
    /// </summary>
    private ExceptionEventArgs exception;

    protected TracerTestSetup(TracerTestSetupProfile profile)
    {
      this.profile = new TracerTestSetupProfile.Binding(profile);
      completion = new Object();
      exception = ExceptionEventArgs.Empty;
    }
    protected TracerTestSetup(TracerTestSetup x) : base(x)
    {
      // The bound profile is cloned so that renaming the copy does not rename the source.
      profile = new TracerTestSetupProfile.Binding(Typesafe.Clone(x.profile.Bound));
      completion = new Object();
      exception = ExceptionEventArgs.Empty;
    }

    /// <summary>
    /// The empty accessors discard every subscriber, so no handler is ever called.
    /// </summary>
    public override event DataEventHandler DataReady { add { } remove { } }
    public override event DataEventHandler DataSealed { add { } remove { } }

    #region Service Interface

    [XmlIgnore]
    Methods.TracerTest.ServiceInterface.ITracerTestSetupProfile ServiceType.Profile { get { return SecureProfile(); } }
    /// <summary>
    /// Gets the profile that includes the <see cref="ITracerTestSetup"/> setup.
    /// </summary>
    [XmlIgnore]
    public TracerTestSetupProfile Profile { get { return SecureProfile(); } }
    public TracerTestSetupProfile.Binding ProfileBinding
    {
      get { return profile; }
      set { profile = Typesafe.ThrowForNotBindable(value); }
    }

    /// <summary>
    /// Save/Restore the tracer test setup with the byte[] data format.
    /// </summary>
    public byte[] PackageIO
    {
      // The getter writes the whole setup to bytes with WritePackageImage. The setter rejects null
      // and reads the bytes back with ReadPackageImage.
      get { using (MemoryStream mem = new MemoryStream()) { WritePackageImage(mem); return mem.ToArray(); } }
      set { using (MemoryStream mem = new MemoryStream(Typesafe.ThrowForNull(value))) { ReadPackageImage(mem); } }
    }

    public override void SetExternalScriptContextQuery(ScriptContextQuery query) { }
    public override void Evaluate(IScriptContext context) { }
    public override void BindOutput(AnalysisSuiteSelector analysisSelector) { }
    public override bool Run() { return false; }
    /// <summary>
    /// Blocks until CompleteTracing pulses the lock, then rethrows the stored outcome. It returns
    /// true when Rethrow completes and false on TracingAbortedException; any other exception
    /// reaches the caller.
    /// </summary>
    public bool WaitForCompletion() { lock (completion) { Monitor.Wait(completion); try { exception.Rethrow(); return true; } catch (TracingAbortedException) { return false; } } }
    public override void Abort() { AbortTracing(); }
    public override void Flush(IScriptContext external) { }

    public override void Restore(AnalysisSuite suite, TestDataStream stream)
    {
      if (stream == null) return;
      // A null stream leaves the tracked data unchanged. Otherwise the stream's data sink is
      // transcribed into a track and handed to the subclass.
      Track(new TraceTranscriber().Transcribe(suite, stream.DataSink));
    }

    public AnalysisSuite QueryTrackedTrace()
    {
      AnalysisSuite suite = new TraceTranscriber().Transcribe(GetScoping(), GetTracked());
      suite.Setup.Title = SecureProfile().Name;
      return suite;
    }

    public override void Import(Transport.TestSetup envelope)
    {
      // The ArgumentException below is a SystemException, so it is wrapped as a
      // PackageImportFailureException carrying the envelope title.
      try
      {
        Transport.TracerTestSetup package = null;
        Typesafe.ThrowForNull(envelope).GetSetup(ref package);
        // GetSetup leaves package null when the envelope holds another kind of setup.
        if (package == null) throw new ArgumentException("Package is not for Tracer Test Setup.");
        // The name is taken from the envelope title before the parameters are read, so a failed
        // read still leaves the new name in place.
        SecureProfile().Name = envelope.Title;
        Read(package.ParameterSet);
      }
      catch (NlsException e) { throw new PackageImportFailureException(envelope.Title, e); }
      catch (System.SystemException e) { throw new PackageImportFailureException(envelope.Title, e); }
    }
    public void Import(System.String name, Transport.TracerTestSetup package)
    {
      try
      {
        // As with envelope import, the name is assigned before Read, so a read failure keeps it.
        SecureProfile().Name = Typesafe.ThrowForNull(name);
        Read(Typesafe.ThrowForNull(package).ParameterSet);
      }
      catch (NlsException e) { throw new PackageImportFailureException(name, e); }
      catch (System.SystemException e) { throw new PackageImportFailureException(name, e); }
    }
    public override void Export(out Transport.TestSetup envelope)
    {
      // The package is built from the test profile's name and the envelope from this setup's own
      // name, so both names travel with the export.
      Transport.TracerTestSetup package = new Transport.TracerTestSetup(SecureProfile().TestProfile.Name);
      Write(package.ParameterSet);
      envelope = new Transport.TestSetup(SecureProfile().Name, package);
    }

    public TraceTracking GetTracking() { return QueryTracking(); }
    public TracerTestSetup SetTracking(TraceTracking tracking) { ApplyTracking(tracking); return this; }
    /// <summary>
    /// The outcome is stored before pulsing, under the same lock, so the woken waiter reads this
    /// call's args.
    /// </summary>
    protected void CompleteTracing(Object sender, ExceptionEventArgs args) { lock (completion) { exception = args; Monitor.Pulse(completion); } }

    #endregion // Service Interface

    #region Inheriting

    protected abstract void AbortTracing();
    protected abstract TracerTestSetupProfile CreateProfile();

    protected abstract void Read(ISetReader reader);
    protected abstract void Write(ISetWriter writer);

    protected abstract IScopeSetting<System.Double, System.Double> GetScoping();
    protected abstract KeyValuePair<TraceTrackKey, ExtendedSample<DataModels.IQualifiedDouble>[][]> GetTracked();
    protected abstract void Track(KeyValuePair<TraceTrackKey, ExtendedSample<DataModels.IQualifiedDouble>[][]> track);
    protected abstract TraceTracking QueryTracking();
    protected abstract void ApplyTracking(TraceTracking tracking);

    #endregion // Inheriting

    protected override TestSetupProfile GetTestSetupProfile() { return SecureProfile(); }

    private TracerTestSetupProfile SecureProfile()
    {
      // A binding that fails to resolve yields a new profile from CreateProfile. That profile is
      // not stored, so each failing call returns a different object.
      try { return profile.Bound; }
      catch { return CreateProfile(); }
    }

    /// <summary>
    /// Intended for binding this named TracerTestSetup object unitarily at XML serialization.
    /// </summary>
    [XmlRoot("Binding", Namespace = "Agilent.B1500.Test.Methods.TracerTest.TracerTestSetup")]
    public new class Binding : Methods.TestSetup.Binding
    {
      public Binding() { }
      public Binding(TracerTestSetup target) : base(target) { }
      protected Binding(TracerTestSetup.Binding x) : base(x) { }

      public new TracerTestSetup Bound { get { return (TracerTestSetup)base.Bound; } }
      public override Methods.TestSetup.Binding Clone() { return new TracerTestSetup.Binding(this); }
    }
  }
}
