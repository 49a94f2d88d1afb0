/*
 * Video keeps its sources as Source child elements keyed by a MIME type string, so each typed URL
 * property reads and writes the child list rather than a field. String setters pass through SetUrl
 * to SetUri, which updates or adds the matching Source. SpecialBlock adds nothing to Element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library.Markup
{
	public class Video : Element
	{
		public int Width { get; set; }

		public int Height { get; set; }

		public string PosterUrl { get; set; }

		public string UrlMp4
		{
			get { return GetUrl("video/mp4"); }
			set { SetUrl("video/mp4", value); }
		}

		public string UrlOgg
		{
			get { return GetUrl("video/ogg"); }
			set { SetUrl("video/ogg", value); }
		}

		public string UrlWebm
		{
			get { return GetUrl("video/webm"); }
			set { SetUrl("video/webm", value); }
		}

		public string UrlFlv
		{
			get { return GetUrl("video/flv"); }
			set { SetUrl("video/flv", value); }
		}

		public string GetUrl(string type)
		{
			// Skips sources whose Src is null and returns the Uri text as it was given, or null
			// when no source matches.
			return Elements.OfType<Source>().Where(s => s.Type == type && s.Src != null).Select(s => s.Src.OriginalString).FirstOrDefault();
		}

		public void SetUrl(string type, string url)
		{
			// A null or empty string returns here, so the string setters never remove a source;
			// only SetUri with a null Uri removes one.
			if (string.IsNullOrEmpty(url)) return;
			SetUri(type, new Uri(url, UriKind.RelativeOrAbsolute));
		}

		public Uri GetUri(string type)
		{
			return Elements.OfType<Source>().Where(s => s.Type == type).Select(s => s.Src).FirstOrDefault();
		}

		public void SetUri(string type, Uri uri)
		{
			// Only the first Source of this type is changed or removed; any later ones of the same
			// type stay as they are.
			var elem = Elements.OfType<Source>().FirstOrDefault(s => s.Type == type);

			if (uri == null)
			{
				if (elem != null)
				{
					Elements.Remove(elem);
				}
			}
			else
			{
				if (elem == null)
				{
					elem = new Source { Type = type };
					Elements.Add(elem);
				}
				elem.Src = uri;
			}
		}
	}

	public class SpecialBlock : Element
	{
	}
}
