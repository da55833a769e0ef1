/*
 * Turns a table of Schellen_Typ36 rows into Typ36 objects. Each Daten_Typ_36 element found in Data
 * becomes one Typ36. Its Typ text is passed through unchanged, and its LGmin, LGmax and E_1 to E_8
 * texts are converted to integers by ToInt. The query is deferred, so the XML is read again each
 * time the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DRALAVIK.S3D.Content.Support.Symbols.Data;

internal static partial class Clamps {

  /// <summary>
  /// Typ36 reads its rows from this document, not from the xml string directly.
  /// </summary>
  private static readonly XDocument Data;
  /// <summary>
  /// Six rows with Typ 0 to 5. The E values carry leading spaces, which ToInt tolerates.
  /// </summary>
  private static readonly string xml = $@"
<data>
  <Schellen_Typ36>
    <Daten_Typ_36>
      <Typ>0</Typ>
      <LGmin>30</LGmin>
      <LGmax>100</LGmax>
      <E_1>     24</E_1>
      <E_2>     28</E_2>
      <E_3>     30</E_3>
      <E_4>     33</E_4>
      <E_5>     34</E_5>
      <E_6>     36</E_6>
      <E_7>     38</E_7>
      <E_8>     40</E_8>
    </Daten_Typ_36>
    <Daten_Typ_36>
      <Typ>1</Typ>
      <LGmin>30</LGmin>
      <LGmax>100</LGmax>
      <E_1>     26</E_1>
      <E_2>     28</E_2>
      <E_3>     31</E_3>
      <E_4>     34</E_4>
      <E_5>     35</E_5>
      <E_6>     38</E_6>
      <E_7>     40</E_7>
      <E_8>     42</E_8>
    </Daten_Typ_36>
    <Daten_Typ_36>
      <Typ>2</Typ>
      <LGmin>60</LGmin>
      <LGmax>150</LGmax>
      <E_1>     26</E_1>
      <E_2>     28</E_2>
      <E_3>     31</E_3>
      <E_4>     34</E_4>
      <E_5>     35</E_5>
      <E_6>     38</E_6>
      <E_7>     40</E_7>
      <E_8>     42</E_8>
    </Daten_Typ_36>
    <Daten_Typ_36>
      <Typ>3</Typ>
      <LGmin>60</LGmin>
      <LGmax>150</LGmax>
      <E_1>     26</E_1>
      <E_2>     28</E_2>
      <E_3>     31</E_3>
      <E_4>     34</E_4>
      <E_5>     35</E_5>
      <E_6>     38</E_6>
      <E_7>     40</E_7>
      <E_8>     42</E_8>
    </Daten_Typ_36>
    <Daten_Typ_36>
      <Typ>4</Typ>
      <LGmin>100</LGmin>
      <LGmax>150</LGmax>
      <E_1>     26</E_1>
      <E_2>     28</E_2>
      <E_3>     31</E_3>
      <E_4>     34</E_4>
      <E_5>     35</E_5>
      <E_6>     38</E_6>
      <E_7>     40</E_7>
      <E_8>     42</E_8>
    </Daten_Typ_36>
    <Daten_Typ_36>
      <Typ>5</Typ>
      <LGmin>100</LGmin>
      <LGmax>150</LGmax>
      <E_1>     26</E_1>
      <E_2>     28</E_2>
      <E_3>     31</E_3>
      <E_4>     34</E_4>
      <E_5>     35</E_5>
      <E_6>     38</E_6>
      <E_7>     40</E_7>
      <E_8>     42</E_8>
    </Daten_Typ_36>
  </Schellen_Typ36>
</data>
";

  /// <summary>
  /// Arguments follow the element order Typ, LGmin, LGmax, E_1 to E_8. If a row lacks one of these
  /// children, Element returns null and reading Value throws NullReferenceException.
  /// </summary>
  public static IEnumerable<Typ36> Typ36 => (Data?
    .Descendants("Schellen_Typ36")
    .Elements("Daten_Typ_36"))
    .Select(Typ36Data => new Typ36(
      Typ36Data.Element("Typ").Value,
      Typ36Data.Element("LGmin").Value.ToInt(),
      Typ36Data.Element("LGmax").Value.ToInt(),
      Typ36Data.Element("E_1").Value.ToInt(),
      Typ36Data.Element("E_2").Value.ToInt(),
      Typ36Data.Element("E_3").Value.ToInt(),
      Typ36Data.Element("E_4").Value.ToInt(),
      Typ36Data.Element("E_5").Value.ToInt(),
      Typ36Data.Element("E_6").Value.ToInt(),
      Typ36Data.Element("E_7").Value.ToInt(),
      Typ36Data.Element("E_8").Value.ToInt()
    ));

    /// <summary>
    /// int.TryParse with default styles accepts surrounding whitespace, so "     24" gives 24. Text
    /// that is empty or not a number gives 0 instead of throwing.
    /// </summary>
    private static int ToInt(this string s)
      => int.TryParse(s, out var i) ? i : 0;
}
