/*
 * Holds two L3DX texts for the OLE tests. Static is a complete LICADDATA document: an information
 * block, technical data with static loads and one catalogue, the support geometry, and a parts
 * list of two parts, the second written with fewer elements and no units. Dynamic is built from
 * Static: everything before <Static>, then a <Dynamic> block with loads, movement, pipe diameter,
 * working range and piston position, then everything after </Static>. The dynamic block therefore
 * replaces the static one and the rest stays the same.
 */
namespace DRALAVIK.Tests.OLE
{
    /// <summary>
    /// Hand-written L3DX documents, as LICAD answers them or writes them to a .l3dx file.
    /// </summary>
    static class L3dxSamples
    {
        /// <summary>
        /// Some values test conversion. Height 800.7 and ForceDeviation 5.9 are read back as 800
        /// and 5, the catalogue text 2020 MN splits into catalogue and kind, and the clamp's Yes
        /// and No flags become 1 and 0.
        /// </summary>
        public const string Static = @"<?xml version=""1.0"" encoding=""utf-8""?>
<LICADDATA>
  <Information><Version>1.0</Version><Generated>2024-05-06T07:08:09</Generated><FileCreator Version=""13.0"">LICAD</FileCreator></Information>
  <Support>
    <TechnicalData>
      <LICADDrawingNo>0001-3-00043</LICADDrawingNo>
      <HangerMarkNo>HM-001</HangerMarkNo>
      <CustomerDrawingNo>CUST-42</CustomerDrawingNo>
      <FileCreator Version=""13.0"">LICAD</FileCreator>
      <SupportCreator Version=""13.0"">LICAD</SupportCreator>
      <Static>
        <InputLoad Units=""N"" Name=""Hot"">5000</InputLoad>
        <HotLoad Units=""N"">5000</HotLoad>      <ColdLoad Units=""N"">4800</ColdLoad>
        <PresetLoad Units=""N"">0</PresetLoad>   <HydroLoad Units=""N"">0</HydroLoad>
        <Springrate Units=""N/mm"">12.5</Springrate>
        <PresetPosition Units=""mm"">0</PresetPosition>
        <PipeDiameter Units=""mm"">219.1</PipeDiameter>
        <TotalTravel Units=""mm"">10</TotalTravel>
        <ForceDeviation Units=""%"">5.9</ForceDeviation>
      </Static>
      <Catalogues><Catalogue Value=""2"">2020 MN</Catalogue><Selected>2</Selected></Catalogues>
    </TechnicalData>
    <Data>
      <Height Units=""mm"">800.7</Height>
      <Width><Input Units=""mm"">0</Input><Database Units=""mm"">0</Database></Width>
      <PipeCenter><X Units=""mm"">1000</X><Y Units=""mm"">2000</Y><Z Units=""mm"">3000</Z></PipeCenter>
    </Data>
    <PartList>
      <Part>
        <PartNo>431220</PartNo><OrderPartNo>431220</OrderPartNo>
        <VerticalFip>No</VerticalFip><WithBottomConnection>Yes</WithBottomConnection>
        <E Units=""mm"">120</E><PipeDiameter Units=""mm"">219.1</PipeDiameter>
        <Width Units=""mm"">0</Width><WidthDB Units=""mm"">0</WidthDB>
        <Offset><X>0</X><Y>0</Y><Z>0</Z></Offset>
        <Counter>1</Counter><Weight Units=""kg"">4.2</Weight>
        <Material>S235</Material><Description>Pipe clamp</Description>
        <OrderDetails Units=""pcs"">1</OrderDetails>
        <Orientation><Xdir><X>1</X><Y>0</Y><Z>0</Z></Xdir><Zdir><X>0</X><Y>0</Y><Z>1</Z></Zdir></Orientation>
      </Part>
      <Part>
        <PartNo>660120</PartNo><OrderPartNo>660120</OrderPartNo>
        <HorizontalRotateBy90>Yes</HorizontalRotateBy90>
        <E>600</E><PipeDiameter>0</PipeDiameter><Width>0</Width><WidthDB>0</WidthDB>
        <Offset><X>0</X><Y>0</Y><Z>120</Z></Offset>
        <Counter>2</Counter><Weight>1.5</Weight><Material>S235</Material><Description>Threaded rod</Description>
      </Part>
    </PartList>
  </Support>
</LICADDATA>";

        /// <summary>The same support with dynamic input data (a shock absorber).</summary>
        public static readonly string Dynamic = Static.Substring(0, Static.IndexOf("<Static>")) + @"<Dynamic>
        <Load_H_Normal>100</Load_H_Normal><Load_H_Emergency>200</Load_H_Emergency><Load_H_Faulted>300</Load_H_Faulted>
        <Movement><Positive>5</Positive><Negative>7</Negative></Movement>
        <PipeDiameter>168.3</PipeDiameter><TravelWorkingRange>150</TravelWorkingRange><PistonPosition>75</PistonPosition>
      </Dynamic>" + Static.Substring(Static.IndexOf("</Static>") + "</Static>".Length);
    }
}
