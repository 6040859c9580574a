// The game's protobuf serializer for the Protocol messages (MsgGameData, MsgUser), over protobuf-net's
// runtime type model.
using System;
using System.IO;
using ProtoBuf.Meta;

namespace Protocol
{
	public class Serializer
	{
		public object Deserialize(Stream source, object value, Type type)
		{
			return RuntimeTypeModel.Default.Deserialize(source, value, type);
		}

		public void Serialize(Stream dest, object value)
		{
			RuntimeTypeModel.Default.Serialize(dest, value);
		}
	}
}
