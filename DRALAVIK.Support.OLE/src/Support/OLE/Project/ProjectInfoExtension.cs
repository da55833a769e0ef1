using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace DRALAVIK.Support.OLE.Project {

  /// <summary>
  /// Conversions between a ProjectConfiguration and its xml representation.
  /// </summary>
  public static class ProjectInfoExtension {
    /// <summary>
    /// Transforms the given data structure to an xml string.
    /// </summary>
    /// <remarks>"Data" is a ProjectConfiguration.</remarks>
    /// <param name="data"></param>
    /// <returns></returns>
    public static string ToXml(this ProjectConfiguration data) {
      // Building an XmlSerializer for a single type each time is accepted at every call.
      var ser = new XmlSerializer(typeof(ProjectConfiguration));

      // Without the UTF-8 override, StringWriter reports UTF-16 and the XML declaration would say
      // utf-16.
      using (var wrt = new StringWriterUtf8()) {
        ser.Serialize(wrt, data);
        // Returns the whole document, including its declaration.
        return wrt.ToString();
      }
    }

    /// <summary>
    /// Transforms an xml string to a ProjectConfiguration structure.
    /// </summary>
    /// <param name="xml"></param>
    /// <returns></returns>
    public static ProjectConfiguration ToProjectConfiguration(this string xml) {
      // Mirrors ToXml, so both must use the same root type.
      var ser = new XmlSerializer(typeof(ProjectConfiguration));

      // Null input becomes an empty stream, so Deserialize throws InvalidOperationException rather
      // than NullReferenceException.
      using (var stream = xml.ToStream()) {
        var rtn = ser.Deserialize(stream);

        // A root of any other type yields null instead of an exception.
        return rtn is null ? null : rtn as ProjectConfiguration;
      }
    }

    /// <summary>
    /// Not called in this file.
    /// </summary>
    private static Stream CreateStream(this string s) {
      var stream = new MemoryStream();
      var writer = new StreamWriter(stream);

      writer.Write(s);
      writer.Flush();

      stream.Position = 0;
      return stream;
    }

    /// <summary>
    /// Encodes with UTF-8 to match the declaration that ToXml writes.
    /// </summary>
    private static Stream ToStream(this string str, Encoding enc = null) {
      enc = enc ?? Encoding.UTF8;
      return new MemoryStream(enc.GetBytes(str ?? string.Empty));
    }

    /// <summary>
    /// StringWriter stores UTF-16 internally; this only changes the encoding it reports.
    /// </summary>
    private class StringWriterUtf8 : StringWriter {
      public override Encoding Encoding => Encoding.UTF8;
    }
  }
}
