namespace DRALAVIK.BricsCAD.Plugin.Jig
{
  using System.ComponentModel.Design;

  using Bricscad.EditorInput;

  using Teigha.Geometry;

  using L3D = DRALAVIK.Support.L3D;
  using Application = Bricscad.ApplicationServices.Application;
  using JigPromptPointOptions = Bricscad.EditorInput.JigPromptPointOptions;
  using Point3d = Teigha.Geometry.Point3d;
  using TdPlugin = DRALAVIK.BricsCAD.Plugin;
  using USupport = DRALAVIK.Support.Classes;
  using Vector3d = Teigha.Geometry.Vector3d;

  /// <summary>
  /// Jig to get an edge point between trapeze and support
  /// </summary>
  public class TrapezeEdgePoint_Conf5 : DRALAVIK.BricsCAD.Plugin.Jig.Template
  {
    /// <summary>
    /// Container for jigPointOptions
    /// </summary>
    protected internal JigPromptPointOptions jigOpt;

    private double m_PipeDiameter;
    private double m_Min_YOffset;
    private double m_Max_YOffset;

    private double m_Min_ZOffset;
    private double m_Max_ZOffset;

    private int SamplerCallCounter = 0;

    /// <summary>
    /// Construct a jig to get a edge point between trapeze and support
    /// </summary>
    /// <param name="ActiveDoc">current AutoCAD Document</param>
    /// <param name="ActiveEditor">current AutoCAD Editor</param>
    /// <param name="dba">Database access</param>
    /// <param name="PipeCenterPt">the pipe center on the XY plane</param>
    /// <param name="SupportOrientation">the orientation of the support</param>
    /// <param name="_PipeDiameter">PipeDiameter</param>
    /// <param name="RotMat">transform matrix for make the X-axes in support direction</param>
    /// <param name="Min_YOffset">Min edge width</param>
    /// <param name="Max_YOffset">Max edge width</param>
    /// <param name="Min_ZOffset">Min edge widh</param>
    /// <param name="Max_ZOffset">Max edge width</param>
    public TrapezeEdgePoint_Conf5(int ConfigNo, string PipeKind, Bricscad.ApplicationServices.Document ActiveDoc, Bricscad.EditorInput.Editor ActiveEditor, DatabaseAccess dba, Point3d PipeCenterPt, Vector3d SupportOrientation,
                                  double _PipeDiameter, Matrix3d RotMat, double Min_YOffset, double Max_YOffset, double Min_ZOffset, double Max_ZOffset)
        : base(ConfigNo, PipeKind, ActiveDoc, ActiveEditor, dba)
    {
      // Limits arrive in millimetres and are converted once, so all later comparisons are in
      // drawing units.
      this.m_Min_YOffset = Min_YOffset * this.m_scaleFactor_MM2AcadUnits;
      this.m_Max_YOffset = Max_YOffset * this.m_scaleFactor_MM2AcadUnits;

      this.m_Min_ZOffset = Min_ZOffset * this.m_scaleFactor_MM2AcadUnits;
      this.m_Max_ZOffset = Max_ZOffset * this.m_scaleFactor_MM2AcadUnits;

      if (ConfigNo == 4)
      {
        this.m_JigMessage = DRALAVIK.BricsCAD.Plugin.Properties.Resources.SelectFirstBuildingConnectionPointOrientat2;
      }
      else
      {
        this.m_JigMessage = DRALAVIK.BricsCAD.Plugin.Properties.Resources.SelectTrapezePoint2;
      }
      // Create a jigOptions for jigging positions
      this.jigOpt = new JigPromptPointOptions();
      this.jigOpt.Message = System.Environment.NewLine + this.m_JigMessage;
      this.jigOpt.UserInputControls = UserInputControls.Accept3dCoordinates;
      this.jigOpt.Keywords.Add("X");
      this.jigOpt.Keywords.Add("Y");
      this.m_PipeDiameter = _PipeDiameter;
      this.m_PipeKind = PipeKind;
      this.m_RotMat = RotMat;
      // The build direction defaults to X until the user enters the Y keyword.
      this.m_BuildDir = Vector3d.XAxis;
      this.m_SupportOri = SupportOrientation;
      this.m_PipeCenterPoint = PipeCenterPt;
    }

    /// <summary>
    /// Runs the jig until a point is entered or the input is cancelled
    /// </summary>
    /// <returns>true if a point was entered</returns>
    public bool StartJig()
    {
      PointMonitorEventHandler monitorhandler = new PointMonitorEventHandler(this.MyPointMonitorEventHandler);
      // The monitor is attached only for the drag and removed in finally, even when Drag throws.
      this.m_ed.PointMonitor += monitorhandler;
      try
      {
        bool blockPtEntered = false;
        PromptPointResult result;
        // A keyword only switches the build direction, so the prompt repeats. OK or any other
        // status ends the loop.
        do
        {
          result = this.m_ed.Drag(this) as PromptPointResult;
          if (result.Status == PromptStatus.OK)
          {
            this.m_EnteredPoint = result.Value;
            blockPtEntered = true;
          }
        } while (result.Status == PromptStatus.Keyword);

        // Cancel or other non-OK results return false and leave m_EnteredPoint unchanged.
        return blockPtEntered;
      }
      catch (System.Exception exc)
      {
        GlobalFunctions.LogAndPrint(exc);
        return false;
      }
      finally
      {
        this.m_ed.PointMonitor -= monitorhandler;
      }
    }

    public Vector3d ConPtDir
    {
      get
      {
        return this.m_BuildDir;
      }
    }

    public double Width
    {
      get
      {
        return this.m_width;
      }
    }

    /// <summary>
    /// Get the low or right edge point of support
    /// </summary>
    public Point3d TrapezeEdgePoint
    {
      get;
      private set;
    }

    private Point3d lastpt = Point3d.Origin;
    private Point3d m_SampledPt = Point3d.Origin;

    protected void MyPointMonitorEventHandler(object sender, PointMonitorEventArgs e)
    {
      // Without a computed point there is nothing to show, so lastpt keeps its previous value.
      if (!e.Context.PointComputed)
        return;

      this.lastpt = e.Context.ComputedPoint;

      try
      {
        // Local frame: X along the support, Y horizontal across it, Z up. If the support
        // orientation is parallel to Z, this cross product is zero and the frame is degenerate.
        Vector3d v = Vector3d.ZAxis.CrossProduct(this.m_SupportOri);
        Matrix3d mat = Matrix3d.AlignCoordinateSystem(this.m_PipeCenterPoint, this.m_SupportOri, v, Vector3d.ZAxis,
                                                      Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
        Point3d tmpPt = this.lastpt.TransformBy(mat);
        double z = tmpPt.Z;
        // The trapeze is symmetric about the pipe center, so the width is twice the side offset.
        // For example, Y = -150 gives a width of 300.
        double width = System.Math.Abs(tmpPt.Y) * 2;
        string format = "F0";
        // A scale of 1.0 means the drawing is in millimetres, so whole numbers are shown. Other
        // units get three decimals.
        if (this.m_scaleFactor_MM2AcadUnits == 1.0)
        {
          z = System.Math.Round(z);
          width = System.Math.Round(width);
        }
        else
          format = "F3";

        e.AppendToolTipText(string.Format(DRALAVIK.BricsCAD.Plugin.Properties.Resources.X0_Support_information_Trapeze_Offset_X1_Width_X2, System.Environment.NewLine, z.ToString(format),
            width.ToString(format)));
      }
      catch (System.Exception exc)
      {
        GlobalFunctions.LogAndPrint(exc);
      }
    }

    /// <summary>
    /// Could be used to update the status of the jig based on the cursor/tablet input
    /// </summary>
    /// <param name="prompts"></param>
    /// <returns></returns>
    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
      try
      {
        this.SamplerCallCounter++;
        GlobalFunctions.LogAndPrint($"TrapezeEdgePoint_Conf5.Sampler: call counter = {this.SamplerCallCounter}");
        // This is the position of the previous sample; lastpt takes the acquired point below.
        Point3d curPosition = this.m_SampledPt;
        PromptPointResult result = prompts.AcquirePoint(this.jigOpt);
        if (result.Status == PromptStatus.Keyword)
        {
          // Keywords other than X and Y leave the build direction as it was.
          if (result.StringResult == "X")
          {
            this.m_BuildDir = Vector3d.XAxis;
          }
          else if (result.StringResult == "Y")
          {
            this.m_BuildDir = Vector3d.YAxis;
          }
          return SamplerStatus.OK;
        }
        if (result.Status == PromptStatus.OK)
        {
          this.lastpt = result.Value;
          // Moves under 0.001 drawing units are ignored to avoid redrawing for the same position.
          if ((this.lastpt - curPosition).Length < 0.001)
          {
            return SamplerStatus.NoChange;
          }
          this.m_SampledPt = this.lastpt;
          Point3d tmpPt1;
          Matrix3d mat;
          double tmpEdgPt;

          try
          {
            mat = Matrix3d.AlignCoordinateSystem(this.m_PipeCenterPoint, this.m_SupportOri, Vector3d.ZAxis.CrossProduct(this.m_SupportOri), Vector3d.ZAxis,
                                                 Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
            tmpPt1 = this.lastpt.TransformBy(mat);
            GlobalFunctions.LogAndPrint($"tmpPt1.Y = {System.Math.Round(tmpPt1.Y / this.m_scaleFactor_MM2AcadUnits)}");
          }
          catch (System.Exception exc)
          {
            GlobalFunctions.LogAndPrint(exc);
            // If the frame cannot be built, the whole drag is cancelled rather than keeping a
            // stale point.
            return SamplerStatus.Cancel;
          }
          tmpEdgPt = System.Math.Abs(tmpPt1.Y);

          // A pick is rejected only when both the half-width and the Z offset are out of range. If
          // one is in range, the other is clamped to its nearest limit.
          if (!(this.m_Min_YOffset <= tmpEdgPt && tmpEdgPt <= this.m_Max_YOffset) &&
              !(this.m_Min_ZOffset <= tmpPt1.Z && tmpPt1.Z <= this.m_Max_ZOffset))
          {
            return SamplerStatus.NoChange;
          }
          tmpEdgPt = System.Math.Min(System.Math.Max(tmpEdgPt, this.m_Min_YOffset), this.m_Max_YOffset);
          tmpPt1 = new Point3d(tmpPt1.X, tmpPt1.Y < 0 ? -tmpEdgPt : tmpEdgPt,
                               System.Math.Min(System.Math.Max(tmpPt1.Z, this.m_Min_ZOffset), this.m_Max_ZOffset));
          if (this.m_Min_YOffset <= tmpEdgPt && tmpEdgPt <= this.m_Max_YOffset)
          {
            this.m_width = tmpEdgPt * 2;
          }

          if (this.m_Min_ZOffset <= tmpPt1.Z && tmpPt1.Z <= this.m_Max_ZOffset)
          {
            this.m_Trapeze2zOffset = tmpPt1.Z;
            // The E dimension is the offset plus 500 mm in drawing units. For example, at scale
            // 1.0 a Z of 200 gives 700.
            this.m_SupportEdim = this.m_Trapeze2zOffset + 500 * this.m_scaleFactor_MM2AcadUnits;
          }
          // X is dropped so the edge point lies in the plane through the pipe center across the
          // support.
          tmpPt1 = new Point3d(0D, tmpPt1.Y, tmpPt1.Z);
          // Transform the point from the support coordinate system back to world coordinates
          Matrix3d mat1 = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                         this.m_PipeCenterPoint, this.m_SupportOri, Vector3d.ZAxis.CrossProduct(this.m_SupportOri), Vector3d.ZAxis);
          // This uses the inverse of the frame used above, so the edge point is back in world
          // coordinates.
          this.TrapezeEdgePoint = tmpPt1.TransformBy(mat1);

          return SamplerStatus.OK;
        }
        // Statuses other than OK and Keyword leave the jig unchanged.
        return SamplerStatus.NoChange;
      }
      catch (System.Exception exc)
      {
        GlobalFunctions.LogAndPrint(exc);
        return SamplerStatus.Cancel;
      }
    }
  }
}
