/*
 * Builds Encapsulated PostScript text from drawing calls. EPSFile's chainable methods each append
 * a Command object to an ordered list. MoveTo and RLineTo also track the current absolute point
 * and widen BoundingBox by a square the size of the current line width around each point they
 * reach. ToEPSString writes the header comments, using the box collected so far, and then each
 * command's one-line text in call order; Save writes that text to a file. Set the line width
 * before the points it should pad, because each point uses the width in force when it is added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;

namespace SELTARIX.Library.EPS
{

    /// <summary>
    /// Renders one PostScript operator line, which EPSFile.ToEPSString emits in list order.
    /// </summary>
    public abstract class Command
    {
        public abstract string ToEPSString();
    }

    public class MoveTo : Command
    {
        public Point Position
        {
            get;
            set;
        }

        public MoveTo(Point point)
        {
            this.Position = point;
        }

        public override string ToEPSString()
        {
            return Position.X.ToString() + " " + Position.Y.ToString() + " moveto";
        }
    }

    public class RLineTo : Command
    {
        public Point Position
        {
            get;
            set;
        }

        public RLineTo(Point point)
        {
            this.Position = point;
        }

        public override string ToEPSString()
        {
            // Position is an offset from the current point, not an absolute coordinate; EPSFile
            // tracks the resulting absolute point itself.
            return Position.X.ToString() + " " + Position.Y.ToString() + " rlineto";
        }
    }

    public class ClosePath : Command
    {
        public override string ToEPSString()
        {
            return "closepath";
        }
    }

    public class Fill : Command
    {
        public override string ToEPSString()
        {
            return "fill";
        }
    }

    public class SetLineWidth : Command
    {
        protected int Width
        {
            get;
            set;
        }

        public SetLineWidth(int width)
        {
            this.Width = width;
        }

        public override string ToEPSString()
        {
            return Width.ToString() + " setlinewidth";
        }
    }

    public class SetRgbColor : Command
    {
        protected Color Color
        {
            get;
            set;
        }

        public SetRgbColor(Color color)
        {
            this.Color = color;
        }

        public override string ToEPSString()
        {
            // Scales each 0–255 channel to PostScript's 0–1 range using the invariant culture, so
            // the decimal separator is always '.'. For example, R=51, G=0, B=255 gives "0.2 0 1
            // setrgbcolor".
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} setrgbcolor", Color.R / 255.0, Color.G / 255.0, Color.B / 255.0);
        }
    }

    public class EPSFile
    {
        public string Creator 
        {
            get;
            set;
        }

        public string Title 
        {
            get;
            set;
        } 

        public DateTime CreationDate
        {
            get;
            set;
        }

        public Rectangle BoundingBox
        {
            get;
            set;
        }

        protected int LineWidth
        {
            get;
            set;
        }

        protected Point currentPosition
        {
            get;
            set;
        }

        protected IList<Command> Commands
        {
            get;
            set;
        }


        /// <summary>
        /// Pads a point by half the line width on each side: with LineWidth 4, point (10,20) gives
        /// the square (8,18,4,4). Integer division means a width of 1 contributes the 1×1 square at
        /// the point itself.
        /// </summary>
        protected void updateBoundingBox(Point point)
        {
            Rectangle _r = new Rectangle(point.X - LineWidth / 2, point.Y - LineWidth / 2, LineWidth, LineWidth);

            // Rectangle.IsEmpty means X, Y, Width and Height are all zero, so nothing has been
            // collected yet; the first square is taken as is rather than unioned with the origin.
            if (BoundingBox.IsEmpty)
                BoundingBox = _r;
            else
                BoundingBox = System.Drawing.Rectangle.Union(BoundingBox, _r);
        }

        public EPSFile()
        {
            this.Commands = new List<Command>();
            this.CreationDate = DateTime.Now;
            this.currentPosition = new Point(0,0);

            // Goes through the public method, so the command list starts with "1 setlinewidth" and
            // points get a 1-unit pad until another width is set.
            this.SetLineWidth(1);
        }

        public EPSFile MoveTo(Point point)
        {
            this.currentPosition = point;

            this.updateBoundingBox(point);

            this.Commands.Add(new MoveTo(point));
            return this;
        }

        public EPSFile RLineTo(Point point)
        {
            // Moves the tracked point by the offset so the bounding box sees the absolute
            // endpoint: from (5,5), offset (0,10) reaches (5,15).
            this.currentPosition = new Point(currentPosition.X + point.X, currentPosition.Y + point.Y);

            this.updateBoundingBox(currentPosition);

            this.Commands.Add(new RLineTo(point));
            return this;
        }

        /// <summary>
        /// Traces the outline from (Left,Top) down, across, up and back; for example, (0,0,10,5)
        /// visits (0,0), (0,5), (10,5), (10,0), (0,0). It neither closes nor fills, so chain
        /// ClosePath and Fill as needed.
        /// </summary>
        public EPSFile Rectangle(Rectangle r)
        {
            this.MoveTo(new Point(r.Left, r.Top));
            this.RLineTo(new Point(0, r.Height));
            this.RLineTo(new Point(r.Width, 0));
            this.RLineTo(new Point(0, -r.Height));
            this.RLineTo(new Point(-r.Width, 0));

            return this;
        }

        public EPSFile ClosePath()
        {
            this.Commands.Add(new ClosePath());
            return this;
        }

        public EPSFile Fill()
        {
            this.Commands.Add(new Fill());
            return this;
        }

        public EPSFile SetLineWidth(int width)
        {
            this.LineWidth = width;
            this.Commands.Add(new SetLineWidth(width));
            return this;
        }

        public EPSFile SetColor(Color color)
        {
            this.Commands.Add(new SetRgbColor(color));
            return this;
        }

        public string ToEPSString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("%!PS-Adobe-3.0 EPSF-3.0");
            // Written as Left Top Right Bottom of the collected box; an empty box gives 0 0 0 0.
            sb.AppendLine(string.Format("%%BoundingBox: {0} {1} {2} {3}", this.BoundingBox.Left, this.BoundingBox.Top, this.BoundingBox.Right, this.BoundingBox.Bottom));
            sb.AppendLine(string.Format("%%Creator: {0}", this.Creator));
            sb.AppendLine(string.Format("%%Title: {0}", this.Title));
            sb.AppendLine(string.Format("%%CreationDate: {0}", this.CreationDate.ToString()));

            foreach (Command c in Commands)
            {
                sb.AppendLine(c.ToEPSString());
            }

            return sb.ToString();
        }

        public void Save(string filename)
        {
            // Overwrites any existing file with the full text.
            File.WriteAllText(filename, ToEPSString());
        }
    }
}
