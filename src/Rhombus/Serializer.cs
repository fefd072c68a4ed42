using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
///  Binary Serialize based Serializer with Type check.
/// </summary>
namespace Rhombus
{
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
                    stream.Write(data, 0, data.Length);
                    stream.Position = 0;
                    object returndata = new BinaryFormatter().Deserialize(stream);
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

                return stream.ToArray();
            }
            catch
            {
                return null;
            }
        }
    }

}
