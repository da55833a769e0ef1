namespace DRALAVIK.S3D.Catalogs.Config
{
  /// <summary>
  /// The variable element class: a part number portion that no fixed text or catalog property gives.
  /// </summary>
  public class PartNumberElementVariable : PartNumberElement
  {
    /// <summary>
    /// Values this instance.
    /// </summary>
    /// <returns>A string.</returns>
    public override string Value() => string.Empty;
  }
}
