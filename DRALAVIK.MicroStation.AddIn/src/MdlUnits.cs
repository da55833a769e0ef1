/*
 * Declares stdmdlbltin.dll entry points for MicroStation unit lookup and conversion, plus the
 * structs they exchange. GetStandard fills a UnitInfo from a unit number, and GetConversionFactor
 * reads two filled UnitInfo values and writes a factor. Callers compare each Int32 result with
 * SUCCESS before using the output.
 */
using System;
using System.Runtime.InteropServices;
using Bentley.Interop.MicroStationDGN;

namespace DRALAVIK.MicroStation.AddIn
{
    static class MdlUnits
    {
        /// <summary>
        /// This is the unit number passed to GetStandard, and UnitConverter uses it to fill the
        /// millimeter side of its conversion.
        /// </summary>
        internal static readonly int UNIT_METRIC_Millimeters = 2125;
        internal static readonly int SUCCESS = 0;

        /// <summary>
        /// One field at offset 0 keeps the struct a single 32-bit word, and the properties below
        /// only decode it.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct UnitFlags
        {
            [FieldOffset(0)] public UInt32 Value;
            /// <summary>
            /// For Value 0x2B, Base is 0x2B &amp; 7 = 3, System is (0x2B &amp; 0x38) &gt;&gt; 3 =
            /// 5, and Reserved is 0.
            /// </summary>
            public UInt32 Base { get { return (UInt32)(Value & 0x00000007); } }
            public UInt32 System { get { return (UInt32)(Value & 0x00000038) >> 3; } }
            public UInt32 Reserved { get { return (UInt32)(Value & 0xffffffc0) >> 6; } }
        }
        
        /// <summary>
        /// Native code receives this by ref, so the field order and the count of the 32 UInt16
        /// label fields set the memory layout it sees.
        /// </summary>
        internal struct UnitInfo
        {
            public UnitFlags Flags;
            public double Numerator;
            public double Denominator;
            public UInt16 Label00;
            public UInt16 Label01;
            public UInt16 Label02;
            public UInt16 Label03;
            public UInt16 Label04;
            public UInt16 Label05;
            public UInt16 Label06;
            public UInt16 Label07;
            public UInt16 Label08;
            public UInt16 Label09;
            public UInt16 Label10;
            public UInt16 Label11;
            public UInt16 Label12;
            public UInt16 Label13;
            public UInt16 Label14;
            public UInt16 Label15;
            public UInt16 Label16;
            public UInt16 Label17;
            public UInt16 Label18;
            public UInt16 Label19;
            public UInt16 Label20;
            public UInt16 Label21;
            public UInt16 Label22;
            public UInt16 Label23;
            public UInt16 Label24;
            public UInt16 Label25;
            public UInt16 Label26;
            public UInt16 Label27;
            public UInt16 Label28;
            public UInt16 Label29;
            public UInt16 Label30;
            public UInt16 Label31;
        }

        /// <summary>
        /// UnitConverter fills both UnitInfo values first and treats any result other than SUCCESS
        /// as failure.
        /// </summary>
        [DllImport("stdmdlbltin.dll", EntryPoint = "mdlUnits_getConversionFactor", CallingConvention = CallingConvention.StdCall)]
        internal extern static Int32 GetConversionFactor(ref double factorP, ref UnitInfo unitToP, ref UnitInfo unitFromP);

        [DllImport("stdmdlbltin.dll", EntryPoint = "mdlUnits_convertDistance", CallingConvention = CallingConvention.StdCall)]
        internal extern static Int32 ConvertDistance(ref double distanceOutP, ref UnitInfo unitToP, double distanceIn, ref UnitInfo unitFromP);
        
        [DllImport("stdmdlbltin.dll", EntryPoint = "mdlUnits_getStandard", CallingConvention = CallingConvention.StdCall)]
        internal extern static Int32 GetStandard(ref UnitInfo unitInfoP, Int32 unitNumber);
    }
}
