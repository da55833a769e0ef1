using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
#if AUTOCAD
using DRALAVIK.AutoCAD.Painter;
#else
using Bricscad.ApplicationServices;
using DRALAVIK.BricsCAD.Painter;
#endif
using DRALAVIK.Products.Views;

namespace DRALAVIK.Plugin.Utilities
{
    /// <summary>
    /// Carries the command parameter through to the handlers.
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        private readonly object parameter;

        public CommandEventArgs(object parameter)
        {
            this.parameter = parameter;
        }

        public object Parameter => parameter;
    }

    public static class Extensions
    {
        /// <summary>
        /// The mapping is one-to-one. A value outside the listed members throws instead of falling
        /// back to a default.
        /// </summary>
        public static Flat2D.Projection ToFlat2D(this Products.Views.Projection2D p)
        {
            switch (p)
            {
                case Products.Views.Projection2D.Front:
                    return (Flat2D.Projection.Front);
                case Products.Views.Projection2D.Rear:
                    return (Flat2D.Projection.Back);
                case Products.Views.Projection2D.Left:
                    return (Flat2D.Projection.Left);
                case Products.Views.Projection2D.Right:
                    return (Flat2D.Projection.Right);
                case Products.Views.Projection2D.Top:
                    return (Flat2D.Projection.Up);
                case Products.Views.Projection2D.Bottom:
                    return (Flat2D.Projection.Down);
                default:
                    {
                        throw (new Exception($"invalid 2D projection {p}"));
                    }
            }
        }

        public static Stream ToStream(this string str, Encoding enc = null)
        {
            if (enc == null)
                enc = Encoding.UTF8;
            // A null string gives an empty stream. Without an encoding argument, UTF-8 is used.
            return new MemoryStream(enc.GetBytes(str ?? ""));
        }

        public static T XmlToObject<T>(this string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (var stream = Extensions.ToStream(xml))
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                object obj = serializer.Deserialize(reader);
                return (obj == null ? default(T) : (T)obj);
            }
        }

        /// <summary>
        /// serialisiert eine klasse nach XML utf-8
        /// </summary>
        /// <typeparam name="T">type of the data</typeparam>
        /// <param name="data">a data</param>
        /// <returns>xml utf8</returns>
        public static string ObjectToXml<T>(this T data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // A plain StringWriter reports UTF-16, and XmlSerializer writes that into the XML
            // declaration. Overriding Encoding makes the declaration say utf-8.
            StringWriter writerUTF8 = new StringWriterUtf8();
            serializer.Serialize(writerUTF8, data);
            return (writerUTF8.ToString());
        }

        private class StringWriterUtf8 : StringWriter
        {
            public override Encoding Encoding 
            {
                get { return Encoding.UTF8; } 
            }
        }

    }
}
