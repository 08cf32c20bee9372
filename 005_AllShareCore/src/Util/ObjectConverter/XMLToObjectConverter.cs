/*
 * Reads and writes objects as XML files through XmlSerializer, reporting failure as null or false
 * instead of throwing.
 */
using System;
using System.Xml.Serialization;

using System.IO;

namespace AllShareCore.Util.ObjectConverter 
{
    /// <summary>
    /// Name  : XMLToObjectConverter
    /// Explain : XML파일을 Object로 Serialze및 Deserialize한다.
    ///           Interface를 사용하여 다른 Data Type에도 적용할수 있도록 한다.
    /// </summary>
    public class XMLToObjectConverter : IObjectConverter, IDisposable
    {
        #region IObjectConverter 멤버

        public object FileToObject(string _FileName)
        {
            try
            {
                // The serializer is built for System.Object, so only content that serializes as a
                // plain object can come back; any exception is printed and null is returned.
                XmlSerializer serializer = new XmlSerializer(typeof(object));
                TextReader textReader = new StreamReader(_FileName);

                object obj = serializer.Deserialize(textReader);
                textReader.Close();
                return obj;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return null;
            }
        }

        public bool ObjectToFile(object player, string _FileName)
        {
            try
            {
                // Using the runtime type writes the object's own public members; a null object
                // falls back to System.Object.
                XmlSerializer serializer = new XmlSerializer(player != null ? player.GetType() : typeof(object));
                // StreamWriter creates the file or overwrites an existing one, and any failure
                // here or in Serialize returns false.
                TextWriter textWriter = new StreamWriter(_FileName);
                serializer.Serialize(textWriter, player);
                textWriter.Close();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        #endregion

        #region IDisposable 멤버

        /// <summary>
        /// Nothing is held between calls, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

    }
}
