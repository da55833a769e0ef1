using System;
using System.Collections.Generic;

namespace DRALAVIK.Support.Interface;

public delegate void EventLog(string message);
public delegate void EventException(Exception e);

public enum Hint {
    CommentSignFoundNotAtTheBeginningOfTheLine,
    NoPartsFoundAbortingL3DFileProcessing,
    LicadNotInstalled,
    // The names the hosts use for the same three meanings.
    CommentOutOfLine = CommentSignFoundNotAtTheBeginningOfTheLine,
    CommentFoundOutsideFirstColumn = CommentSignFoundNotAtTheBeginningOfTheLine,
    CommentSignFound = CommentSignFoundNotAtTheBeginningOfTheLine,
    MisplacedComment = CommentSignFoundNotAtTheBeginningOfTheLine,
    NoPartsFound = NoPartsFoundAbortingL3DFileProcessing,
    NoPartFound = NoPartsFoundAbortingL3DFileProcessing,
    ParseError = NoPartsFoundAbortingL3DFileProcessing,
    LicadNotFound = LicadNotInstalled,
    NoLICAD = LicadNotInstalled,
    LicadIsNotRegistered = LicadNotInstalled,
    LicadLicenseNotFound = LicadNotInstalled,
    InstalledLicadVersionNotFound = LicadNotInstalled,
    LicadNotAvailable = LicadNotInstalled,
    Error = LicadNotInstalled
}
public delegate void EventHint(Hint hint);
public delegate void EventSupport(ISupport support);
public enum SupportAlignments {
    Perpendicular,
    Inline,
    Horizontal,
    Vertical,
    none,
    ClockwiseUp = Vertical
}



/// <summary>
/// The three axes describe an orientation in space; this interface does not enforce that they are
/// unit length or mutually perpendicular.
/// </summary>
public interface ICoorSys {
    IVector xDir { get;  }
    IVector yDir { get; }
    IVector zDir { get; }
}

public interface IVector {
    double X { get; }
    double Y { get; }
    double Z { get; }
    /// <summary>
    /// Cross follows the right-hand rule, so the result is perpendicular to both vectors and its
    /// order matters: a×b equals -(b×a).
    /// </summary>
    IVector Cross (IVector v);
    double Length { get; }
}


public interface IPoint {
    double X { get; }
    double Y { get; }
    double Z { get; }
}

public interface IConnectionPoint : IPoint {
    ICoorSys Orientation { get; }
}

/// <summary>
/// IPoint is already inherited through IConnectionPoint, so listing it again adds no members.
/// </summary>
public interface IBuildingConnectionPoint : IConnectionPoint, IPoint {
    string StructureDetails { get; }
    string Beam { get; }
    int ConnectionPartType { get; }
}

public interface IPipe : IConnectionPoint, IPoint {
    double Diameter { get; set; }
    int Temperature { get; set; }
    int Insulation { get; set; }
    IVector Movement { get; set; }

    double Load { get; set; }
    /// <summary>
    /// Marks whether Load is the hot load rather than the cold load.
    /// </summary>
    bool IsHotLoad { get; set; }


    // Angle of pipe measured in Z direction
    double Zangle { get; }
}


public interface IAngle {
    double Degrees { get; }
    double Radians { get; }

}



public interface IPart {
    string PartNo { get;  }                 // IN: Part Number
    /// <summary>
    /// No comment in this interface gives the unit or meaning of E_Dim, so confirm both before
    /// deriving values from it.
    /// </summary>
    double E_Dim { get;  }
    IPoint Position { get;  }               // SYS: Position where Part is drawn
    IPoint Offset3DFromPipeCenter { get; }  // SYS: calced from L3D value from Catalog
    ICoorSys CoorSys { get;  }              // SYS: calced
    string Description { get;  }            // IN: Description from XML
    string Dimension { get;  }              // IN: Dimension from XML (@PPP62@H82xW33.1@)
    string OrderPartNo { get;  }            // IN: OrderPartNo from XML / blank for anchor
    double Weight { get;  }                 // IN: Weight from XML
    string Material { get;  }               // IN: from CAD
    int No { get;  }                        // IN: assembly position
    int Ori { get;  }                       // IN: 0 part points towards Pipe
    int Rot90 { get;  }                     // SYS: calced
    int Ori_Bottom { get;  }                // IN: orientation for *bottom of structure
    int TopCon { get;  }                    // SYS: temps of upper connection
    int BotCon { get;  }                    // SYS: temps of lower connection

    double Width { get;  }                  // IN: Dimension from*Station, for POU01

    double PipeDiameter { get; }            // IN: Pipe Outer Diameter
    double Preset { get;  }                 // IN: preset
    double Length { get;  }                 // IN: Dimension from*Station, for POU01
    double DB_Width { get; }                // IN: Dimension from*Station, for POU01
    double ActTrvl { get;  }                // IN: for Cold load calculation for lower part alignment
    bool WithLug { get; }                   // indicates if a part has an attached lug
}

public interface IParamDef {
    Type Type { get; }
    object Value { get; set; }
}
public interface IPart2 : IPart {
    IReadOnlyDictionary<string, IParamDef> Parameters { get; }

    /// <summary>
    /// The indexer returns an untyped object; prefer the typed getters when the parameter's type
    /// matters.
    /// </summary>
    object this[string ParameterName] { get; }
    IEnumerable<string> ParameterNames { get; }

    bool ParameterExist (string ParameterName);
    /// <summary>
    /// The value is checked against the Type held in the matching IParamDef of Parameters.
    /// </summary>
    object GetParamValueTypeChecked (string ParamName);
    /// <summary>
    /// The nullable return lets a caller tell a missing or mistyped parameter apart from a real
    /// zero.
    /// </summary>
    double? GetParamDoubleValue (string ParamName);
    int? GetParamIntValue (string ParamName);
    string GetParamStringValue (string ParamName);
}

/// <summary>
/// Listeners must subscribe to NewSupport, Hint, Log and Exception before calling Build, since the
/// events are raised while the build runs.
/// </summary>
public interface IFactory {
    event EventSupport NewSupport;
    event EventHint Hint;
    event EventLog Log;
    event EventException Exception;
    /// <summary>
    /// Build returns nothing, so results reach the caller only through the NewSupport, Hint, Log
    /// and Exception events.
    /// </summary>
    void Build ();
}

public interface ISupport {
    int ConfigurationNumber { get; }
    /// <summary>
    /// A mutable List is exposed, so callers can change the support's contents in place.
    /// </summary>
    List<double> InternalHeights { get; }
    List<IPart> PartList { get; }
    string LicadDrwNo { get; }
    string HangerMarkNo { get; }
    double HotLoad { get; }
    /// <summary>
    /// Tells whether the input load was given as the hot load, which decides which of HotLoad and
    /// ColdLoad comes from input.
    /// </summary>
    bool InputLoadIsHotLoad { get; }
    IPipe Pipe { get; }
    double ColdLoad { get; }
    double HydroLoad { get; }

    int Height { get; }
    string CustomerDrawingNumber { get; }
    double Movement3D { get; }
    double PresetPosition { get; }
    double SpringRate { get; }
    int RevisionNumber { get; }
    double Width { get; }
    double WidthDB { get; }
    List<IConnectionPoint> BuildingConnectionPoints { get; }
    string CatalogKind { get; }
    string Catalog { get; }
    int ForceDeviation { get; }
    double WorkingRange { get; }

    double DYN_LOAD_Hnormal { get; }
    double DYN_LOAD_Hemergency { get; }
    double DYN_LOAD_Hfaulted { get; }
    double DYN_WEG_POS { get; }
    double DYN_WEG_NEG { get; }
    double DYN_TRAVEL { get; }
    double PresetLoad { get; }  // POU02 Force with travel at preset position
    double InputLoad { get; }   // POU02 Force input via interface, not yet returned from API
    double DYN_BLOCKPOS { get; }
    double DYN_WEG_HOR { get; }
    double DYN_WEG_LAT { get; }
    IVector zDirection { get; }  // zDir of hanger on its measured position


    long ProjectID { get; set; }
    string ProjectDatabase { get; set; }
    SupportAlignments Alignment { get; }

}
