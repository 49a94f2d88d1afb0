/*
 * Provides general helpers (regional language fallback, configuration lookup, great-circle
 * distance) and an XML-driven bitmap composer. BitmapFactory walks an XML layout: factorBitmap
 * first expands the element's class template, then turns each image, text, rectangle, mirror and
 * light child into a layer appended to a BitmapGenerator. Layer attributes are read through an
 * attributeReader, which pairs an element with a parameter dictionary so values can fall back to
 * parameters or contain %name% placeholders. Order matters, because mirror layers look up earlier
 * layers by id. The layer types build on GraphicsLayer: MatrixLayer brackets drawing in a saved
 * graphics transform, and BoundsLayer adds a rectangle and an optional Repeat.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using SELTARIX.Locale;
using SELTARIX.Library.Extensions;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Drawing;
using System.Security.Policy;
using System.Net.NetworkInformation;

namespace SELTARIX.Library
{
    public class DebugUtils
    {
        public DebugUtils()
        {
           
        }
    }

    public static class Globalization
    {
		/// <summary>
		/// Matching ignores case, and any unlisted code is returned as given: "DE-at" gives
		/// "de-DE", but "fr-BE" stays "fr-BE". iso must not be null.
		/// </summary>
		public static string FallbackLanguage(string iso)
		{
			switch(iso.ToLower())
			{
				case "de-ch":
					return "de-DE";
				case "de-at":
					return "de-DE";
				case "fr-ch":
					return "fr-FR";
				case "it-ch":
					return "it-IT";
				case "en-gb":
					return "en-US";
				default:
					return iso;
            }
        }
    }

	public static class AppSettings
	{
        /// <summary>
        /// A missing or empty value gives false. Any other text must be "true" or "false" in some
        /// casing, because Convert.ToBoolean throws FormatException otherwise.
        /// </summary>
        public static bool GetBool(string key, bool required = false)
        {
            string value = Get(key, required);
            return !string.IsNullOrEmpty(value) && Convert.ToBoolean(value.ToLower());
        }

        /// <summary>
        /// With required false, a missing key returns null and an empty one returns the empty
        /// string.
        /// </summary>
        public static string Get(string key, bool required = true)
        {
            string val = System.Configuration.ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(val) && required)
            {
                throw new InvalidOperationException(string.Format("Configuration value is missing or empty. Name: {0}.", key));
            }
            return val;
        }

        /// <summary>
        /// Looks up slot + "_" + key, so slot "test" and key "db" read "test_db". If that key is
        /// missing there is no fallback to the plain key. A null or empty slot means the plain
        /// lookup.
        /// </summary>
        public static string Get(string key, string slot, bool required = true)
        {
            if (string.IsNullOrEmpty(slot))
            {
                return Get(key, required);
            }
            string s = slot + "_" + key;
            string val = System.Configuration.ConfigurationManager.AppSettings[s];
            if (string.IsNullOrEmpty(val) && required)
            {
                throw new InvalidOperationException(string.Format("Configuration value is missing or empty. Name: {0}.", s));
            }
            return val;
        }
    }

    public class Basics
    {      
        /// <summary>
        /// Uses the spherical law of cosines with inputs in degrees. The central angle in degrees
        /// times 60 gives nautical miles, and times 1.1515 gives statute miles, the default unit.
        /// 'K' converts to kilometres and 'N' to nautical miles; any other char leaves miles. For
        /// example, two points one degree of latitude apart give 60 * 1.1515 = 69.09 miles, or
        /// about 111.19 km.
        /// </summary>
        public static double CalcGeoDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // Rounding can push dist slightly above 1 for identical points, so it is clamped
            // before Acos.
            dist = Math.Max(-1.0, Math.Min(1.0, dist));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;

            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }

            return dist;
        }

        public static double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        public static double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }
    }

    /// <summary>
    /// Entry in the image table that BitmapFactory resolves names against; findImage reads only its
    /// Image.
    /// </summary>
    public class ImageInfo
    {
        public Image Image { get; set; }
        public Icon Icon { get; set; }
        public string Culture { get; set; }
        public string Filename { get; set; }
    }

    public class ParamDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// Uses the indexer, so keys already present are overwritten by dict's values instead of
        /// throwing.
        /// </summary>
        public void AddRange(ParamDictionary dict)
        {
            foreach (KeyValuePair<string, object> kvp in dict)
            {
                this[kvp.Key] = kvp.Value;
            }
        }
    }

    public class BitmapFactory
    {
        /// <summary>
        /// Resolves attribute text for one XML element, falling back to a parameter dictionary the
        /// reader owns. Each add* method builds a fresh reader over its element and the caller's
        /// Param, so a layer sees the inherited parameters without altering them.
        /// </summary>
        protected class attributeReader
        {
            protected XmlElement xmlElement;
            protected ParamDictionary param = new ParamDictionary();

            public attributeReader(XmlElement xmlElement)
            {
                this.xmlElement = xmlElement;
            }

            /// <summary>
            /// Copies the entries into a new dictionary, while the values themselves are shared.
            /// </summary>
            public attributeReader(attributeReader attrReader)
            {
                this.xmlElement = attrReader.xmlElement;
                this.param.AddRange(attrReader.Param);
            }

            /// <summary>
            /// Every attribute of paramsElement becomes a string parameter. Execute passes the same
            /// element for both arguments, so a root attribute such as width is also available as
            /// %width%.
            /// </summary>
            public attributeReader(XmlElement xmlElement, XmlElement paramsElement)
            {
                this.AddAttributesAsParams(paramsElement);
                this.xmlElement = xmlElement;
            }

            /// <summary>
            /// Existing keys are overwritten. factorBitmap uses this so an element's attributes
            /// override the parameters it was given.
            /// </summary>
            public void AddAttributesAsParams(XmlElement paramsElement)
            {
                foreach (XmlAttribute attr in paramsElement.Attributes)
                {
                    param[attr.Name] = attr.Value;
                }
            }

            /// <summary>
            /// Copies into this reader's own dictionary, so later AddAttributesAsParams calls never
            /// reach the caller's ParamDictionary. Add cannot meet a duplicate, because the
            /// dictionary starts empty.
            /// </summary>
            public attributeReader(XmlElement xmlElement, ParamDictionary param)
            {

                foreach (KeyValuePair<string, object> kvp in param)
                {
                    this.param.Add(kvp.Key, kvp.Value);
                }
                this.xmlElement = xmlElement;
            }
            
            /// <summary>
            /// Returns null when the key is missing or its value is not a T; findImage uses it for
            /// %name% image parameters.
            /// </summary>
            public T GetObject<T>(string attributeName) where T : class
            {
                if (!param.ContainsKey(attributeName))
                {
                    return null;
                }
                return param[attributeName] as T;
            }
            
            /// <summary>
            /// An element attribute wins over a parameter of the same name. Only attribute text
            /// gets placeholder replacement, and only string parameters are substituted: with
            /// parameter size = "12", an attribute "%size%px" reads "12px". A value taken from the
            /// parameters is returned through ToString without replacement.
            /// </summary>
            public string GetString(string attributeName)
            {
                // With a null element nothing is looked up, even when a parameter exists. This
                // makes a missing font child fall back to every default in addTextLayer.
                if (xmlElement == null)
                {
                    return null;
                }

                if (!xmlElement.HasAttribute(attributeName))
                {
                    if (!param.ContainsKey(attributeName))
                    {
                        return null;
                    }
                    return param[attributeName].ToString();
                }

                string val = xmlElement.GetAttribute(attributeName);
                foreach (var kvp in param.Where(m => m.Value is string))
                {
                    val = val.Replace("%" + kvp.Key + "%", kvp.Value.ToString());
                }
                return val;
            }

            /// <summary>
            /// An empty attribute counts as missing here as well.
            /// </summary>
            public string GetString(string attributeName, string defaultValue)
            {
                string s = GetString(attributeName);
                if (string.IsNullOrEmpty(s))
                {
                    s = defaultValue;
                }
                return s;
            }

            /// <summary>
            /// Accepts "#" HTML notation, a known color name, or the text Color.ToString gives an
            /// unnamed color, such as "Color [A=128, R=20, G=30, B=40]". When nothing matches, the
            /// FromName result is returned as it is.
            /// </summary>
            public Color GetColor(string attributeName, Color defaultValue)
            {
                string val = GetString(attributeName);
                if (string.IsNullOrEmpty(val))
                {
                    return defaultValue;
                }

                if (val.StartsWith("#"))
                {
                    return System.Drawing.ColorTranslator.FromHtml(val);
                }

                Color res = Color.FromName(val);
                if (!res.IsKnownColor)
                {
                    Regex re = new Regex(@"Color\s\[A=(\d+),\sR=(\d+),\sG=(\d+),\sB=(\d+)\]");
                    Match m = re.Match(val);
                    if (m.Success)
                    {
                        // FromArgb throws ArgumentException if any component is above 255.
                        res = Color.FromArgb(Convert.ToInt16(m.Groups[1].Value), Convert.ToInt16(m.Groups[2].Value),
                            Convert.ToInt16(m.Groups[3].Value), Convert.ToInt16(m.Groups[4].Value));
                    }
                }
                return res;
            }
            
            /// <summary>
            /// An empty or missing value gives defaultValue. Otherwise the text goes to
            /// FormelNode.Loesen and the result is cast to int.
            /// </summary>
            public int GetInt(string attributeName, int defaultValue)
            {
                string val = GetString(attributeName);
                if (string.IsNullOrEmpty(val))
                {
                    return defaultValue;
                }
                return (int)FormelNode.Loesen(val);
            }
            
            public ParamDictionary Param
            {
                get
                {
                    return param;
                }
            }

            public XmlElement XmlElement
            {
                get
                {
                    return xmlElement;
                }
            }
        }

        /// <summary>
        /// Named layout templates, used by ExecuteClass and by any element's class attribute.
        /// </summary>
        protected Dictionary<string, XmlElement> classes = new Dictionary<string, XmlElement>();
        /// <summary>
        /// Keyed by plain name, or by name + "_" + culture name for localized variants.
        /// </summary>
        protected Dictionary<string, ImageInfo> images = new Dictionary<string, ImageInfo>();
        protected System.Globalization.CultureInfo culture;

        /// <summary>
        /// Resolution order: a "%key%" name takes an Image parameter (null if none matches); then
        /// the culture entry such as "logo_de-DE"; for en-GB, the en-US entry; finally the plain
        /// name, which throws KeyNotFoundException if absent.
        /// </summary>
        protected Image findImage(string name, attributeReader myAttrReader)
        {
            if (name.StartsWith(@"%") && name.EndsWith(@"%"))
            {
                return myAttrReader.GetObject<Image>(name.Replace("%", null));
            }
            if (images.ContainsKey(name + "_" + culture.Name))
            {
                return images[name + "_" + culture.Name].Image;
            }
            if (culture.Name == "en-GB" && images.ContainsKey(name + "_" + "en-US"))
            {
                return images[name + "_" + "en-US"].Image;
            }
            return images[name].Image;
        }
        
        /// <summary>
        /// The dictionaries are stored by reference and replace the empty ones made by the field
        /// initializers.
        /// </summary>
        public BitmapFactory(System.Globalization.CultureInfo culture, Dictionary<string, XmlElement> classes, Dictionary<string, ImageInfo> images)
        {
            this.classes = classes;
            this.images = images;
            this.culture = culture;
        }
        
        /// <summary>
        /// The canvas size comes from the element's width and height, each 100 by default.
        /// </summary>
        public Bitmap Execute(XmlElement xmlElement)
        {
            attributeReader attrReader = new attributeReader(xmlElement, xmlElement);
            BitmapGenerator bitmapGenerator = new BitmapGenerator(attrReader.GetInt("width", 100), attrReader.GetInt("height", 100));
            factorBitmap(xmlElement, attrReader, bitmapGenerator);
            return bitmapGenerator.Generate();
        }

        /// <summary>
        /// An unknown className throws KeyNotFoundException. width and height come from the class
        /// element or, if it lacks them, from param.
        /// </summary>
        public Bitmap ExecuteClass(string className, ParamDictionary param)
        {
            XmlElement xmlClass = classes[className];
            attributeReader attrReader = new attributeReader(xmlClass, param);
            BitmapGenerator bitmapGenerator = new BitmapGenerator(attrReader.GetInt("width", 100), attrReader.GetInt("height", 100));
            factorBitmap(xmlClass, attrReader, bitmapGenerator);
            return bitmapGenerator.Generate();
        }

        /// <summary>
        /// Works like ExecuteClass but returns the filled generator without calling Generate, so
        /// its layers can still be changed first.
        /// </summary>
        public BitmapGenerator CreateClassGenerator(string className, ParamDictionary param)
        {
            XmlElement xmlClass = classes[className];
            attributeReader attrReader = new attributeReader(xmlClass, param);
            BitmapGenerator bitmapGenerator = new BitmapGenerator(attrReader.GetInt("width", 100), attrReader.GetInt("height", 100));
            factorBitmap(xmlClass, attrReader, bitmapGenerator);
            return bitmapGenerator;
        }


        /// <summary>
        /// An optional &lt;constraints&gt; child limits the canvas height, and -1 marks a bound as
        /// unset. For example, minheight="50" on a canvas 40 pixels high returns false and the
        /// layer is skipped. Only addImageLayer checks this.
        /// </summary>
        protected bool checkLayerConstraints(XmlElement xmlElement, attributeReader attrReader, BitmapGenerator bitmapGenerator)
        {
            XmlElement constraintsRule = xmlElement["constraints"];
            if (constraintsRule == null)
            {
                return true;
            }

            attributeReader myAttrReader = new attributeReader(constraintsRule, attrReader.Param);
            int heightMin = myAttrReader.GetInt("minheight", -1);
            if (heightMin > -1 && bitmapGenerator.Height < heightMin)
            {
                return false;
            }
            int heightMax = myAttrReader.GetInt("maxheight", -1);
            if (heightMax > -1 && bitmapGenerator.Height > heightMax)
            {
                return false;
            }
            return true;
        }

        protected void addImageLayer(XmlElement xmlElement, attributeReader attrReader, BitmapGenerator bitmapGenerator)
        {            
            if (!checkLayerConstraints(xmlElement, attrReader, bitmapGenerator))
            {
                return;
            }

            attributeReader myAttrReader = new attributeReader(xmlElement, attrReader.Param);
            string name = myAttrReader.GetString("name");

            Repeat repeat = null;
            if (!string.IsNullOrEmpty(myAttrReader.GetString("repeat")))
            {
                repeat = Repeat.Parse(myAttrReader.GetString("repeat"));
            }

            // With a width attribute, the image is placed in a rectangle whose height defaults to
            // 100 and it may repeat. Without one, only x and y are used and repeat is not passed
            // on.
            ImageLayer imageLayer = null;
            if (!string.IsNullOrEmpty(myAttrReader.GetString("width")))
            {
                imageLayer = new ImageLayer(
                    findImage(name, myAttrReader),
                    new Rectangle(myAttrReader.GetInt("x", 0), myAttrReader.GetInt("y", 0),
                    myAttrReader.GetInt("width", 100), myAttrReader.GetInt("height", 100)),
                    repeat);
            }
            else
            {
                imageLayer = new ImageLayer(
                    findImage(name, myAttrReader),
                    myAttrReader.GetInt("x", 0), myAttrReader.GetInt("y", 0));
            }

            imageLayer.Id = myAttrReader.GetString("id");
            // Any non-empty value other than "false" turns this on.
            string proportional = myAttrReader.GetString("proportional");
            imageLayer.Proportional = !string.IsNullOrEmpty(proportional) && string.Compare(proportional, "false", true) != 0;

            bitmapGenerator.Layers.Add(imageLayer);
        }

        protected void addRectangleLayer(XmlElement xmlElement, attributeReader attrReader, BitmapGenerator bitmapGenerator)
        {
            attributeReader myAttrReader = new attributeReader(xmlElement, attrReader.Param);
            // A <gradient> child replaces the solid brush, and its two points each default to
            // (0,0). Constraints are not checked for rectangles.
            XmlElement xmlGradient = xmlElement["gradient"];
            Brush brush = null;
            if (xmlGradient == null)
            {
                brush = new SolidBrush(myAttrReader.GetColor("brush", Color.Black));
            }
            else
            {
                attributeReader myGradientAttrReader = new attributeReader(xmlGradient, attrReader.Param);
                brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    new Point(myGradientAttrReader.GetInt("x1", 0), myGradientAttrReader.GetInt("y1", 0)),
                    new Point(myGradientAttrReader.GetInt("x2", 0), myGradientAttrReader.GetInt("y2", 0)),
                    myGradientAttrReader.GetColor("color1", Color.White), myGradientAttrReader.GetColor("color2", Color.Black));
            }
            // The outline pen defaults to white, the fill to black, and the rectangle to
            // 0,0,100,100.
            RectangleLayer rectangleLayer = new RectangleLayer(
                new Pen(myAttrReader.GetColor("pen", Color.White)), brush, 
                new Rectangle(myAttrReader.GetInt("x", 0), myAttrReader.GetInt("y", 0),
                myAttrReader.GetInt("width", 100), myAttrReader.GetInt("height", 100)));

            rectangleLayer.Id = myAttrReader.GetString("id");

            bitmapGenerator.Layers.Add(rectangleLayer);
        }

        protected void addMirrorLayer(XmlElement xmlElement, attributeReader attrReader, BitmapGenerator bitmapGenerator)
        {
            attributeReader myAttrReader = new attributeReader(xmlElement, attrReader.Param);
            MirrorLayer mirrorLayer = new MirrorLayer(new Rectangle(myAttrReader.GetInt("x", 0), myAttrReader.GetInt("y", 0),
                myAttrReader.GetInt("width", 100), myAttrReader.GetInt("height", 100)));

            mirrorLayer.Id = myAttrReader.GetString("id");

            // Each child element's tag name is taken as the id of a layer already added, so
            // <logo/> picks the layer with id "logo". A layer added later is not found, and
            // FindById's null is then added to the list.
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    mirrorLayer.Layers.Add(bitmapGenerator.Layers.FindById(node.Name));
                }
            }
            bitmapGenerator.Layers.Add(mirrorLayer);
        }
        
        protected void addLightLayer(XmlElement xmlElement, attributeReader attrReader, BitmapGenerator bitmapGenerator)
        {
            attributeReader myAttrReader = new attributeReader(xmlElement, attrReader.Param);
            LightLayer lightLayer = new LightLayer();
            lightLayer.AmbientColor = myAttrReader.GetColor("ambient", Color.White);
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    attributeReader myChildAttrReader = new attributeReader(node as XmlElement, attrReader.Param);
                    // Only <point> children, matched case-sensitively, become lights; other
                    // elements are skipped.
                    if (string.Compare(node.Name, "point") == 0)
                    {
                        PointLight pointLight = new PointLight(new Point(
                            myChildAttrReader.GetInt("x", 0), myChildAttrReader.GetInt("y", 0)),
                            myChildAttrReader.GetInt("inner-radius", 0), myChildAttrReader.GetInt("outer-radius", 0), 
                            myChildAttrReader.GetColor("color", Color.White));
                        lightLayer.Lights.Add(pointLight);
                    }
                }
            }
            bitmapGenerator.Layers.Add(lightLayer);
        }

        protected void addTextLayer(XmlElement xmlElement, attributeReader attrReader, BitmapGenerator bitmapGenerator)
        {
            attributeReader myAttrReader = new attributeReader(xmlElement, attrReader.Param);
            string name = myAttrReader.GetString("name");
            string caption = myAttrReader.GetString("caption");

            
            // xmlElement["font"] is null when there is no font child. The reader then returns null
            // for every attribute, so the name arial, size 10 and black apply.
            attributeReader fontAtterReader = new attributeReader(xmlElement["font"], attrReader.Param);
            FontStyle fontStyle = FontStyle.Regular;
            // Any non-empty value sets the style, even "false", unlike proportional on image
            // layers.
            if (!string.IsNullOrEmpty(fontAtterReader.GetString("bold")))
            {
                fontStyle |= FontStyle.Bold;
            }
            if (!string.IsNullOrEmpty(fontAtterReader.GetString("italic")))
            {
                fontStyle |= FontStyle.Italic;
            }
            if (!string.IsNullOrEmpty(fontAtterReader.GetString("strikeout")))
            {
                fontStyle |= FontStyle.Strikeout;
            }
            if (!string.IsNullOrEmpty(fontAtterReader.GetString("underline")))
            {
                fontStyle |= FontStyle.Underline;
            }
            if (fontStyle == FontStyle.Regular)
            {
                fontStyle = FontStyle.Regular;
            }

            Font font = new Font(fontAtterReader.GetString("name", "arial"), fontAtterReader.GetInt("size", 10), fontStyle);
            Brush brush = new SolidBrush(fontAtterReader.GetColor("color", Color.Black));
            string sb = Color.FromArgb(128, 20, 30, 40).ToString();
            StringFormat sf = StringFormat.GenericDefault;
            string alignment = myAttrReader.GetString("alignment");
            string lineALignment = myAttrReader.GetString("line-alignment");

            // Names must match StringAlignment members exactly (Near, Center, Far), or Enum.Parse
            // throws ArgumentException.
            if(!string.IsNullOrEmpty(alignment))
            { 
                sf.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), alignment);
            }
            if (!string.IsNullOrEmpty(lineALignment))
            {
                sf.LineAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), lineALignment);
            }

            Repeat repeat = null;
            if (!string.IsNullOrEmpty(myAttrReader.GetString("repeat")))
            {
                repeat = Repeat.Parse(myAttrReader.GetString("repeat"));
            }
            
            TextLayer textLayer = new TextLayer(caption, font, brush,
                new Rectangle(myAttrReader.GetInt("x", 0), myAttrReader.GetInt("y", 0),
                myAttrReader.GetInt("width", 100), myAttrReader.GetInt("height", 100)),
                sf, repeat);
            textLayer.Id = myAttrReader.GetString("id");

            // An optional <halo> child sets HaloColor, black unless its color attribute says
            // otherwise.
            XmlElement haloElement = xmlElement["halo"];
            if (haloElement != null)
            {
                attributeReader haloAttrReader = new attributeReader(haloElement, attrReader.Param);
                textLayer.HaloColor = haloAttrReader.GetColor("color", Color.Black);
            }
            bitmapGenerator.Layers.Add(textLayer);
        }

        /// <summary>
        /// When the element names a class, that template is processed first, so its layers come
        /// before the element's own. The template's reader gets the current parameters plus this
        /// element's attributes, which override them, and the recursion lets a template name
        /// another class.
        /// </summary>
        protected void factorBitmap(XmlElement xmlElement, attributeReader attrReader, BitmapGenerator bitmapGenerator)
        {
            string className = xmlElement.GetAttribute("class");
            if (!string.IsNullOrEmpty(className))
            {
                // An unknown class name throws KeyNotFoundException.
                XmlElement classElement = classes[className];
                attributeReader classElementReader = new attributeReader(classElement, attrReader.Param);
                classElementReader.AddAttributesAsParams(xmlElement);
                
                factorBitmap(classElement, classElementReader, bitmapGenerator);
            }

            // The element's own children are read with the reader passed in, not the one holding
            // the added attributes. Tag names are matched case-sensitively and unknown tags are
            // ignored.
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlAttribute debugAtt = node.Attributes["debug"];
                    XmlAttribute releaseAtt = node.Attributes["release"];

                    if (string.Compare(node.Name, "image") == 0)
                    {
                        addImageLayer(node as XmlElement, attrReader, bitmapGenerator);
                    }

                    if (string.Compare(node.Name, "text") == 0)
                    {
                        addTextLayer(node as XmlElement, attrReader, bitmapGenerator);
                    }

                    if (string.Compare(node.Name, "rectangle") == 0)
                    {
                        addRectangleLayer(node as XmlElement, attrReader, bitmapGenerator);
                    }

                    if (string.Compare(node.Name, "mirror") == 0)
                    {
                        addMirrorLayer(node as XmlElement, attrReader, bitmapGenerator);
                    }

                    if (string.Compare(node.Name, "light") == 0)
                    {
                        addLightLayer(node as XmlElement, attrReader, bitmapGenerator);
                    }
                }
            }
        }
    }

    public abstract class Repeat
    {
        public abstract void DrawTo(BoundsLayer layer, Graphics g, Rectangle rect, System.Drawing.Drawing2D.Matrix matrix);

        /// <summary>
        /// Only "repeat-x", in any casing, is recognized; anything else throws
        /// NotSupportedException.
        /// </summary>
        public static Repeat Parse(string s)
        {
            if (s.ToLower() == "repeat-x")
            {
                return new RepeatX();
            }
            throw new NotSupportedException(s);
        }
    }

    public class RepeatX: Repeat
    {
        /// <summary>
        /// Tiles the layer to the right from its own x until x reaches the right edge of rect, then
        /// restores the original position. For example, layer x 10 and width 30 in a rect from 0 to
        /// 100 draws at 10, 40 and 70. The width must be positive or the loop never ends.
        /// </summary>
        public override void DrawTo(BoundsLayer layer, Graphics g, Rectangle rect, System.Drawing.Drawing2D.Matrix matrix)
        {
            int backupX = layer.Rect.X;
            int backupY = layer.Rect.Y;

            int x = layer.Rect.X;
            int y = layer.Rect.Y;

            while(x < rect.X + rect.Width)
            {
                layer.Rect = new Rectangle(x, y, layer.Rect.Width, layer.Rect.Height);
                // Calls DrawTo, not DrawToInternal, so the repeat is not entered again.
                layer.DrawTo(g, rect, matrix);
                x += layer.Rect.Width;
            }
            layer.Rect = new Rectangle(backupX, backupY, layer.Rect.Width, layer.Rect.Height);
        }
    }

    /// <summary>
    /// BeginDrawTo and EndDrawTo bracket drawing. DrawToInternal is the entry point subclasses can
    /// redirect; by default it forwards to DrawTo, which draws nothing unless overridden.
    /// </summary>
    public abstract class GraphicsLayer
    {
        public abstract void BeginDrawTo(Graphics g, Rectangle rect);
        public abstract void EndDrawTo(Graphics g, Rectangle rect);

        public virtual void DrawTo(Graphics g, Rectangle rect, System.Drawing.Drawing2D.Matrix matrix)
        {  
        }

        public virtual void DrawToInternal(Graphics g, Rectangle rect, System.Drawing.Drawing2D.Matrix matrix)
        {
            DrawTo(g, rect, matrix);
        }

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Empty by default; GetString can set it to null when there is no id attribute.
        /// </summary>
        protected string id = "";
    }

    public class Layers : List<GraphicsLayer>
    {
        /// <summary>
        /// Returns the first layer whose Id equals id, compared ordinally and case-sensitively, or
        /// null.
        /// </summary>
        public GraphicsLayer FindById(string id)
        {
            foreach (GraphicsLayer layer in this)
            {
                if (layer.Id == id)
                {
                    return layer;
                }
            }
            return null;
        }
    }

    public abstract class MatrixLayer: GraphicsLayer
    {
        /// <summary>
        /// With no matrix nothing is saved, so EndDrawTo then does nothing. Calls must pair up,
        /// because a second BeginDrawTo before EndDrawTo replaces the saved state.
        /// </summary>
        public override void BeginDrawTo(Graphics g, Rectangle rect)
        {
            if (matrix != null)
            {
                state = g.Save();
                // Setting Transform replaces the current transform instead of combining with it,
                // until EndDrawTo restores it.
                g.Transform = matrix;
            }
        }

        public override void EndDrawTo(Graphics g, Rectangle rect)
        {
            if (state != null)
            {
                g.Restore(state);
                state = null;
            }
        }

        public System.Drawing.Drawing2D.Matrix Matrix
        {
            get
            {
                return matrix;
            }
            set
            {
                matrix = value;
            }
        }
        protected System.Drawing.Drawing2D.Matrix matrix;
        protected System.Drawing.Drawing2D.GraphicsState state;
    }
    public class BoundsLayer : MatrixLayer
    {
        public BoundsLayer(Rectangle rect)
        {
            this.rect = rect;
        }

        public BoundsLayer(int x, int y, int width, int height)
        {
            rect = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Settable so that RepeatX can move the layer while tiling.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                return rect;
            }
            set
            {
                rect = value;
            }
        }

        public int Width
        {
            get
            {
                return rect.Width;
            }
        }
        
        public int Height
        {
            get
            {
                return rect.Height;
            }
        }

        public Repeat Repeat
        {
            get
            {
                return repeat;
            }
            set
            {
                repeat = value;
            }
        }

        /// <summary>
        /// A set repeat takes over drawing completely, and RepeatX then calls DrawTo once for each
        /// tile.
        /// </summary>
        public override void DrawToInternal(Graphics g, Rectangle rect, System.Drawing.Drawing2D.Matrix matrix)
        {
            if (repeat != null)
            {
                repeat.DrawTo(this, g, rect, matrix);
                return;
            }
            base.DrawToInternal(g, rect, matrix);           
        }

        protected Repeat repeat;
        protected Rectangle rect = new Rectangle(0, 0, 0, 0);
    }
}
