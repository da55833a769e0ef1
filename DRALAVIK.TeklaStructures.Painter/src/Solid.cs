/*
 * Wraps an optional Tekla model object with a type and name label, and applies Boolean add and cut
 * operations between two such wrappers in the model. Unite and Substract attach the operand's part
 * to the receiver through an inserted BooleanPart and then delete the operand part, returning the
 * receiver so a fold can chain them.
 */
using System;
using Tekla.Structures.Model;
using Containers = DRALAVIK.TeklaStructures.Utilities.Profiles;
using TeklaBoolean = Tekla.Structures.Model.Boolean;

namespace DRALAVIK.TeklaStructures.Painter
{
    public class Solid
    {
        public string Type { get; private set; } = string.Empty;

        public string Name { get; private set; } = String.Empty;

        public ModelObject? ModelObject { get; internal set; } = null;

        private BooleanPart? BooleanPart { get; set; } = null;

        public string ConstructionName { get; set; } = string.Empty;

        internal Solid(string type, string name, Part? part = null)
        {
            Type = type;
            Name = name;
            this.ModelObject = part;
        }

        /// <summary>
        /// With no model object both parts of the bracket are empty, e.g.
        /// Solid/Skip(3-Difference)[:].
        /// </summary>
        public override string ToString()
        {
            var id = ModelObject?.Identifier.ToString() ?? "";
            return $"Solid/{Type}({Name})[{ModelObject}:{id}]";
        }

        /// <summary>
        /// Acts only when both solids wrap a Part; otherwise it returns the receiver unchanged.
        /// </summary>
        public Solid Unite(Solid solid)
        {
            if (ModelObject is Part op1)
            {
                if (solid.ModelObject is Part op2)
                {
                    op2.Class = "BlOpCl"; // Otherwise Tekla prints it twice
                    var boolean = new BooleanPart { Type = BooleanPart.BooleanTypeEnum.BOOLEAN_ADD };
                    boolean.Father = op1;
                    boolean.SetOperativePart(op2);
                    boolean.Insert();
                    op2.Delete();
                }
            }

            return this;
        }

        public Solid Substract(Solid solid)
        {
            if (ModelObject is Part op1)
            {
                if (solid.ModelObject is Part op2)
                {
                    // When both parts have the same circular profile, both parts are deleted and
                    // this solid's model object is cleared, and no cut is made.
                    if (op1.Profile.ProfileString.StartsWith(Containers.CirclePrefix) &&
                        op1.Profile.ProfileString.Equals(op2.Profile.ProfileString))
                    {
                        op2.Delete();
                        op1.Delete();
                        ModelObject = null;
                    }
                    else
                    {
                        op2.Class = "BlOpCl"; // Otherwise Tekla prints it twice
                        var boolean = new BooleanPart { Type = BooleanPart.BooleanTypeEnum.BOOLEAN_CUT };
                        // Each cut takes op1 as its father, so every cut is applied to
                        // op1 directly.
                        boolean.Father = op1;
                        boolean.SetOperativePart(op2);
                        boolean.Insert();
                        BooleanPart = boolean;
                        op2.Delete();
                    }
                }
            }
            else
            {
                // The receiver has no part to cut, so the operand's model object, if any, is
                // deleted.
                solid.ModelObject?.Delete();
            }

            return this;
        }
    }
}
