/*
 * Represents a drawable item as an AutoCAD 3D solid with a type and a name, combined with others
 * through boolean unite and subtract. Each boolean operation mutates the receiving solid and
 * disposes the other one, so an argument must not be used after it is passed in. Colors are read
 * from the 3D settings once per name and kept in a static cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

using DRALAVIK.Painter;

namespace DRALAVIK.AutoCAD.Painter
{
    public class Graphic : Solid3d, IGraphic
    {
        #region *** public properties ***
        public string Type { get; internal set; }
        public string Name { get; internal set; }
        #endregion
        #region *** cache ***
        /// <summary>
        /// Shared across all instances and keyed by color name.
        /// </summary>
        private static readonly Dictionary<string, Color> ColorCache = new();
        #endregion
        #region *** public methods ***
        public Graphic( string type, string name ) : base()
        {
            Type = type;
            Name = name;
            SetDatabaseDefaults();
        }
        [ Conditional( "DEBUG" ) ]
        private void Log( object o )
        {
        }
        [ Conditional( "DEBUG" ) ]
        private void Log( string s )
        {
        }
        /// <summary>
        /// Ignores this instance: unites every following element into the first and returns that
        /// first element, each consumed element being disposed by Unite. An empty sequence, a
        /// non-Solid3d element or a failed boolean operation surfaces as ArgumentException with the
        /// cause as inner exception.
        /// </summary>
        public IGraphic Combine( IEnumerable<IGraphic> OtherGraphics )
        {
            try
            {
                var result = OtherGraphics.First();
                foreach (var other in OtherGraphics.Skip( 1 ))
                {
                    result = result.Unite( other );
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new ArgumentException( "invalid IEnumerable of IGraphic", ex );
            }
        }
        /// <summary>
        /// Does nothing when catalog colors are off; otherwise the three items of the settings
        /// tuple are passed as red, green and blue.
        /// </summary>
        public void SetColor( string colorName )
        {
            if (Settings3D.Instance.UseColorsFromCatalog)
            {
                // save time by caching the color
                // might be invalid, if Settings are changed
                // in this case, the program needs a restart
                if (!ColorCache.TryGetValue( colorName, out var color ))
                {
                    var c = Settings3D.Instance.GetColor( colorName );
                    color = Color.FromRgb( c.Item1, c.Item2, c.Item3 );
                    ColorCache.Add( colorName, color );
                }
                Color = color;
            }
        }
        /// <summary>
        /// Null leaves the solid unchanged; otherwise other is cut out of this solid and then
        /// disposed, so the caller must not reuse it. Returns this for chaining.
        /// </summary>
        public IGraphic Subtract( IGraphic OtherGraphic )
        {
            if (OtherGraphic is null)
            {
                return this;
            }
            if (OtherGraphic is Solid3d other)
            {
                Console.WriteLine( $"{this}.{System.Reflection.MethodBase.GetCurrentMethod().Name}({other})" );
                BooleanOperation( BooleanOperationType.BoolSubtract, other );
                other.Dispose();
                return this;
            }
            throw new ArgumentException( "the other graphic is not of type Solid3d" );
        }
        /// <summary>
        /// Same contract as Subtract, with union instead of difference.
        /// </summary>
        public IGraphic Unite( IGraphic OtherGraphic )
        {
            if (OtherGraphic is null)
            {
                return this;
            }
            if (OtherGraphic is Solid3d other)
            {
                Console.WriteLine( $"{this}.{System.Reflection.MethodBase.GetCurrentMethod().Name}({other})" );
                BooleanOperation( BooleanOperationType.BoolUnite, other );
                other.Dispose();
                return this;
            }
            throw new ArgumentException( "the other graphic is not of type Solid3d" );
        }
        #endregion
    }
}
