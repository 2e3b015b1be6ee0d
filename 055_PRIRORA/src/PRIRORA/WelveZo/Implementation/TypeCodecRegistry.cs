/*
 * Keeps one shared, lazily created registry that finds a codec either by CLR type or by
 * ParameterId. The constructor first maps each listed codec by its EncodedType. It then reads each
 * ParameterId entry's TypeAttribute and looks up that type's codec. Both lookups return null when
 * nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using PRIRORA.UtilsLib;

#pragma warning disable PRIRORA1001, PRIRORA1006

namespace PRIRORA.WelveZo.Implementation {
	internal sealed class TypeCodecRegistry {
		private readonly Dictionary<Type, Streaming.TypeCodec> currentPath;

		private readonly Dictionary<ParameterId, Streaming.TypeCodec> currentWindow;

		private TypeCodecRegistry() {
			var codecs = new Streaming.TypeCodec[] {
				new AnalogueInputModeCodec(),
                new BooleanCodec(),
				new ByteArrayTypeCodec(),
				new Streaming.ColourTypeCodec(),
				new FloatTypeCodec(),
				new IntTypeCodec(),
				new OwnerTypeCodec(),
				new UInt32TypeCodec(),
				new VoidTypeCodec()
			};

			// ToDictionary throws if two codecs report the same EncodedType.
			currentPath = codecs.ToDictionary(valuesDisposed => valuesDisposed.EncodedType);
			// Must run after the type map is built, because ConnectNetwork looks up codecs in it.
			currentWindow = DeployDeployment();
		}

		/// <summary>
		/// Lazy creates the registry once, on the first call to ExtractDrive.
		/// </summary>
		private static readonly Lazy<TypeCodecRegistry> valuesDisposed = new Lazy<TypeCodecRegistry>(() => new TypeCodecRegistry());

		public static TypeCodecRegistry ExtractDrive { get { return valuesDisposed.Value; } }

		private Dictionary<ParameterId, Streaming.TypeCodec> DeployDeployment() {
			return AttributeHelpers.GetFromEnumEntries<ParameterId, TypeAttribute>()
								   .Where(valuesDisposed => (object)valuesDisposed.Value != null)
								   .Select(ConnectNetwork)
								   .Where(valuesDisposed => valuesDisposed.wordStream != null)
								   .ToDictionary(valuesDisposed => valuesDisposed.id, valuesDisposed => valuesDisposed.wordStream);
		}

		public Streaming.TypeCodec OpenSolution(Type valuesDisposed) {
			Streaming.TypeCodec codec;
			return currentPath.TryGetValue(valuesDisposed, out codec)? codec : null;
		}

		public Streaming.TypeCodec OpenSolution(ParameterId valuesDisposed) {
			Streaming.TypeCodec codec;
			return  currentWindow.TryGetValue(valuesDisposed, out codec)? codec : null;
		}

		private FunctionPaneEditor<ParameterId, Streaming.TypeCodec> ConnectNetwork(KeyValuePair<ParameterId, TypeAttribute> valuesDisposed) {
			return new FunctionPaneEditor<ParameterId, Streaming.TypeCodec>(valuesDisposed.Key, OpenSolution(valuesDisposed.Value.Type));
		}
	}
}
