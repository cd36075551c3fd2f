/*
 * Draws a scrollable line chart of integer samples in a WPF element. A single DrawingVisual child
 * holds the grid and curve, and DrawContent rebuilds it when data is set, the horizontal offset
 * changes or the size changes. OnRender only paints the white background beneath that child.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCtool_ELMEREX
{
    public class myCurve : FrameworkElement
    {
        static int Top_Val_Max = 100, Top_Val_Min = 0;
        static int X_PrimaryGrid = 20, Y_PrimaryGrid = 20;
        static int Bottom = 30;
        DrawingVisual Layer = null;

        double y_scale;
        List<Visual> visuals = new List<Visual>();

        List<int> list_points;

        double offset_x = 0;
        Pen pen = new Pen(Brushes.Green, 2),// 主线
            primarygrid_pen = new Pen(Brushes.Black, 1),
            secondgrid_pen = new Pen(Brushes.Gray, 1);// 标尺   
        public myCurve()
        {
            // Frozen pens cannot change and can be reused across every redraw.
            pen.Freeze();
            primarygrid_pen.Freeze();
            secondgrid_pen.Freeze();

            Layer = new DrawingVisual();
            visuals.Add(Layer);
            AddVisualChild(Layer);
        }

        public void SetupData(List<int> points)
        {
            list_points = points;
            offset_x = 0;
            DrawContent();
        }
        public void OffsetX(double offset)
        {
            offset_x = offset;

            DrawContent();

            this.InvalidateVisual();
        }

        void DrawContent()
        {
            DrawingContext dc = Layer.RenderOpen();
            // With height 230, y_scale is (230 - 30) / 100 = 2, so value 100 sits 230 units up.
            y_scale = (RenderSize.Height - Bottom) / (Top_Val_Max - Top_Val_Min);

            // 坐标变换
            Matrix matrix = new Matrix();
            // Flipping Y about mid-height puts Y=0 at the bottom edge, so larger values draw
            // higher.
            matrix.ScaleAt(1, -1, 0, RenderSize.Height / 2);     // 只需使Y方向取反，不能用旋转

            // Sample index offset_x lands at the left edge, which scrolls the chart horizontally.
            matrix.OffsetX = -offset_x;

            dc.PushTransform(new MatrixTransform(matrix));
            // 横线
            for (int y = 0; y <= (Top_Val_Max - Top_Val_Min); y += 10)
            {

                // Grid lines start at offset_x so that after the shift they cover the visible
                // width.
                Point p1 = new Point(offset_x, y * y_scale + Bottom);
                Point p2 = new Point(offset_x + RenderSize.Width, y * y_scale + Bottom);

                if (y % Y_PrimaryGrid == 0)
                {
                    dc.DrawLine(primarygrid_pen, p1, p2);
                }
                else
                    dc.DrawLine(secondgrid_pen, p1, p2);
            }

            if (list_points != null)
            {
                // Each segment joins sample i to sample i+1, so the loop stops one before the end.
                for (int i = (int)offset_x; i < list_points.Count - 1; i++)
                {
                    if (i > offset_x + RenderSize.Width)
                    {
                        break;
                    }

                    dc.DrawLine(pen, new Point(i, list_points[i] * y_scale + Bottom), new Point(i + 1, list_points[i + 1] * y_scale + Bottom));
                }

            }

            // Close commits the new drawing, replacing the layer's previous content.
            dc.Pop();
            dc.Close();
        }

        /// <summary>
        /// WPF renders only the children reported here, so Layer would stay invisible without this.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The scale and visible width depend on RenderSize, so the layer is redrawn at the new
            // size.
            DrawContent();//绘图
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, RenderSize.Width, RenderSize.Height));//空的rect矩形区域，background是白色
            base.OnRender(drawingContext);
        }
    }

}
