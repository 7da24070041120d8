/*
 * Wraps XmlSerializer behind one shared instance to write objects to files and to read them from
 * files or streams. Serializer failures turn into a false result or a null object.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;

namespace VELDATIX.InputControls
{
    public class Serializer
    {
        private static Serializer _instance = new Serializer();

        public static Serializer Instance { get { return _instance; } }

        private Serializer() { }

        public bool Save(String fileName, Object source)
        {
            bool ok = false;
            // FileMode.Create truncates an existing file before serializing, so a failed save
            // returns false and leaves the file emptied or partly written.
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {

                try
                {
                    XmlSerializer xs = new XmlSerializer(source.GetType());
                    xs.Serialize(fs, source);
                    ok = true;
                }
                catch
                {
                    ok = false;
                }

            }

            return ok;
        }

        public object Load(String fileName, Type targetType)
        {
            object o = null;
            // Opening the file sits outside the try, so a missing or locked file throws to the
            // caller. Only deserialization errors are shown in a message box and give null.
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(targetType);
                    o = xs.Deserialize(fs);
                }
                catch (Exception e)
                {
                   MessageBox.Show(e.Message);
                }

            }

            return o;

        }
        /// <summary>
        /// The stream is read without being disposed, so the caller keeps ownership of it.
        /// </summary>
        public object Load(Stream stream, Type targetType)
        {
            object o = null
            ;
            try
            {
                XmlSerializer xs = new XmlSerializer(targetType);
                o = xs.Deserialize(stream);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }


            return o;

        }

    }
}
