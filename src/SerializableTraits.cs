/*
 * Exposes a byte array as a function module, and RecallSingleton returns the default module
 * instance for this type, or a fresh one when none is found.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using Agilent.B1500.Library;
using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Analysis.Methods.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
	[Guid("ED44E739-B4BC-49f0-9F3E-99D783DA02A9")]
	[XmlRootAttribute("SerializableTraits", Namespace = "Agilent.B1500.Test.Methods.TracerTest")]
	[FunctionModuleAttribute(typeof(TracerTest.CodeModule), typeof(TracerTest.DataModule), typeof(PrivateProfile), ModificationControl = false)]
	public class SerializableTraits : FunctionModule
	{
		public SerializableTraits()
		{
			graphicTraits = null;
		}
		
		public byte[] GraphicTraits
		{
			get { return graphicTraits; }
			// Stores the caller's array reference as is, so later edits to that array show through
			// this property.
			set	{ graphicTraits = value; }
		}

		/// <summary>
		/// Hides the base RecallSingleton; only ModuleNotFoundException is caught, so other
		/// failures propagate to the caller.
		/// </summary>
		public new static SerializableTraits RecallSingleton()
		{
			try
			{
				return (SerializableTraits)CreateDefaultModuleInstance(typeof(SerializableTraits));
			}
			catch( ModuleNotFoundException )
			{
				// The fallback's GraphicTraits is null, so callers must handle null.
				return new SerializableTraits();
			}
		}

		private byte[] graphicTraits;
	}
}
