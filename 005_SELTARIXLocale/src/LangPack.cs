/*
 * Holds one language pack: header attributes such as culture, application and version, plus a list
 * of LangText entries, read from and written to an XML element whose child elements are the texts.
 * Lookups go through five dictionaries, keyed by Id, by Original and by lowercased Original.
 * checkDictionary builds them lazily from the text list, and Invalidate, Unload and Reload drop
 * them so the next lookup rebuilds them. While a filename is set and the pack is not loaded, the
 * first lookup, Add or save reads the texts from that file before the dictionaries are built.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

namespace SELTARIX.Locale
{
	public class LangPack
	{
		/// <summary>
		/// True once texts were read from XML or assigned through Texts; while false with a
		/// filename set, checkDictionary reads the file before any lookup.
		/// </summary>
		protected bool loaded;
		protected CultureInfo cultureInfo;
		/// <summary>
		/// Maps Id to text for entries that have an Id; null is the only signal checkDictionary
		/// uses to rebuild all five dictionaries.
		/// </summary>
		protected Dictionary<string, LangText> textsDictionary;

		/// <summary>
		/// Loads the file first if needed, then, only when textsDictionary is null, rebuilds every
		/// dictionary from texts while holding the same texts lock that Load takes.
		/// </summary>
		protected void checkDictionary()
		{
			if (!loaded && !string.IsNullOrEmpty(filename))
			{
				// Load replaces the text list and, through LoadFromFile, nulls the dictionaries,
				// so the block below rebuilds them from the new list.
				Load();
			}

            if (textsDictionary == null)
            {
                lock (texts)
                {
                    textsDictionary = new Dictionary<string, LangText>();
                    textsOriginals = new Dictionary<string, LangText>();
                    textsOriginalsNoId = new Dictionary<string, LangText>();
                    textsOriginals_CaseInsensitive = new Dictionary<string, LangText>();
                    textsOriginalsNoId_CaseInsensitive = new Dictionary<string, LangText>();

                    foreach (LangText text in texts)
                    {
                        if (text.Id != null) textsDictionary[text.Id] = text;

                        // Every text is indexed by Original whether or not it has an Id, and a
                        // later text replaces an earlier one with the same key, so "OK" and "ok"
                        // share the lowercased key "ok" and only the last of them is found there.
                        textsOriginals[text.Original] = text;
                        textsOriginals_CaseInsensitive[text.Original.ToLower()] = text;

                        if (text.Id == null)
                        {
                            textsOriginalsNoId[text.Original] = text;
                            textsOriginalsNoId_CaseInsensitive[text.Original.ToLower()] = text;
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Keeps the text list but clears loaded, so with a filename set the next lookup rereads
		/// the file and replaces the list.
		/// </summary>
		public void Unload()
		{
			loaded = false;
			textsDictionary = null;
			textsOriginals = null;
			textsOriginalsNoId = null;
			textsOriginals_CaseInsensitive = null;
			textsOriginalsNoId_CaseInsensitive = null;
		}


		/// <summary>
		/// Also serves as the lock object for loading and for building the dictionaries.
		/// </summary>
		protected LangTexts texts = new LangTexts();
		protected string application = "";
		protected string filename = "";
		protected string version = "";
		protected string comment = "";
		protected string countryName = "";
		protected string languageName = "";

		public LangPack()
        {
            // Stays true unless a loaded file sets google-translate to something other than "1".
            this.GoogleTranslate = true;
		}

		/// <summary>
		/// Copies the header values and adds the entries to this pack's own list; the dictionaries
		/// are not copied and are built on the first lookup.
		/// </summary>
		public LangPack(LangPack langPack)
		{
			texts.AddRange(langPack.texts);
			application = langPack.Application;
			filename = langPack.filename;
			version = langPack.version;
			comment = langPack.comment;
			countryName = langPack.countryName;
			languageName = langPack.languageName;
			loaded = langPack.loaded;
			this.URL = langPack.URL;
			this.Online = langPack.Online;
            this.GoogleTranslate = langPack.GoogleTranslate;
			this.cultureInfo = langPack.cultureInfo;
            this.SourceFilename = langPack.SourceFilename;
		}

		/// <summary>
		/// With preload left true only the header is read here and loaded stays false, so the texts
		/// come from the file on the first lookup; with preload false they are read now.
		/// </summary>
		public LangPack(string filename, bool preload = true)
		{
            this.GoogleTranslate = true;
			this.filename = filename;
			XmlDocument doc = new XmlDocument();

            doc.Load(this.filename);

            if (doc.DocumentElement != null)
            {
				this.LoadFromXml(doc.DocumentElement, preload);
			}
		}

		public bool LoadFromXml(XmlElement xmlElement)
		{
			return LoadFromXml(xmlElement, false);
		}


		/// <summary>
		/// GetAttribute returns an empty string for a missing attribute, so a missing culture keeps
		/// the current culture, online becomes false unless it is "1", and an empty url is stored
		/// as null. With preLoad true only the header is read; otherwise each child element becomes
		/// a LangText and loaded is set.
		/// </summary>
		public bool LoadFromXml(XmlElement xmlElement, bool preLoad)
		{
			string culture = xmlElement.GetAttribute("culture");
			if (culture != "")
			{
				cultureInfo = new System.Globalization.CultureInfo(culture);
			}

            this.SourceFilename = xmlElement.GetAttribute("sourcefile");
			application = xmlElement.GetAttribute("application");
			version = xmlElement.GetAttribute("version");
			comment = xmlElement.GetAttribute("comment");
			countryName = xmlElement.GetAttribute("countryname");
			languageName = xmlElement.GetAttribute("languagename");
			Online = xmlElement.GetAttribute("online") == "1" ? true : false;
            // Only an explicit attribute overrides the flag, matching SaveToXml, which writes "0"
            // only when the flag is off.
            if (!String.IsNullOrEmpty(xmlElement.GetAttribute("google-translate")))
            {
                GoogleTranslate = xmlElement.GetAttribute("google-translate") == "1" ? true : false;
            }

			URL = xmlElement.GetAttribute("url");
			if (string.IsNullOrEmpty(URL)) URL = null;

			if (!preLoad)
			{
				// Texts replace the existing list, so loading twice does not double the entries.
				texts.Clear();
				foreach (XmlNode xmlNode in xmlElement.ChildNodes)
				{
					// Comments and whitespace nodes between entries are skipped.
					if (!(xmlNode is XmlElement)) continue;
					LangText text = new LangText();
					text.LoadFromXml(xmlNode as XmlElement);
					texts.Add(text);
				}

				loaded = true;
			}

			return true;
		}

		/// <summary>
		/// Only the dictionaries are dropped; the list and loaded stay, so the rebuild uses the
		/// current list without reading the file.
		/// </summary>
		public void Invalidate()
		{
			// lets rebuild the dictionaries on next find
			this.textsDictionary = null;
			this.textsOriginals = null;
			this.textsOriginalsNoId = null;
			this.textsOriginals_CaseInsensitive = null;
			this.textsOriginalsNoId_CaseInsensitive = null;
		}

		/// <summary>
		/// Updates the dictionaries in place instead of invalidating them. checkDictionary runs
		/// first so that a pending file load, which clears the list, happens before the new text is
		/// appended rather than wiping it afterwards.
		/// </summary>
		public void Add(LangText text)
		{
            checkDictionary();
			texts.Add(text);
			if (text.Id != null) textsDictionary[text.Id] = text;

			textsOriginals[text.Original] = text;
			textsOriginals_CaseInsensitive[text.Original.ToLower()] = text;

			if (text.Id == null)
			{
				textsOriginalsNoId[text.Original] = text;
				textsOriginalsNoId_CaseInsensitive[text.Original.ToLower()] = text;
			}
		}

		public bool LoadFromFile(string fileName)
		{
			// Drops the old dictionaries; LoadFromXml then runs with preLoad false, so the texts
			// are replaced and loaded becomes true.
			Invalidate();

			XmlDocument doc = new XmlDocument();
			bool res = false;
			doc.Load(fileName);
			if (doc.DocumentElement != null)
			{
				res = this.LoadFromXml(doc.DocumentElement);
			}

			return res;
		}

		public bool SaveToXml(XmlElement xmlElement, XmlDocument document)
		{
			// Texts not yet loaded from the file are loaded first, so they are not lost.
			checkDictionary();
			xmlElement.SetAttribute("application", application);
			xmlElement.SetAttribute("version", version);
			xmlElement.SetAttribute("comment", comment);
			xmlElement.SetAttribute("countryname", countryName);
			xmlElement.SetAttribute("languagename", languageName);

			// A null URL writes no attribute, which LoadFromXml reads back as null.
			if (URL != null) xmlElement.SetAttribute("url", URL);

            if (!String.IsNullOrEmpty(SourceFilename))
            {
                xmlElement.SetAttribute("sourcefile", SourceFilename);
            }

			if (cultureInfo != null)
			{
				xmlElement.SetAttribute("culture", cultureInfo.Name);
			}

			// online and google-translate are written only when they differ from the values
			// LoadFromXml assumes for a missing attribute.
			if (this.Online)
			{
				xmlElement.SetAttribute("online", "1");
			}

			if (!GoogleTranslate)
			{
				xmlElement.SetAttribute("google-translate", "0");
			}

			foreach (LangText text in texts)
			{
				try
				{
					// The element is named by the Id, or "text" for entries without one, so an Id
					// that is not a valid XML name makes CreateElement throw.
					XmlElement newTextXmlElement = document.CreateElement(text.Id != null ? text.Id : "text");
					text.SaveToXml(newTextXmlElement, document);
					xmlElement.AppendChild(newTextXmlElement);
				}
				catch (Exception)
				{
					// The exception names the entry's Id and Original so that the failing text can
					// be found.
					throw new Exception("Error saving Text: id: " + text.Id + " text:" + text.Original);
				}
			}

			return true;
		}

		public bool SaveToFile(string fileName)
		{
			checkDictionary();
			// Sorting changes the in-memory order as well; the dictionaries are keyed by strings
			// and are not affected.
			SortByOriginal();
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateElement("langPack"));
			SaveToXml(document.DocumentElement, document);
			document.Save(fileName);

			return true;
		}

		/// <summary>
		/// Writes the same XML as SaveToFile but unsorted, and returns a MemoryStream rewound to
		/// its start that the caller must dispose.
		/// </summary>
		public Stream SaveToStream()
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateElement("langPack"));
			SaveToXml(document.DocumentElement, document);
			MemoryStream stream = new MemoryStream();
			document.Save(stream);
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}

		public bool LoadFromStream(Stream stream)
		{
			Invalidate();

			XmlDocument doc = new XmlDocument();
			bool res = false;
			doc.Load(stream);
			if (doc.DocumentElement != null)
			{
				res = this.LoadFromXml(doc.DocumentElement);
			}

			return res;
		}

		/// <summary>
		/// Setting true stops checkDictionary from reading the file; setting false makes the next
		/// lookup reread it.
		/// </summary>
		public bool Loaded
		{
			get
			{
				return loaded;
			}
			set
			{
				loaded = value;
			}
		}

		public bool Load()
		{
			lock (texts)
			{
				if (filename != "")
				{
					return this.LoadFromFile(filename);
				}

				return false;
			}
		}

		public bool Save()
		{
			if (filename != "")
			{
				return SaveToFile(filename);
			}
			return false;
		}

		/// <summary>
		/// Clears the list and text headers, then reads the file again; culture and GoogleTranslate
		/// keep their values when the file lacks those attributes, and with no filename the pack
		/// stays empty and unloaded.
		/// </summary>
		public void Reload()
		{
			texts.Clear();

			application = "";
			version = "";
			comment = "";
			languageName = "";
			countryName = "";

			loaded = false;

			this.textsDictionary = null;
			this.textsOriginals = null;
			this.textsOriginalsNoId = null;
			this.textsOriginals_CaseInsensitive = null;
			this.textsOriginalsNoId_CaseInsensitive = null;

			Load();
		}

		public string Application
		{
			get
			{
				return application;
			}
			set
			{
				application = value;
			}
		}

		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}

		public string CountryName
		{
			get
			{
				return countryName;
			}
			set
			{
				countryName = value;
			}
		}

		public string LanguageName
		{
			get
			{
				return languageName;
			}
			set
			{
				languageName = value;
			}
		}

		public string Filename
		{
			get
			{
				return filename;
			}
			set
			{
				filename = value;
			}
		}

		/// <summary>
		/// Assigning a list marks the pack loaded so the file does not overwrite it, and drops the
		/// dictionaries so that lookups index the new list.
		/// </summary>
		public LangTexts Texts
		{
			get
			{
				return texts;
			}
			set
			{
				texts = value;
				loaded = true;

				Invalidate();
			}
		}



		/// <summary>
		/// Deprecated entries are hidden and give null, just as unknown Ids do.
		/// </summary>
		public LangText FindText(string id)
		{
            this.checkDictionary();

			if (textsDictionary.ContainsKey(id))
			{
				LangText res = textsDictionary[id];
				if (!res.Deprecated)
				{
					return res;
				}
			}
			return null;
		}

		/// <summary>
		/// The NoId variants hold only texts without an Id; the _CaseInsensitive variants are keyed
		/// by Original.ToLower().
		/// </summary>
		protected Dictionary<string, LangText> textsOriginals;
		protected Dictionary<string, LangText> textsOriginalsNoId;
		protected Dictionary<string, LangText> textsOriginals_CaseInsensitive;
		protected Dictionary<string, LangText> textsOriginalsNoId_CaseInsensitive;


		/// <summary>
		/// Exact, case-sensitive match on Original over all texts, deprecated ones included; null
		/// or empty input gives null even if an entry has an empty Original.
		/// </summary>
		public LangText FindOriginal(string id)
		{
			if (String.IsNullOrEmpty(id)) return null;

			this.checkDictionary();

			if (textsOriginals.ContainsKey(id))
			{
				LangText res = textsOriginals[id];
				return res;
			}
			
			return null;
		}


		public LangText FindOriginalWithoutId(string id)
		{
			if (String.IsNullOrEmpty(id)) return null;

			this.checkDictionary();

			if (textsOriginalsNoId.ContainsKey(id))
			{
				LangText res = textsOriginalsNoId[id];
                return res;
			}
			
			return null;
		}


		/// <summary>
		/// The input is lowercased the same way as the keys, so "Save" finds an entry whose
		/// Original is "SAVE"; an empty string, unlike in FindOriginal, is looked up.
		/// </summary>
		public LangText FindOriginal_CaseInsensitive(string id)
		{
			if (id == null) return null;

            this.checkDictionary();

			if (textsOriginals_CaseInsensitive.ContainsKey(id.ToLower()))
			{
                LangText res = textsOriginals_CaseInsensitive[id.ToLower()];
				return res;
            }

			return null;
		}


		public LangText FindOriginalWithoutId_CaseInsensitive(string id)
		{
            this.checkDictionary();

			if (textsOriginalsNoId_CaseInsensitive.ContainsKey(id.ToLower()))
			{
            	LangText res = textsOriginalsNoId_CaseInsensitive[id.ToLower()];
				return res;
			}

			return null;
		}

		public CultureInfo CultureInfo
		{
			get
			{
				return this.cultureInfo;
			}
			set
			{
				this.cultureInfo = value;
			}
		}

		public bool Online { get; set; }

		public bool GoogleTranslate { get; set; }

		public string SourceFilename { get; set; }


		public string URL { get; set; }

		/// <summary>
		/// Case-insensitive and culture-sensitive comparison of Original, used by SortByOriginal.
		/// </summary>
		protected int sortByOriginal(LangText p1, LangText p2)
		{
			return string.Compare(p1.Original, p2.Original, true);
		}

		public void SortByOriginal()
		{
			this.Texts.Sort(this.sortByOriginal);
		}
	}
}
