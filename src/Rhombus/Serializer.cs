using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
///  Binary Serialize based Serializer with Type check.
/// </summary>
namespace Rhombus
{
    /// <summary>
    /// Turns save objects into bytes and back with BinaryFormatter. Both methods return null on any
    /// failure instead of throwing.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Load serialized object to T type. Returns null when the data can not be read as T.
        /// </summary>
        /// <param name="data">save data. generally read from file</param>
        public static T Load<T>(byte[] data) where T : class
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(data, 0, data.Length))
                {
                    // The stream already wraps data, so this copies the bytes onto themselves and
                    // leaves the position at the end. The next line rewinds it.
                    stream.Write(data, 0, data.Length);
                    stream.Position = 0;
                    object returndata = new BinaryFormatter { Binder = new SaveTypesBinder() }.Deserialize(stream);
                    // Data that deserializes to a different save type gives null here, as does
                    // null or malformed input or a type the binder rejects.
                    return returndata as T;
                }
            }
            catch
            {
                return null;
            }
        }

        public static byte[] Save<T>(T data) where T : class
        {
            try
            {
                MemoryStream stream = new MemoryStream();
                using (stream)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, data);
                }

                // MemoryStream.ToArray still returns the contents after the stream is disposed, so
                // the bytes are read outside the using block.
                return stream.ToArray();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Binds only the types that the saves hold, so that data altered outside the game makes
        /// no other type.
        /// </summary>
        private class SaveTypesBinder : SerializationBinder
        {
            private static readonly Type[] saveTypes = { typeof(SaveGame), typeof(savePawn), typeof(List<savePawn>),
                typeof(SaveProgressCloud), typeof(List<string>), typeof(PlayerShield) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for a name it cannot resolve. IndexOf then gives -1,
                // so unresolved names are rejected like foreign ones.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (Array.IndexOf(saveTypes, type) < 0)
                    throw new SerializationException("Not a save type: " + typeName);
                return type;
            }
        }
    }

}
