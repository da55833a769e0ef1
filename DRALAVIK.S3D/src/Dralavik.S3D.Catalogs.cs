namespace DRALAVIK.S3D
{
  using System;
  using System.Linq;
  using System.Xml;
  using System.Xml.Serialization;
  using System.IO;

  using DRALAVIK.Support.Interface;
  using Config = DRALAVIK.S3D.Catalogs.Config;

  /// <summary>
  /// The CatalogsInfo class.
  /// </summary>
  public class CatalogsInfo
  {
    private static Config.DralavikS3dCatalogs? _Configuration;

    /// <summary>
    /// Gets the catalog information configurations.
    /// </summary>
    internal static Config.DralavikS3dCatalogs CatalogInfo
    {
      get
      {
        // The configuration is read once on first access and then kept for the process. The check
        // is not locked, so two threads on first access may each deserialize it, and the last one
        // stored is kept.
        if (_Configuration == null)
        {
          CatalogsInfo ci = new CatalogsInfo();
          // Only the resource file name is given; GetConfigurationFromXml matches it against the
          // full manifest resource names.
          _Configuration = ci.GetConfigurationFromXml("Dralavik.S3D.Catalogs.xml");
        }

        return _Configuration;
      }
    }

    /// <summary>
    /// Gets the catalog name.
    /// </summary>
    /// <param name="Support">The support.</param>
    /// <returns>A string.</returns>
    private static string GetCatalogName(in ISupport Support)
    {
      string cat_name = Support.Catalog;
      // Catalogs "2020" and "2025" share the "V3" entry in the configuration, so both the folder
      // lookup and the part number rules treat them as one catalog.
      if (cat_name == "2020" || cat_name == "2025") { cat_name = "V3"; }
      return cat_name;
    }

    /// <summary>
    /// Gets the catalog kind.
    /// </summary>
    /// <param name="Support">The support.</param>
    /// <returns>A string.</returns>
    private static string GetCatalogKind(in ISupport Support)
      => Support.CatalogKind;

    /// <summary>
    /// Gets the s3d catalog path.
    /// </summary>
    /// <param name="Support">The support.</param>
    /// <returns>A string.</returns>
    public static string S3dCatalogPath(in ISupport Support)
    {
      string CatalogName = GetCatalogName(Support);
      string CatalogKind = GetCatalogKind(Support);

      Config.Catalog? CatalogItem = CatalogInfo.Catalog(CatalogName);
      string S3dRootPath = CatalogItem?.RootPath ?? string.Empty;
      string S3d_Path = CatalogItem?.SubPath(CatalogKind)?.Path ?? string.Empty;
      string retval = S3dRootPath + S3d_Path;
      // The result always ends in two backslash characters, the separator form the tool expects;
      // one trailing backslash gets a second one and none gets two. An empty result, when nothing
      // is configured for the catalog and kind, stays empty: no path is known.
      if (retval.Length > 0 && !retval.EndsWith("\\\\", StringComparison.Ordinal))
      {
        if (retval.EndsWith("\\", StringComparison.Ordinal))
        {
          retval = retval + "\\";
        }
        else
        {
          retval = retval + "\\\\";
        }
      }

      return retval;
    }

    /// <summary>
    /// Gets the s3d part number.
    /// </summary>
    /// <param name="Support">The support.</param>
    /// <param name="oActualPart">The actual part.</param>
    /// <returns>A string.</returns>
    public static string S3dPartNumber(in ISupport Support, IPart oActualPart)
    {
      string catalog_name = GetCatalogName(Support);
      string catalog_kind = GetCatalogKind(Support);
      string partNumber = oActualPart.PartNo;
      string orderPartNo = oActualPart.OrderPartNo;

      // The part number must have at least two characters, or Substring throws; the same two
      // characters decide the width rule further down.
      string prefixOfSpring = partNumber.Substring(0, 2);
      if (prefixOfSpring.Equals("40", StringComparison.Ordinal))
      {
        // For parts starting with "40", the order number replaces the part number only when it
        // ends in one of the four suffixes below. The order number needs at least three characters
        // here, or Substring throws.
        string check = orderPartNo.Substring(orderPartNo.Length - 3);
        if (check.Equals("-GS", StringComparison.Ordinal)
          || check.Equals("-GW", StringComparison.Ordinal)
          || check.Equals("-LG", StringComparison.Ordinal)
          || check.Equals("-TS", StringComparison.Ordinal))
        {
          partNumber = orderPartNo;
        }
      }

      Config.Catalog? config_catalog = CatalogInfo.Catalog(catalog_name);
      // A missing catalog or kind falls back to an empty SubPath, so the part number is still
      // built, with an empty prefix and extension.
      Config.SubPath config_subPath = config_catalog?.SubPath(catalog_kind) ?? new Config.SubPath(); // Falls config_subPath == null
#pragma warning disable CS8601 // Possibly null reference assignment.
      string configCatalogPartNumberStart = config_catalog?.PartNumberStart ?? ""; // Falls config_catalog == null
#pragma warning restore CS8601 // Possibly null reference assignment.
#pragma warning disable CS8601 // Possibly null reference assignment.
      string configSubPathPartNumberExtension = config_subPath?.PartNumberExtension ?? "";
#pragma warning restore CS8601 // Possibly null reference assignment.

      string retval;
      // till we know exactly what to take for each part an all be shure all are implemented the default case V3 partnumbers will be taken!
      if (catalog_name == "V3")
      {
        // Parts are joined in a fixed order: catalog prefix, kind extension, part number. For
        // example, prefix "A-", extension "H" and part "4012" give "A-H4012".
        retval = configCatalogPartNumberStart + configSubPathPartNumberExtension + partNumber;
      }
      else
      {
        // Outside V3 the width is appended with no decimals unless it is NaN or the part number
        // starts with "78". For example, part "1234" with width 150.4 gives "1234_150", and a
        // width of 150.5 rounds to "1234_151".
        if (!double.IsNaN(oActualPart.DB_Width) && !prefixOfSpring.Equals("78", StringComparison.Ordinal))
        {
          retval = configCatalogPartNumberStart + configSubPathPartNumberExtension + partNumber + string.Format("_{0:F0}", oActualPart.DB_Width);
        }
        else
        {
          retval = configCatalogPartNumberStart + configSubPathPartNumberExtension + partNumber;
        }
      }

      return retval;
    }

    /// <summary>
    /// Gets the configuration from xml.
    /// </summary>
    /// <param name="filename">The filename.</param>
    /// <returns>A Config.DralavikS3dCatalogs.</returns>
    private Config.DralavikS3dCatalogs GetConfigurationFromXml(string filename)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(Config.DralavikS3dCatalogs));
      // Unknown elements and attributes are ignored rather than failing, so configuration files
      // with extra or renamed entries still load.
      serializer.UnknownNode += new XmlNodeEventHandler(this.Serializer_UnknownNode);
      serializer.UnknownAttribute += new XmlAttributeEventHandler(this.Serializer_UnknownAttribute);
      var res_names = GetType().Assembly.GetManifestResourceNames();
      // Ressource name is full path, but only the last name wis interesting
      filename = res_names.ToList().FirstOrDefault(ResName => ResName.Contains(filename));
      Stream stream = GetType().Assembly.GetManifestResourceStream(filename);

      return (Config.DralavikS3dCatalogs)serializer.Deserialize(stream);
    }

    /// <summary>
    /// Serializers the unknown node.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The xml node event args.</param>
    private void Serializer_UnknownNode(object sender, XmlNodeEventArgs e)
    {
      // This event is raised if the deserializer
      // finds a node it does not understand, such as
      // a removed or renamed element or attributes.
    }

    /// <summary>
    /// Serializers the unknown attribute.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The xml attribute event args.</param>
    private void Serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
    {
      // This event is raised if the deserializer
      // finds an attriubte it does not understand, such as
      // a removed or renamed attribute.
    }
  }

  namespace Catalogs.Config
  {
    /// <summary>
    /// Represents a Catalog variant.
    /// </summary>
    public class Catalog
    {
      /// <summary>
      /// The Name of the catalog like 2010, 2020, 2025.
      /// </summary>
      [XmlAttribute]
      public string Name = string.Empty;

      /// <summary>
      /// The portion of the s3d path that depends on the installation.
      /// </summary>
      public string RootPath = string.Empty;

      /// <summary>
      /// The start of each part number if different.
      /// </summary>
      public string PartNumberStart = string.Empty;

      /// <summary>
      /// The prefix of the licad interface name.
      /// </summary>
      public string LicadInterfaceName = string.Empty;

      /// <summary>
      /// The collection of all execution variants.
      /// </summary>
      [XmlArray("Sub_Paths")]
      public SubPath[] Sub_Paths = Array.Empty<SubPath>();

      /// <summary>
      /// Subs the path.
      /// </summary>
      /// <param name="CatalogKind">The catalog kind.</param>
      /// <returns>A SubPath.</returns>
      public SubPath? SubPath(string CatalogKind) => Sub_Paths.FirstOrDefault(sp => sp.Name == CatalogKind);

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString()
      {
        // Each nested object's own newlines are indented with a tab, so the string shows the
        // configuration tree by depth.
        var retval = (base.ToString() ?? "");
        retval += ", Name = " + Name;
        retval += ", RootPath = " + RootPath;
        retval += ", PartNumberStart = " + PartNumberStart;
        retval += ", LicadInterfaceName = " + LicadInterfaceName;
        Sub_Paths.ToList().ForEach(sp => retval += "\n\t" + sp.ToString().Replace("\n", "\n\t"));

        return retval;
      }
    }

    /// <summary>
    /// The Information base class.
    /// </summary>
    public class Information
    {
      /// <summary>
      /// The version of the file.
      /// </summary>
      public string Version = string.Empty;

      /// <summary>
      /// The date the version of the file was created.
      /// </summary>
      public DateTime Created = DateTime.Now;

      /// <summary>
      /// The name of the person that changed the file.
      /// </summary>
      public string CreatedBy = string.Empty;

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString()
        => base.ToString()
        + "\n\tVersion = " + Version
        + string.Format("\n\tCreated = {0}", Created)
        + "\n\tCreatedBy = " + CreatedBy;
    }

    /// <summary>
    /// The Dralavik catalogs configuration class.
    /// </summary>
    [XmlRoot("DralavikS3dCatalogs", Namespace = "http://www.dralavik.com", IsNullable = false)]
    public class DralavikS3dCatalogs
    {
      /// <summary>
      /// The defined information for the version of the file.
      /// </summary>
      public Information? Info;

      /// <summary>
      /// Gets the part numbers.
      /// </summary>
      public PartNumberBuilder? PartNumberLogic;

      /// <summary>
      /// Gets the catalogs.
      /// </summary>
      [XmlArray("Catalogs")]
      public Catalog[] Catalogs = Array.Empty<Catalog>();

      /// <summary>
      /// Gets the catalog.
      /// </summary>
      /// <param name="CatalogName">The catalog name.</param>
      /// <returns>A Catalog.</returns>
      public Catalog? Catalog(string CatalogName)
        => Catalogs.FirstOrDefault(c => c.Name == CatalogName);

      /// <summary>
      /// Defines the path to the catalog.
      /// </summary>
      /// <param name="CatalogName">The catalog name.</param>
      /// <param name="CatalogKind">The catalog kind.</param>
      /// <returns>A string.</returns>
      public string CatalogPath(string CatalogName, string CatalogKind)
      {
        // This reads the shared static configuration, not this instance, so it gives the same
        // result from any instance. Unlike S3dCatalogPath, it adds no trailing separator.
        Catalog? Catalog = CatalogsInfo.CatalogInfo.Catalog(CatalogName);
        string RootPath = Catalog?.RootPath ?? string.Empty;
        string SubPath = Catalog?.SubPath(CatalogKind)?.Path  ?? string.Empty;
        return RootPath + SubPath;
      }

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString()
      {
        var retval = base.ToString();
        retval += "\n\t" + Info?.ToString().Replace("\n", "\n\t");
        Catalogs.ToList().ForEach(cata => retval += "\n\t" + cata.ToString().Replace("\n", "\n\t"));
        retval += "\n\t" + PartNumberLogic?.ToString()?.Replace("\n", "\n\t");

        return retval;
      }
    }

    /// <summary>
    /// The PartNumberBuilder class.
    /// </summary>
    public class PartNumberBuilder
    {
      /// <summary>
      /// Each XML item name maps to one element subclass, so an unlisted element name under
      /// PartNumberElements is reported as unknown instead of loaded.
      /// </summary>
      [XmlArray("PartNumberElements")] // XmlArray defines the wraping name of the elements.
      [XmlArrayItem("TestElement", typeof(PartNumberElement2))]
      [XmlArrayItem("CatalogElement", typeof(PartNumberElementCatalogElement))]
      [XmlArrayItem("VariableElement", typeof(PartNumberElementVariable))]
      [XmlArrayItem("FixedElement", typeof(PartNumberElementFixedElement))]
      /// <summary>
      /// The portion of the part number items.
      /// </summary>
      public PartNumberElement[]? PartNumberElements;

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString()
      {
        string retval = base.ToString();
        // A null element list adds nothing, so the output is just the type name.
        PartNumberElements?.ToList().ForEach(pne => retval += string.Format("\n{0}", pne));
        retval = retval.Replace("\n", "\n\t");

        return retval;
      }
    }

    /// <summary>
    /// The base formation element for pert numbers.
    /// </summary>
    public abstract class PartNumberElement
    {
      /// <summary>
      /// Gets or sets the index.
      /// </summary>
      public int Index;

      /// <summary>
      /// Values this instance.
      /// </summary>
      /// <returns>A string.</returns>
      public abstract string Value();

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString() => (base.ToString() ?? "") + string.Format("\n\tIndex = {0}", Index);
    }

    /// <summary>
    /// The test element class showing the concept.
    /// </summary>
    public class PartNumberElement2 : PartNumberElement
    {
      /// <summary>
      /// Test authors input: an input that simply returns its result for testing.
      /// </summary>
      public string vvvv = string.Empty;

      /// <summary>
      /// Values this instance.
      /// </summary>
      /// <returns>A string.</returns>
      public override string Value() => vvvv;

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString() => (base.ToString() ?? "") + "\n\tvvvv = " + vvvv;
    }

    /// <summary>
    /// The catalog related element class.
    /// </summary>
    public class PartNumberElementCatalogElement : PartNumberElement
    {
      /// <summary>
      /// The names of the class LicadPartObject or Support.
      /// </summary>
      public string ClassName = "";

      /// <summary>
      /// The names of the property of the class.
      /// </summary>
      public string PropetyName = "";

      /// <summary>
      /// Gets and sets the value.
      /// </summary>
      /// <returns>A string.</returns>
      public override string Value() => ClassName + ":" + PropetyName;

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString()
        => (base.ToString() ?? "")
        + "\n\tClassName = " + ClassName
        + "\n\tPropetyName = " + PropetyName;
    }

    /// <summary>
    /// The fixed text element class.
    /// </summary>
    public class PartNumberElementFixedElement : PartNumberElement
    {
      /// <summary>
      /// The fixed text portion of a part number.
      /// </summary>
      public string FixedText = string.Empty;

      /// <summary>
      /// Gets and sets the value.
      /// </summary>
      /// <returns>A string.</returns>
      public override string Value() => FixedText;

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString() => (base.ToString() ?? "") + "\n\tFixedText = " + FixedText;
    }

    /// <summary>
    /// The SubPath holder.
    /// </summary>
    public class SubPath
    {
      /// <summary>
      /// Gets or sets the name.
      /// </summary>
      [XmlAttribute]
      public string Name;

      /// <summary>
      /// Gets or sets the path.
      /// </summary>
      public string Path;

      /// <summary>
      /// Gets or sets the part number extension.
      /// </summary>
      public string PartNumberExtension;

      /// <summary>
      /// Returns a string.
      /// </summary>
      /// <returns>A string.</returns>
      public override string ToString()
        => (base.ToString() ?? "")
        + "\n\tName = " + Name
        + "\n\tPath = " + Path
        + "\n\tPartNumberExtension = " + PartNumberExtension;
    }
  }
}
