/*
 * Serializes support input parameters to XML and drives the LICAD 13.0 server through one COM
 * method, Execute. Execute receives the interface version, the name of the running wrapper method,
 * a key and an XML payload. GenerateSupport routes to CreateSupport when the input has no drawing
 * number and to ModifySupport otherwise; both parse a returned L3D-X string into a support and
 * wrap it. DeleteSupport calls Execute only when the server reports version 13.0 or above, and
 * maps the textual result code to success or a LicadException.
 */
using DRALAVIK.LICAD.COM.Interop.Interfaces;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.L3DX;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using DRALAVIK.LICAD.COM.Interop.Classes.Converters;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.LICAD.COM.Interop.Classes
{
    public static class InputParametersExtension
    {
        /// <summary>
        /// StringWriter reports UTF-16 by default; overriding Encoding makes an XML declaration
        /// written through it name UTF-8.
        /// </summary>
        public sealed class Utf8StringWriter : StringWriter
        {
            public override System.Text.Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }
        }
        public static void ToXml(this InputParameters input, string filename)
        {
            // Overwrites any existing file and writes UTF-8.
            using (System.IO.TextWriter t = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8))
            {
                input.ToXml(t);
            }
        }
        public static string ToXml(this InputParameters input, bool AsUtf8=false)
        {
            // AsUtf8 only changes the encoding named in the declaration; the result is a .NET
            // string either way.
            using (System.IO.TextWriter t = AsUtf8 ? new Utf8StringWriter():new StringWriter())
            {
                return input.ToXml(t);
            }
        }
        private static string ToXml(this InputParameters input, System.IO.TextWriter textWriter)
        {
            // The input is first converted to the serializable
            // DRALAVIK.Support.Serialization.InputParameters type, then written with indentation
            // and an XML declaration.
            XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(DRALAVIK.Support.Serialization.InputParameters));

            System.IO.TextWriter writer = textWriter;
            using (var xmlWriter = System.Xml.XmlWriter.Create(writer, new System.Xml.XmlWriterSettings { Indent = true, OmitXmlDeclaration = false }))
            {
                var inputSerialized = new DRALAVIK.Support.Serialization.InputParameters(input);
                serializer.Serialize(xmlWriter, inputSerialized);

                return textWriter.ToString();
            }
        }
    }
    public class OleLicadV13_0 : OleLicad
    {
        #region ctor
        public OleLicadV13_0(string OleName) : base(OleName) { }
        #endregion

        #region LICAD version definition
        protected override string Set_LicadVersion()=>"V 13_0";
        #endregion

        public override IOleSupport GenerateSupport(InputParameters input)
        {
            // A null input has no drawing number either, so it goes to CreateSupport.
            if (string.IsNullOrEmpty(input?.LicadDrwNo)) return CreateSupport(input);
            else return ModifySupport(input);
        }

        public IOleSupport CreateSupport(InputParameters input)
        {
            //methoden name bestimmen
            string methodName = MethodBase.GetCurrentMethod()?.Name ?? string.Empty;
            //parameter aufbereiten
            string hangerMarkNo = input?.HangerMarkNo ?? "";
            // A null input yields an empty hanger mark and an empty payload instead of throwing.
            string supportDataXml = input?.ToXml() ?? "";
            //methode aufrufen
            object[] parameters = new object[] { InterfaceVersion, methodName, hangerMarkNo, supportDataXml };
            // The method name sent is "CreateSupport"; with RaiseException true, server errors
            // surface as an Exception carrying the COM message rather than as null.
            object ret = CallMethod(MethodeName: "Execute", MethodParameters: parameters, RaiseException: true);
            //Rueckgabewert interpretieren und RQ-Objekt aus L3D-X erzeugen
            if (ret != null && ret.GetType() == typeof(string))
            {
                // Only a string result gets here, and anything else returns null; a null parse
                // result is still wrapped, as SupportX around a null support.
                string xmlData = (string)ret;
                LICADDATA licadData = (LICADDATA)LICADDATA.FromL3dXcontent(xmlData);
                ISupport support = licadData?.ToISupport();
                IOleSupport oleSupport = new SupportX(support);
                return oleSupport;
            }
            else return null;
        }
        public IOleSupport ModifySupport(InputParameters input)
        {
            //pruefen parameter
            if (input == null) throw new ArgumentNullException(nameof(input));
            // Unlike CreateSupport, which keys by hanger mark, this sends the drawing number as
            // key and "ModifySupport" as the method name.
            if (string.IsNullOrEmpty(input.LicadDrwNo)) throw new ArgumentNullException(nameof(InputParameters.LicadDrwNo));

            object ret = CallMethod(MethodeName: "Execute", MethodParameters: new object[] { InterfaceVersion, MethodBase.GetCurrentMethod()?.Name ?? string.Empty, input.LicadDrwNo, input.ToXml() }, RaiseException: true);

            if (ret != null && ret.GetType() == typeof(string))
            {
                string xmlData = (string)ret;
                LICADDATA licadData = (LICADDATA)LICADDATA.FromL3dXcontent(xmlData);
                ISupport support = licadData?.ToISupport();
                IOleSupport oleSupport = new SupportX(support);
                return oleSupport;
            }
            else return null;
        }

        public override void DeleteSupport(string HangerMarkNo, object LicadDrwNo)
        {
            // LicadDrwNo must be a string; any other type throws InvalidCastException. Without a
            // drawing number the support is keyed by its hanger mark.
            string key = string.IsNullOrEmpty((string)LicadDrwNo) ? HangerMarkNo : (string)LicadDrwNo;
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException(nameof(LicadDrwNo));

            // 98 remains when the server version is below 13.0: the call is skipped, and the
            // default branch throws an unknown-error exception with 98.
            int hr = 98;
            try
            {
                //LICAD versions 13.0
                if (0 <= VersionCompare("13.0", Version))
                {
                    // RaiseException is false, so a failed call gives null; TryParse then fails
                    // and hr becomes 99, which the default branch reports, unlike -99. A
                    // non-string result throws InvalidCastException at the cast. The payload is
                    // empty because deletion needs only the key.
                    object ret = CallMethod(MethodeName: "Execute", MethodParameters: new object[] { InterfaceVersion, MethodBase.GetCurrentMethod()?.Name ?? string.Empty, key,""}, RaiseException: false);
                    if(!int.TryParse((string)ret,out hr)) hr = 99;
                }
            }
            catch (Exception)
            {
                throw;
            }

            // A result of "-3" parses to -3 and throws the drawing-number-missing message; "0"
            // returns normally.
            switch (hr)
            {
                case 0://Support in LICAD komplett geloescht
                case 1://LICAD-Fehler: "Struktur konnte nicht aktiviert werden"
                case 2://LICAD-Fehler: "Struktur konnte nicht deaktiviert werden"
                    break;
                case -3:
                    throw new LicadException(Support.OLE.Properties.Resources.ErrorLICADDrawingNumberNotSpecified);
                case -4:
                    throw new LicadException(Support.OLE.Properties.Resources.ErrorLICADDrawingNumberHasWrongFormat);
                case -98:
                    throw new LicadException(Support.OLE.Properties.Resources.ErrorCheckIfSupportExistFailed);
                case -99:
                    throw new LicadException(Support.OLE.Properties.Resources.ErrorDuringDeletionOfSupportInLICAD);
                default:
                    throw new LicadException(string.Format(Support.OLE.Properties.Resources.UnknownErrorX0Occured, hr));
            }
        }

        /// <summary>
        /// An object with a Host property is remote and any other is local; null when
        /// ProjectDatabase cannot be read.
        /// </summary>
        public override IBaseOleProjectInfo GetProjectInfo()
        {
            var project= GetPropertyValue("ProjectDatabase");

            //handle remote or local project directory
            if (project != null)
            {
                var members = TypeDescriptor.GetProperties(project);
                foreach (PropertyDescriptor m in members)
                {
                    if (m.Name.Equals("Host"))
                    {
                        return new OleRemoteProjectInfo(project);
                    }
                }
                //default is local
                return new OleLocalProjectInfo(project);
            }
            else return null;
        }

        /// <summary>
        /// Same ordering as in the V10 wrapper: +1 when version1 is lower, -1 when higher, 0 when
        /// equal over the common parts. Only the first run of dot-separated digits in each string
        /// is compared, so a prefixed server answer such as "V 10.2" is read as 10.2.
        /// </summary>
        private static int VersionCompare(string version1, string version2)
        {
            var v1 = Regex.Match(version1, @"\d+(\.\d+)*").Value.Split('.').Select(v => Convert.ToInt32(v)).ToArray();
            var v2 = Regex.Match(version2, @"\d+(\.\d+)*").Value.Split('.').Select(v => Convert.ToInt32(v)).ToArray();

            for (int v = 0, count = Math.Min(v1.Length, v2.Length); v < count; v++)
            {
                if (v1[v] < v2[v]) return +1;
                if (v1[v] > v2[v]) return -1;
            }
            return 0;
        }

        /// <summary>
        /// Sent as the first argument of every Execute call.
        /// </summary>
        protected static string InterfaceVersion
        {
            get => "1.0";
        }
    }
}
