/*
 * Turns a setting's state into instrument commands: a subclass fills a list in CollectSetting, and
 * the base writes them all to the control unit (SetUp), returns them all (Collect), or returns
 * only uncached ones (CollectUpdates). All three run under a lock on the setup context, which
 * copies share; the static helpers clip, round, compare and step values and resolve SMUs from the
 * configuration map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;

using Data = Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	public abstract class InstrumentalSetting : Setup, IInstrumentalSetting
	{
		#region InstrumentalSetting interface

		/// <summary>
		/// Returns only how many commands CollectSetting appended: if the list held 2 and 3 were
		/// added, the result is 3.
		/// </summary>
		public int Collect( List<ICommandCache> commands )
		{
			lock( sync )
			{
				int count = Typesafe.ThrowForNull<List<ICommandCache>>( commands ).Count;
				CollectSetting( commands );
				return commands.Count - count;
			}
		}
		public int CollectUpdates( List<ICommandCache> updates )
		{
			lock( sync )
			{
				int count = Typesafe.ThrowForNull<List<ICommandCache>>( updates ).Count;
				List<ICommandCache> commands = new List<ICommandCache>();
				// A fresh list keeps cached commands out of updates; only commands whose Cached is
				// false are appended and counted.
				CollectSetting( commands );

				for( int loop = 0; loop < commands.Count; loop++ )
				{
					ICommandCache command = commands[loop];
					if( !command.Cached ) updates.Add( command );
				}
				return updates.Count - count;
			}
		}

		#endregion InstrumentalSetting interface

		#region Implementation

		internal static IDescriptor CreateDescriptor( string name )
		{
			return new Descriptor( name );
		}
		internal static IDescriptorSet CreateDescriptorSet( params string[] names )
		{
			DescriptorSet set = new DescriptorSet();
			for( int loop = 0; loop < names.Length; loop++ )
			{
				set.Add( new Descriptor( names[loop] ) );
			}

			return set;
		}

		internal static IQualifiedDouble CreateInvalidQualifiedDouble()
		{
			return Data.FullScaleQualifiedDouble.Create( double.NaN, false );
		}

		#endregion Implementation
		// // // // //

		protected readonly object sync;
		protected readonly IControlUnitIO cuio;

		/// <summary>
		/// sync is the context itself, so all settings on one context, copies included, lock the
		/// same monitor.
		/// </summary>
		protected InstrumentalSetting( ISetupContext context ) : base( context ) { sync = context; cuio = context.Cuio; }
		protected InstrumentalSetting( InstrumentalSetting x ) : base( x ) { sync = x.sync; cuio = x.cuio; }

		/// <summary>
		/// sync and cuio are fixed from the construction context, so a new context is refused.
		/// </summary>
		public override void Preset( ISetupContext context )
		{
			throw new NotSupportedException( "Changing reference to ISetupContext is not supported for InstrumentalSetting." );
		}
		public override void SetUp()
		{
			lock( sync ) ApplySetting();
		}

		protected virtual void ApplySetting()
		{
			List<ICommandCache> commands = new List<ICommandCache>();
			CollectSetting( commands );
			IControlUnitIO cuio = Context.Cuio;
			for( int loop = 0; loop < commands.Count; loop++ ) cuio.Write( commands[loop].Cache() );
		}
		protected abstract void CollectSetting( List<ICommandCache> commands );

		// // // // //

		protected SmuDescriptor ResolveSmu( IDescriptor value )
		{
			string name = Typesafe.ThrowForNull<IDescriptor>( value ).Name;
			SmuDescriptorSet set = Context.Configuration.Map.GetSmuDescriptors();
			// Linear search by name; the first match comes back as a clone, and no match raises
			// ArgumentException.
			for( int loop = 0, count = set.Count; loop < count; loop++ )
			{
				SmuDescriptor s = set[loop];
				if( s.Name == name ) return Typesafe.Clone<SmuDescriptor>( s );
			}

			throw new ArgumentException( new StringBuilder( name ).Append( " is not found." ).ToString() );
		}
		protected static Smu SecureSmu( ISetupContext context, ISmuDescriptor unit )
		{
			try
			{
				// Only an ArgumentOutOfRangeException from the map lookup falls back to CreateSmu
				// with the descriptor's qualifier; other exceptions propagate.
				return Typesafe.ThrowForNull<ISetupContext>( context ).Configuration.Map[
					Typesafe.ThrowForNull<ISmuDescriptor>( unit )
				];
			}
			catch( ArgumentOutOfRangeException )
			{
				return CreateSmu( unit.Qualifier );
			}
		}

		protected static QualifiedDouble Qualify( double value, double resolution )
		{
			return new QualifiedDouble( value, int.MaxValue, resolution, new ValidValidityQualifier() );
		}
		/// <summary>
		/// Keeps only the Value of the QualifiedDouble that Qualify would build, so rounding
		/// follows that type's use of resolution.
		/// </summary>
		protected static double Round( double value, double resolution )
		{
			return new QualifiedDouble( value, int.MaxValue, resolution, new ValidValidityQualifier() ).Value;
		}

		protected static double AbsClip( double value, double maximum )
		{
			// The sign of maximum is ignored: AbsClip(7, -5) clips to [-5, 5] and returns 5.
			maximum = Math.Abs( maximum );
			return Clip( value, -maximum, maximum );
		}
		protected static double Clip( double value, double minimum, double maximum )
		{
			// Max runs before Min, so if minimum exceeds maximum the result is maximum: Clip(3, 5,
			// 2) gives 2.
			return Math.Min( Math.Max( value, minimum ), maximum );
		}
		protected static int AbsClip( int value, int maximum )
		{
			maximum = Math.Abs( maximum );
			return Clip( value, -maximum, maximum );
		}
		protected static int Clip( int value, int minimum, int maximum )
		{
			return Math.Min( Math.Max( value, minimum ), maximum );
		}

		protected static double AbsMin( double a, double b )
		{
			return ( Math.Abs( a ) < Math.Abs( b ) ) ? a : b;
		}
		protected static double AbsMax( double a, double b )
		{
			return ( Math.Abs( a ) > Math.Abs( b ) ) ? a : b;
		}

		protected static IQualifiedDouble AbsMin( IQualifiedDouble a, IQualifiedDouble b )
		{
			return ( Math.Abs( a.Value )  < Math.Abs( b.Value ) ) ? a : b;
		}
		protected static IQualifiedDouble AbsMax( IQualifiedDouble a, IQualifiedDouble b )
		{
			return ( Math.Abs( a.Value )  > Math.Abs( b.Value ) ) ? a : b;
		}

		protected static void Map( double absMax, ref double dstMin, ref double dstMax )
		{
			DirectionalSegmentMapping.Map( absMax, ref dstMin, ref dstMax );
		}
		protected static void Map( double srcMin, double srcMax, ref double dstMin, ref double dstMax )
		{
			DirectionalSegmentMapping.Map( srcMin, srcMax, ref dstMin, ref dstMax );
		}

		protected static double GetLinearStep( double start, double stop, int nos )
		{
			// Gap between nos evenly spaced points including both ends: 0 to 1 with 5 points gives
			// 0.25; nos of 1 or less gives 0.
			return ( nos <= 1 ) ? 0 : ( stop - start ) / ( nos - 1 );
		}
		protected static void Fallback( object sender, EventArgs args )
		{
		}
	}
}
