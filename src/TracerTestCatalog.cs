/*
 * Catalog over a fixed array of test providers, each exposed by index as a descriptor. ImportSetup
 * unpacks the envelope's tracer package and offers it to each provider in array order. The first
 * non-null setup wins and has its profile named after the envelope title. The result is null when
 * the envelope holds no package or no provider accepts it. NlsException and SystemException raised
 * along the way are rewrapped with the envelope title.
 */
using System;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Nls;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using Agilent.B1500.Transport.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public abstract class TracerTestCatalog : AutoMarshalByRefObject, ITracerTestCatalog
    {
        private TracerTestProvider[] providers;


        protected TracerTestCatalog(TracerTestProvider[] providers)
        {
            Verify.NotNull(providers);
            // The array is stored as given, not copied.
            this.providers = providers;
        }


        int ITracerTestCatalog.Count
        {
            get { return this.providers.Length; }
        }

        ITracerTestDescriptor ITracerTestCatalog.this[int index]
        {
            // An index outside 0..Count-1 throws IndexOutOfRangeException from the array access.
            get { return this.providers[index]; }
        }

        public int IndexOf(ITracerTestDescriptor item)
        {
            // Matches by Equals and returns -1 when the item is absent.
            return Array.IndexOf(this.providers, item);
        }

        public TracerTestProvider this[int index]
        {
            get { return this.providers[index]; }
        }


        public TracerTestSetup ImportSetup(Transport.TestSetup envelope)
        {
            Throw.ForNull(envelope);
            try
            {
                Agilent.B1500.Transport.TracerTestSetup package = null;
                envelope.GetSetup(ref package);
                // No tracer package in the envelope is not an error, and gives null.
                if (package == null)
                    return null;
                for (int i = 0; i < this.providers.Length; i++)
                {
                    TracerTestSetup setup = providers[i].CreateSetup(envelope.Title, package);
                    if (setup != null)
                    {
                        // The profile name is overwritten with the envelope title, whatever the
                        // provider set.
                        setup.Profile.Name = envelope.Title;
                        return setup;
                    }
                }
                return null;
            }
            catch (NlsException failure)
            {
                throw new PackageImportFailureException(envelope.Title, failure);
            }
            catch (SystemException failure)
            {
                throw new PackageImportFailureException(envelope.Title, failure);
            }
        }
    }
}
