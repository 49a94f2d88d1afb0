/*
 * PointLight only holds the data of one light. LightLayer's DrawTo first lays translucent black
 * over rect, as opaque as AmbientColor is dark. It then paints each light as a radial gradient
 * from the light's color at the center to transparent at OuterRadius.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SELTARIX.Library
{
    /// <summary>
    /// A light source: full light inside the inner radius, fading out to the outer radius.
    /// </summary>
    public class PointLight
    {
        /// <summary>
        /// PointLight is a class, so changing a light already in Lights shows on the next draw.
        /// </summary>
        public Point Center;
        public int InnerRadius;
        public int OuterRadius;
        public Color Color;

        public PointLight(Point center, int innerRadius, int outerRadius, Color color)
        {
            Center = center;
            InnerRadius = innerRadius;
            OuterRadius = outerRadius;
            Color = color;
        }
    }

    /// <summary>
    /// Darkens the picture below it to the brightness of AmbientColor (white leaves it as is),
    /// then adds its point lights.
    /// </summary>
    public class LightLayer : GraphicsLayer
    {
        public Color AmbientColor = Color.White;
        public List<PointLight> Lights = new List<PointLight>();

        public override void BeginDrawTo(Graphics g, Rectangle rect)
        {
        }

        public override void EndDrawTo(Graphics g, Rectangle rect)
        {
        }

        public override void DrawTo(Graphics g, Rectangle rect, Matrix matrix)
        {
            // Only the brightness of AmbientColor counts, not its hue. Color.Gray (128,128,128)
            // has brightness 128/255, which gives darkness 127; black gives 255, an opaque fill.
            int darkness = 255 - (int)Math.Round(AmbientColor.GetBrightness() * 255);
            if (darkness > 0)
            {
                using (Brush shade = new SolidBrush(Color.FromArgb(darkness, Color.Black)))
                    g.FillRectangle(shade, rect);
            }
            foreach (PointLight light in Lights)
            {
                // A zero or negative outer radius would give an empty ellipse and a division by
                // zero for the focus below.
                if (light.OuterRadius <= 0) continue;
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddEllipse(light.Center.X - light.OuterRadius, light.Center.Y - light.OuterRadius, 2 * light.OuterRadius, 2 * light.OuterRadius);
                    using (PathGradientBrush brush = new PathGradientBrush(path))
                    {
                        brush.CenterPoint = light.Center;
                        brush.CenterColor = light.Color;
                        // The edge keeps the light's color with alpha 0, so the fade changes only
                        // opacity.
                        brush.SurroundColors = new[] { Color.FromArgb(0, light.Color) };
                        // FocusScales sets how much of the ellipse keeps CenterColor. Inner 20 and
                        // outer 80 give 0.25, and an inner radius at or above the outer one gives
                        // 1.
                        float inner = Math.Min(1f, (float)light.InnerRadius / light.OuterRadius);
                        brush.FocusScales = new PointF(inner, inner);
                        g.FillPath(brush, path);
                    }
                }
            }
        }
    }
}
