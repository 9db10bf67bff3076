/*
 * Current-bias SMU channel setting built on SmuVIDirectSamplerFactory. One decoder overload
 * decodes both voltage and current; the other decodes only voltage and generates the current data
 * from the source value, using a range predicate that the subclass supplies.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public abstract class SmuIBiasChannelSetting : SmuBiasChannelSetting
    {
        #region Constructors

        protected SmuIBiasChannelSetting(ISetupContext context, Smu smu) : base(context, smu, new SmuVIDirectSamplerFactory()) { }

        protected SmuIBiasChannelSetting(SmuIBiasChannelSetting x) : base(x) { }

        #endregion

        #region Methods

        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum)
        {
            return new ChannelDataDecoder[] { CreateVmDataDecoder(vDatum), CreateImDataDecoder(iDatum) };
        }

        /// <summary>
        /// Here the current is not decoded; the generator returned through source rebuilds it from
        /// the source value.
        /// </summary>
        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source)
        {
            source = CreateIsDataGenerator(iDatum);

            return new ChannelDataDecoder[] { CreateVmDataDecoder(vDatum) };
        }

        private ChannelDataGenerator CreateIsDataGenerator(DatumDescriptor iDatum)
        {
            return new SmuIBiasDataGenerator(iDatum, Traits, CreateRangePredicate(), GetSource().Value);
        }

        /// <summary>
        /// Range rule passed to the current generator.
        /// </summary>
        protected abstract ISmuIsRangePredicate CreateRangePredicate();

        #endregion
    }
}
