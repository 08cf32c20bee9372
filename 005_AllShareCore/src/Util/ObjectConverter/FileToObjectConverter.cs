/*
 * Writes objects to files and reads them back with BinaryFormatter. Any exception is logged and
 * turned into null or false instead of being thrown, and Dispose has nothing to release.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using Common.Util;

namespace AllShareCore.Util.ObjectConverter
{
    public class FileToObjectConverter : IObjectConverter
    {
        public void Dispose()
        {
        }

        /// <summary>
        /// Reads the whole file into a byte array, closes the file, then deserializes from memory;
        /// a missing or unreadable file gives null.
        /// </summary>
        public object FileToObject(string _FileName)
        {
            try
            {
                FileStream fReader = new FileStream(_FileName, FileMode.Open, FileAccess.Read); ;
                BinaryReader memReader = new BinaryReader(fReader);
                long fileSize = new FileInfo(_FileName).Length;
                // The file length is cast to int, because ReadBytes takes an int count.
                byte[] memData = memReader.ReadBytes((int)fileSize);
                fReader.Close();
                fReader.Dispose();
                fReader = null;
                memReader.Close();
                MemoryStream mem = new MemoryStream(memData);
                BinaryFormatter binForm = new BinaryFormatter();
                // The position is reset to 0 so deserialization starts at the first byte.
                mem.Position = 0;
                return binForm.Deserialize(mem);
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Serializes fully into memory before opening the file, so a serialization failure never
        /// creates or truncates the target.
        /// </summary>
        public bool ObjectToFile(object _Object, string _FileName)
        {
            try
            {
                MemoryStream mem = new MemoryStream();
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(mem, _Object);
                byte[] mobject = mem.ToArray();
                // FileMode.Create overwrites any existing file with the new bytes.
                FileStream fs = new FileStream(_FileName, FileMode.Create, FileAccess.Write);
                fs.Write(mobject.ToArray(), 0, mobject.Length);

                fs.Close();
                mem.Close();
                mem.Dispose();
                mem = null;
                mobject = null;
                return true;
            }
            catch (Exception e)
            {
                AllShareLogger.OutputDebugString(e.Message);
            }
            return false;
        }
    }
}
