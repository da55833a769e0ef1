/*
 * Describes a catalog part as a part number plus optional dimensions, index, block position,
 * extension flag and a 2D tag, and turns them into a single underscore-joined key. The values come
 * from one of three places: a bare part number, a placed IPart matched against the Constructor
 * catalog, or a list of parameters. When built from an IPart, the catalog part's parameter
 * captions decide whether E_Dim is stored as E or as L. ToString then writes every value that is
 * set, in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using DRALAVIK.Support.Interface;
using DRALAVIK.Painter;
using Bricscad.Windows;

namespace DRALAVIK.BricsCAD.Plugin
{
  public class PartInfo : IPartInfo
  {
    public string PartNo { get; private set; }
    public short? Index { get; set; }
    public double? E { get; set; }
    public double? B { get; set; }
    public double? L { get; set; }
    public double? S { get; set; }
    public double? Z { get; set; }
    public double? Width { get; set; }
    public double? BlockPos { get; set; }
    public bool? UseExtension { get; set; }
    public string TwoD { get; set; }

    public PartInfo( string PartNo )
    {
      this.PartNo = PartNo;
    }

    public PartInfo( IPart part )
    {
      if( part != null )
      {
        PartNo = part.PartNo;
        // Searches the parts of all catalog types and takes the first whose caption equals PartNo
        // exactly, which is case-sensitive.
        var partM = Constructor.AllTypes.SelectMany( t => t.Parts ).FirstOrDefault( p => p.Caption.Equals( PartNo ) );

        //search part using OrderPartNo
        if( partM == null )
        {
          try
          {
            var pn = part.OrderPartNo;
            // Drops the last dash-separated segment, for example "4711-A-20" splits to 4711, A, 20
            // and becomes "4711-A". A number without a dash is used unchanged.
            if( pn?.Contains( "-" ) == true ) pn = string.Join( "-", part.OrderPartNo.Split( new[] { '-' } ).Reverse().Skip( 1 ).Reverse().ToArray() );

            partM = Constructor.AllTypes.SelectMany( t => t.Parts ).FirstOrDefault( p => p.Caption.Equals( pn ) );
            // PartNo is replaced only when the trimmed number matches a catalog part, so a miss
            // keeps the original number.
            if( partM != null ) PartNo = pn;
          }
          catch( Exception ex )
          {
            // A failure is only logged. partM stays null, so no dimension is taken from E_Dim.
            GlobalFunctions.LogAndPrint( "Part " + PartNo + " not available: " + ex.Message );
          }
        }

        if( partM != null )
        {
          var parameters = partM.Parameters;
          // E takes priority over L. When neither caption exists but a boolean parameter does,
          // E_Dim still goes to E. With none of these, E_Dim is discarded.
          if( parameters.Select( e => e.Caption ).Contains( "E" ) )
          {
            E = part.E_Dim;
          }
          else if( parameters.Select( e => e.Caption ).Contains( "L" ) )
            L = part.E_Dim; // [e-mail 14.09.2018: ÜGL-> ÜB = L]
          else if( parameters.Select( e => e.Type ).Contains( ParameterType.BOOLEAN_PARAMETER ) )
            E = part.E_Dim;
        }

        // A positive Width overwrites L, even when L was just set from E_Dim.
        if( 0 < part.Width )
          L = part.Width;

        if( !double.IsNaN( part.Preset ) )
        {
          // NaN, zero and negative presets leave BlockPos null, so ToString emits no _BP segment.
          if( 0 < part.Preset )/*only display value if its greater then zero*/
          {
            BlockPos = part.Preset;
          }
        }
      }
    }

    public PartInfo( string PartNo, IEnumerable<IParameter> parameters )
    {
      this.PartNo = PartNo;
      Init( parameters );
    }

    /// <summary>
    /// Each field takes the first parameter whose caption matches, and stays null when none does.
    /// E, L, Z and Width match case-sensitively. B and S ignore case, and S also accepts "WEG S".
    /// </summary>
    private void Init( IEnumerable<IParameter> parameters )
    {
      E = parameters.FirstOrDefault( p => p.Caption.Equals( "E" ) )?.Value;
      L = parameters.FirstOrDefault( p => p.Caption.Equals( "L" ) )?.Value;
      B = parameters.FirstOrDefault( p => p.Caption.ToUpperInvariant().Equals( "B" ) )?.Value;
      S = parameters.FirstOrDefault( p => p.Caption.ToUpperInvariant().Equals( "S" ) || p.Caption.ToUpperInvariant().Equals( "WEG S" ) )?.Value;
      Z = parameters.FirstOrDefault( p => p.Caption.Equals( "Z" ) )?.Value;
      Width = parameters.FirstOrDefault( p => p.Caption.Equals( "Width" ) )?.Value;
      // The first boolean-typed parameter drives UseExtension: a value above 0 gives true, and 0
      // gives false.
      var ext = parameters.FirstOrDefault( p => p.Type == ParameterType.BOOLEAN_PARAMETER )?.Value;
      if( ext != null )
        UseExtension = 0 < ext;
    }

    /// <summary>
    /// Segments appear in a fixed order, for example PartNo "P1", E=100, L=250, Index=2 gives
    /// "P1_E100_L250_I2". Interpolated doubles use the current culture, so 12.5 may print as
    /// "12,5".
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append( PartNo ?? "" );
      if( E != null )
        sb.Append( $"_E{E}" );

      if( B != null )
        sb.Append( $"_B{B}" );

      if( L != null )
        sb.Append( $"_L{L}" ); // [e-mail 14.09.2018: UebL]

      if( S != null )
        sb.Append( $"_S{S}" );

      if( Z != null )
        sb.Append( $"_Z{Z}" );

      if( Width != null )
        sb.Append( $"_W{Width}" );

      if( BlockPos != null )
        sb.Append( $"_BP{BlockPos}" );

      if( Index != null )
        sb.Append( $"_I{Index}" );

      // A false UseExtension adds nothing, the same as null.
      if( UseExtension != null && (bool)UseExtension )
        sb.Append( $"_EXT" );

      if( !string.IsNullOrEmpty( TwoD ) )
      {
        // TwoD is appended with no letter prefix, unlike the other segments.
        sb.Append( "_" + TwoD );
      }
      return sb.ToString();
    }
  }
}
