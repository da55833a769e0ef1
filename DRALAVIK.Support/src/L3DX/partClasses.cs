/*
 * Data classes that XmlSerializer maps to and from L3DX support data: one holds a single support
 * part's identifiers, flags, orientation, dimensions, offset, load group, counts, weight,
 * material, description and order details, and the other holds that part's X, Y and Z offset. Each
 * property only wraps a private backing field with no validation, so whatever the XML contains is
 * stored as read.
 */
using System;
using System.Xml.Serialization;

namespace DRALAVIK.Support.L3DX
{
    /// <summary>
    /// Serializable marks the type for runtime serializers such as BinaryFormatter and is not
    /// needed by XmlSerializer; DesignerCategory("code") makes Visual Studio open the file in the
    /// code editor rather than a designer; AnonymousType means the schema defines this type inline
    /// within its element, so it has no type name of its own.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LISEGAL3DSupportPart
    {

        /// <summary>
        /// Backing fields stay private because XmlSerializer only reads and writes public members;
        /// the properties below are what it maps.
        /// </summary>
        private string partNoField;

        private string orderPartNoField;

        private YesNo verticalFipField;

        private YesNo horizontalRotateBy90Field;

        private YesNo withBottomConnectionField;

        private CoordinateSystem orientationField;

        private ValueWithUnits eField;

        private ValueWithUnits pipeDiameterField;

        private ValueWithUnits widthField;

        private ValueWithUnits widthDBField;

        private LISEGAL3DSupportPartOffset offsetField;

        private string loadGroupField;

        /// <summary>
        /// Counter and Quantity are value types, so a document missing either element leaves it at
        /// 0 rather than null, and a non-integer value makes deserialization fail.
        /// </summary>
        private int counterField;

        private int quantityField;

        private ValueWithUnits weightField;

        private string materialField;

        private string descriptionField;

        private StringValueWithUnits orderDetailsField;

        /// <summary>
        /// With no XmlElement attributes each public property maps to a child element named exactly
        /// after it, so renaming a property or changing its letter case changes the XML it reads
        /// and writes, and the declaration order sets the element order written out.
        /// </summary>
        public string PartNo
        {
            get
            {
                return this.partNoField;
            }
            set
            {
                this.partNoField = value;
            }
        }

        public string OrderPartNo
        {
            get
            {
                return this.orderPartNoField;
            }
            set
            {
                this.orderPartNoField = value;
            }
        }

        /// <summary>
        /// The three YesNo flags are kept as YesNo values exactly as read, with no conversion to
        /// bool in this class.
        /// </summary>
        public YesNo VerticalFip
        {
            get
            {
                return this.verticalFipField;
            }
            set
            {
                this.verticalFipField = value;
            }
        }

        public YesNo HorizontalRotateBy90
        {
            get
            {
                return this.horizontalRotateBy90Field;
            }
            set
            {
                this.horizontalRotateBy90Field = value;
            }
        }

        public YesNo WithBottomConnection
        {
            get
            {
                return this.withBottomConnectionField;
            }
            set
            {
                this.withBottomConnectionField = value;
            }
        }

        public CoordinateSystem Orientation
        {
            get
            {
                return this.orientationField;
            }
            set
            {
                this.orientationField = value;
            }
        }

        public ValueWithUnits E
        {
            get
            {
                return this.eField;
            }
            set
            {
                this.eField = value;
            }
        }

        public ValueWithUnits PipeDiameter
        {
            get
            {
                return this.pipeDiameterField;
            }
            set
            {
                this.pipeDiameterField = value;
            }
        }

        public ValueWithUnits Width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
            }
        }

        public ValueWithUnits WidthDB
        {
            get
            {
                return this.widthDBField;
            }
            set
            {
                this.widthDBField = value;
            }
        }

        /// <summary>
        /// Offset stays null when its element is absent, as do all reference-typed properties here,
        /// so code reading X, Y or Z through it needs a null check.
        /// </summary>
        public LISEGAL3DSupportPartOffset Offset
        {
            get
            {
                return this.offsetField;
            }
            set
            {
                this.offsetField = value;
            }
        }

        public string LoadGroup
        {
            get
            {
                return this.loadGroupField;
            }
            set
            {
                this.loadGroupField = value;
            }
        }

        public int Counter
        {
            get
            {
                return this.counterField;
            }
            set
            {
                this.counterField = value;
            }
        }

        public int Quantity
        {
            get
            {
                return this.quantityField;
            }
            set
            {
                this.quantityField = value;
            }
        }

        public ValueWithUnits Weight
        {
            get
            {
                return this.weightField;
            }
            set
            {
                this.weightField = value;
            }
        }

        public string Material
        {
            get
            {
                return this.materialField;
            }
            set
            {
                this.materialField = value;
            }
        }

        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public StringValueWithUnits OrderDetails
        {
            get
            {
                return this.orderDetailsField;
            }
            set
            {
                this.orderDetailsField = value;
            }
        }
    }

    /// <summary>
    /// Carries the same serializer attributes as the part class and serves as the part's nested
    /// Offset value.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LISEGAL3DSupportPartOffset
    {

        /// <summary>
        /// Each axis is serialized as its own child element named X, Y or Z under the Offset
        /// element.
        /// </summary>
        private ValueWithUnits xField;

        private ValueWithUnits yField;

        private ValueWithUnits zField;

        public ValueWithUnits X
        {
            get
            {
                return this.xField;
            }
            set
            {
                this.xField = value;
            }
        }

        public ValueWithUnits Y
        {
            get
            {
                return this.yField;
            }
            set
            {
                this.yField = value;
            }
        }

        public ValueWithUnits Z
        {
            get
            {
                return this.zField;
            }
            set
            {
                this.zField = value;
            }
        }
    }
}
