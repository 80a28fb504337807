using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Geometry;
using IronPython.Modules;
using IronPython.Runtime;
using IronPython.Runtime.Operations;
using Karta.MapLabeling.AutoLabelPlacement;
using log4net;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class PeakSymbol : Symbol {
    private System.Func<PeakSymbol, PaintingContext, bool> _before_paint;
  
  
    // instance vars
    private System.Func<Peak, PaintingContext, string> nameLabelingFunc;
    private System.Func<Peak, PaintingContext, string> elevationLabelingFunc;
    private PeakLabelPlacementStrategy labelPlacementStrategy;
  
    private List<Peak> peaks = new List<Peak>();
    private PaintStyle nameStyle = new PaintStyle();
    private PaintStyle elevationStyle = new PaintStyle();
    private PaintStyle iconStyle = new PaintStyle();
    private float maxNameLabelWidth = 7.0f;
    private float nameLabelOffset = 5.0f;
    private float elevationLabelOffset = 4.0f;
    private float peakIconSize = 4.0f;
  
    public PeakSymbol(string name, int srid) : base(name, srid) {
      paint_cycle = 800;
      labelPlacementStrategy = new PeakLabelPlacementStrategy(Map.TextFormatterFactory);
  
      nameStyle.font_family = "Cambria";
      nameStyle.font_italic = true;
      nameStyle.font_size = 10.0f;
  
      elevationStyle.font_family = "Cambria";
      elevationStyle.font_italic = true;
      elevationStyle.font_size = 8.0f;
    }
  
    #region Properties

    public override BoundingBox bounding_box {
      get {
        var bbox = new BoundingBox(srid);
        foreach (Peak peak in peaks) {
          bbox.extend_with(peak.location);
        }
        return bbox;
      }
    }

    public System.Func<PeakSymbol, PaintingContext, bool> before_paint { get { return _before_paint; } set { _before_paint = value; } }

    public System.Func<Peak, PaintingContext, string> name_label_func { get { return nameLabelingFunc; } set { nameLabelingFunc = value; } }

    public System.Func<Peak, PaintingContext, string> elevation_label_func { get { return elevationLabelingFunc; } set { elevationLabelingFunc = value; } }

    public PaintStyle name_style { get { return nameStyle; } set { nameStyle = value; } }

    public PaintStyle elevation_style { get { return elevationStyle; } set { elevationStyle = value; } }

    public PaintStyle icon_style { get { return iconStyle; } set { iconStyle = value; } }

    public float max_name_label_width { get { return maxNameLabelWidth; } set { maxNameLabelWidth = value; } }

    public float name_label_offset { get { return nameLabelOffset; } set { nameLabelOffset = value; } }

    public float elevation_label_offset { get { return elevationLabelOffset; } set { elevationLabelOffset = value; } }

    public float icon_size { get { return peakIconSize; } set { peakIconSize = value; } }
    #endregion
  
    public override Symbol clone_for_rendering() {
      PeakSymbol cloned = new PeakSymbol(name, srid);
      CopyToClone(cloned);
      cloned.peaks = new List<Peak>(peaks);
      cloned.nameStyle = this.nameStyle.clone();
      cloned.elevationStyle = this.elevationStyle.clone();
      cloned.iconStyle = this.iconStyle.clone();
      cloned._before_paint = _before_paint;
      cloned.nameLabelingFunc = nameLabelingFunc;
      cloned.elevationLabelingFunc = elevationLabelingFunc;
      cloned.maxNameLabelWidth = maxNameLabelWidth;
      cloned.nameLabelOffset = nameLabelOffset;
      cloned.elevationLabelOffset = elevationLabelOffset;
      cloned.peakIconSize = peakIconSize;
      return cloned;
    }
  
    public void add_peak(Point location, string name, double elevation) {
      peaks.Add(new Peak(location, name, elevation));
    }
  
    public override void paint(PaintingContext context) {
      {
        if (before_paint != null && !(before_paint(this, context))) {
          return;
        }
        MapProjection proj = context.get_projection(srid);
        var peakPositions = new List<ViewPoint>();
        {
          foreach (Peak peak in peaks) {
            peakPositions.Add(proj.project(peak.location));
          }
        }
        context.set_style(iconStyle);
        checked {
          for (int i = 0; i < peaks.Count; ++i) {
            Peak peak = peaks[i];
            ViewPoint mapPosition = proj.project(peak.location);
            context.draw_circle(PaintOperation.BOTH, mapPosition.x, mapPosition.y, (peakIconSize / 2.0f));
          }
        }
        context.set_style(nameStyle);
        float nameWidth = nameStyle.font_size * maxNameLabelWidth;
        checked {
          for (int i = 0; i < peaks.Count; ++i) {
            Peak peak = peaks[i];
            string peakName;
            if (nameLabelingFunc != null) {
              peakName = nameLabelingFunc(peak, context);
            } else {
              peakName = peak.name;
            }
            if (!(String.IsNullOrEmpty(peakName))) {
              ViewPoint mapPosition = proj.project(peak.location);
              context.draw_text(peakName, mapPosition.x, (mapPosition.y - nameLabelOffset), nameWidth, Alignment.CENTER, Alignment.FAR);
            }
          }
        }
        context.set_style(elevationStyle);
        checked {
          for (int i = 0; i < peaks.Count; ++i) {
            Peak peak = peaks[i];
            string elevationString;
            if (elevationLabelingFunc != null) {
              elevationString = elevationLabelingFunc(peak, context);
            } else {
              elevationString = ((int) Math.Round((double) peak.elevation, 0)).ToString(CultureInfo.InvariantCulture);
            }
            if (!(String.IsNullOrEmpty(elevationString))) {
              ViewPoint mapPosition = proj.project(peak.location);
              context.draw_text(elevationString, mapPosition.x, (mapPosition.y + elevationLabelOffset), int.MaxValue, Alignment.CENTER, Alignment.NEAR);
            }
          }
        }
      }
    }
  
  
  
    public override void collect_labels(LabelPlacementProblem labels, PaintingContext context) {
      if (before_paint != null && !(before_paint(this, context))) {
        return;
      }
      float nameWidth = nameStyle.font_size * maxNameLabelWidth;
      labelPlacementStrategy.SetStyling(name_style.Inner, elevation_style.Inner, nameWidth, nameLabelOffset, elevationLabelOffset, peakIconSize, peakIconSize);
      MapProjection proj = context.get_projection(srid);
      foreach (Peak peak in peaks) {
        ViewPoint peakLocation = proj.project(peak.location);
        if (context.is_visible(peakLocation, 300.0f)) {
          string peakName;
          if (nameLabelingFunc != null) {
            peakName = nameLabelingFunc(peak, context);
          } else {
            peakName = peak.name;
          }
          string peakElevation = null;
          if (elevationLabelingFunc != null) {
            peakElevation = elevationLabelingFunc(peak, context);
          } else if (peak.elevation.HasValue) {
            peakElevation = ((int) Math.Round((double) peak.elevation, 0)).ToString(CultureInfo.InvariantCulture);
          }
          var label = new PeakLabel(this, peakName, peakElevation, peakLocation.ToPointF2(), labelPlacementStrategy);
          labels.AddLabel(label);
        }
      }
    }
  
    public override void paint_labels(LabelPlacementSolution labels, PaintingContext context) {
      context.set_style(iconStyle);
      foreach (ILabelPlacement labelPlacement in labels.EnumerateLabelsForMapElement(this)) {
        var peakLabel = (PeakLabel) labelPlacement.Label;
        context.draw_circle(PaintOperation.BOTH, peakLabel.PeakLocation.X, peakLabel.PeakLocation.Y, (peakIconSize / 2.0f));
      }
      float nameWidth = nameStyle.font_size * maxNameLabelWidth;
      context.set_style(nameStyle);
      foreach (PeakLabelPlacement peakLabelPlacement in labels.EnumerateLabelsForMapElement(this)) {
        var peakLabel = (PeakLabel) peakLabelPlacement.Label;
        if (peakLabel.HasName && !(peakLabelPlacement.IsNameHidden)) {
          IPointF2 nameInBBoxTL;
          Alignment nameAlignment = AlignLabel(peakLabelPlacement.NamePositionAngle, peakLabelPlacement.NameHorizontalPosition, peakLabelPlacement.NameLabelMbr, out nameInBBoxTL);
          context.draw_text(peakLabel.PeakName, nameInBBoxTL.X, nameInBBoxTL.Y, nameWidth, nameAlignment, Alignment.CENTER);
        }
      }
      context.set_style(elevationStyle);
      foreach (PeakLabelPlacement peakLabelPlacement in labels.EnumerateLabelsForMapElement(this)) {
        var peakLabel = (PeakLabel) peakLabelPlacement.Label;
        if (peakLabel.HasElevation && !(peakLabelPlacement.IsElevationHidden)) {
          IPointF2 elevationInBBoxTL;
          Alignment elevationAlignment = AlignLabel(peakLabelPlacement.ElevationPositionAngle, peakLabelPlacement.ElevationHorizontalPosition, peakLabelPlacement.ElevationLabelMbr, out elevationInBBoxTL);
          context.draw_text(peakLabel.PeakElevation, elevationInBBoxTL.X, elevationInBBoxTL.Y, int.MaxValue, elevationAlignment, Alignment.CENTER);
        }
      }
    }
  
    public override void register_painting_slots(PaintingSlots paintingSlots) {
      paintingSlots.add_slot(this, paint_cycle, 0, false);
    }
  
    private static Alignment AlignLabel(int angle, float horizontalPosition, Bounds2 labelBBox, out IPointF2 labelPoint) {
      Alignment alignment;
      if (angle > 90 && angle < 270) {
        alignment = Alignment.FAR;
      } else if (angle == 90 || angle == 270) {
        if (horizontalPosition < 0.4) {
          alignment = Alignment.NEAR;
        } else if (horizontalPosition > 0.6) {
          alignment = Alignment.FAR;
        } else {
          alignment = Alignment.CENTER;
        }
      } else {
        alignment = Alignment.NEAR;
      }
      switch (alignment) {
        case Alignment.NEAR:
          labelPoint = new PointF2((float) labelBBox.MinX, (float) labelBBox.Center.Y);
          break;
        case Alignment.CENTER:
          labelPoint = new PointF2((float) labelBBox.Center.X, (float) labelBBox.Center.Y);
          break;
        case Alignment.FAR:
          labelPoint = new PointF2((float) labelBBox.MaxX, (float) labelBBox.Center.Y);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      return alignment;
    }

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
