/*
 * Adapts the shared part class for this reader. It maps type strings onto part numbers, and its Z
 * setter rebuilds the whole position point.
 */
using System;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.L3D
{
    /// <summary>
    /// Klasse für ein Bauteil
    /// </summary>
    internal class Part : DRALAVIK.Support.Classes.Part, IPartInternal
    {
        public Part()
        {
        }
        internal string Type
        {
            get { return _type; }
            set
            {
                // Type always overwrites PartNo, so whichever of Type or Typ is set last decides
                // PartNo.
                PartNo = value;
                _type = value;
            }
        }
        internal new double PositionZ
        {
            get { return Position.Z; }
            // A new Point is built that keeps X and Y and replaces only Z.
            set { Position = new Point(Position.X, Position.Y, value); }
        }

        internal string Typ
        {
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    this.OrderPartNo = value;
                    // Only values starting with 39 also replace PartNo. For example, 3912345 sets
                    // both numbers, while 7112345 sets OrderPartNo alone.
                    if (value.Substring(0, 2).Equals("39"))
                        this.PartNo = value;
                }
            }
        }

        internal int Qty { get; set; }

        private string _type = "";
    }
}
