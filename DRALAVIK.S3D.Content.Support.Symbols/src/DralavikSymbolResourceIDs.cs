/*
 * Collects keys for the symbol library's localized messages: a resource base name, the assembly
 * that holds it, and integer ids numbered 1 through 101 with no gaps or repeats. The ids are plain
 * integers, so a message is found only by its number, and renumbering one makes it point at a
 * different entry. Because these are const fields, C# copies their values into any assembly that
 * uses them when that assembly is built, so a changed number only takes effect after those users
 * are rebuilt.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols {

	/// <summary>resource ids plus localized messages</summary>
	public static class DralavikSymbolResourceIDs {

		/// <summary>the default resource</summary>
		public const string DEFAULT_RESOURCE = "DRALAVIK.S3D.Content.Support.Symbols.Resources.Dralavik_V3";
		/// <summary>the default resource's assembly name</summary>
		public const string DEFAULT_ASSEMBLY = "Dralavik_V3";
		// resource ids
		public const int ErrConstructOutputs = 1;
		/// <summary>
		/// From here on each id is exactly one more than the one before it, so the next new message
		/// would take 102.
		/// </summary>
		public const int ErrBOMDescription = 2;
		public const int ErrWeightCG = 3;
		public const int ErrInvalidEGTZ = 4;
		public const int ErrInvalidMNEZ = 5;
		public const int ErrInvalidDGTZ = 6;
		public const int ErrInvalidWGTZ = 7;
		public const int ErrInvalidLGTZ = 8;
		public const int ErrInvalidBGTZ = 9;
		public const int ErrInvalidCNEZ = 10;
		public const int ErrInvalidLNEZ = 11;
		public const int ErrInvalidrodDiameterGTZ = 12;
		public const int ErrInvalidLengthNEZ = 13;
		public const int ErrInvalidL1GTZ = 14;
		public const int ErrInvalidTNEZ = 15;
		public const int ErrInvalidF1GTZ = 16;
		public const int ErrInvalidFGTZ = 17;
		public const int ErrInvalidAGTZ = 18;
		public const int ErrInvalidKGTZ = 19;
		public const int ErrInvalidPinDiameterGTZ = 20;
		public const int ErrInvalidGNEZ = 21;
		public const int ErrInvalidSGTZ = 22;
		/// <summary>
		/// Ids 23 to 28 come in Min/Max pairs for L, E and Preset, each bound with its own number
		/// and message.
		/// </summary>
		public const int ErrInvalidDimentionLMin = 23;
		public const int ErrInvalidDimentionLMax = 24;
		public const int ErrInvalidDimentionEMin = 25;
		public const int ErrInvalidDimentionEMax = 26;
		public const int ErrInvalidDimentionPresetMin = 27;
		public const int ErrInvalidDimentionPresetMax = 28;
		public const int ErrInvalidSNEZ = 29;
		public const int ErrInvalidBNEZ = 30;
		public const int ErrInvalidRGTZ = 31;
		public const int ErrInvalidSGGTZ = 32;
		public const int ErrInvalidMGTZ = 33;
		public const int ErrInvalidB1GTZ = 34;
		public const int ErrInvalidUGTZ = 35;
		public const int ErrInvalidtopDiameterGTZ = 36;
		public const int ErrInvalidcylinderDiameterGTZ = 37;
		public const int ErrInvalidHNEZ = 38;
		public const int ErrInvalidSWGTZ = 39;
		public const int ErrInvalidCGTZ = 40;
		public const int ErrInvalidBandHandPreset = 41;
		public const int ErrInvalidcylinderLengthNEZ = 42;
		public const int ErrInvalidShockDiameterGTZ = 43;
		public const int ErrInvalidGGTZ = 44;
		public const int ErrInvalidDRodGTZ = 45;
		public const int ErrInvalidB4GTZ = 46;
		public const int ErrInvalidStrutDiaGTZ = 47;
		public const int ErrInvalidTGTZ = 48;
		public const int ErrInvalidHoleDiameterGTZ = 49;
		public const int ErrInvalidHGTZ = 50;
		public const int ErrInvalidResWGTZ = 51;
		public const int ErrInvalidA1GTZ = 52;
		public const int ErrInvalidA2GTZ = 53;
		public const int ErrInvalidD3GTZ = 54;
		public const int ErrInvalidDBGTZ = 55;
		public const int ErrInvalidWidthGTZ = 56;
		public const int ErrInvalidH2NEZ = 57;
		public const int ErrInvalidSteelWGTZ = 58;
		public const int ErrInvalidSteelHGTZ = 59;
		public const int ErrInvalidPGTZ = 60;
		public const int ErrInvalidLengthGTZ = 61;
		public const int ErrInvalidONEZ = 62;
		public const int ErrInvalidXGTZ = 63;
		public const int ErrInvalidPipeDiameterGTZ = 64;
		public const int ErrInvalidISOGTZ = 65;
		public const int ErrInvalidJGTZ = 66;
		/// <summary>
		/// Ids 67 and 68 form a Min/Max pair for Length alongside 23 and 24, yet they keep separate
		/// numbers, so each resolves to its own message.
		/// </summary>
		public const int ErrInvalidDimentionLengthMin = 67;
		public const int ErrInvalidDimentionLengthMax = 68;
		public const int ErrInvalidStanchion2DiaGTZ = 69;
		public const int ErrInvalidStanchionDiaGTZ = 70;
		public const int ErrInvalidStanchion2LengthNEZ = 71;
		public const int ErrInvalidStanchionLengthNEZ = 72;
		public const int ErrInvalidbaseWGTZ = 73;
		public const int ErrInvalidbaseTGTZ = 74;
		public const int ErrInvalidPinSizeGTZ = 75;
		public const int ErrInvalidDepthGTZ = 76;
		public const int ErrInvalidBoltSizeGTZ = 77;
		public const int ErrInvalidBoltSize1GTZ = 78;
		public const int ErrInvalidANEZ = 79;
		public const int ErrInvalidBEGTZ = 80;
		public const int ErrInvalidD1GTZ = 81;
		public const int ErrInvalidS1GTZ = 82;
		public const int ErrInvalidXNEZ = 83;
		public const int ErrInvalidWidth = 84;
		/// <summary>
		/// Ids 85 to 90 move from single-value checks to shield and line steps: adding a shield,
		/// its shape, inputs and outputs, and loading shield or line data.
		/// </summary>
		public const int ErrAddSheild = 85;
		public const int ErrAddSheildShape = 86;
		public const int ErrAddShieldInputs = 87;
		public const int ErrAddShieldOutputs = 88;
		public const int ErrLoadShieldData = 89;
		public const int ErrLoadLineData = 90;
		public const int ErrInvalidShieldPipeOD = 91;
		public const int ErrInvalidThickness1GTZero = 92;
		public const int ErrInvalidLength1GTZero = 93;
		/// <summary>
		/// Id 94 is the only id here whose name joins a lower bound with a limit tied to PipeOD.
		/// </summary>
		public const int ErrInvalidWidth1andWidth2GTZeroAndLTPipeOD = 94;
		public const int ErrInvalidAngle1andAngle2GTZero = 95;
		public const int ErrInvalidLength2GTZero = 96;
		public const int ErrInvalidAngle3andAngle4GTZero = 97;
		/// <summary>
		/// Ids 98 to 100 cover angle totals against 360: 98 names Angle1 and Angle2 together, while
		/// 99 and 100 name all four angles and differ only in their suffix.
		/// </summary>
		public const int ErrInvalidAngle1andAngle2NGT360 = 98;
		public const int ErrInvalidAngle1andAngle2andAngle3andAngle4NGT360 = 99;
		public const int ErrInvalidAngle1andAngle2andAngle3andAngle4E360 = 100;
		/// <summary>
		/// Id 101 is the highest in use; no constant here has a number above it.
		/// </summary>
		public const int ErrTapeLength = 101;

	}
}
