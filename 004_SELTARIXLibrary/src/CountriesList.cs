/*
 * Builds an in-memory list of region entries. Each entry pairs a two-character code with a display
 * name, obtained by passing German (and in places English) text to Texts._. The CountriesList
 * constructor does all the work: it calls addCountry once per entry, and addCountry wraps the pair
 * in a new CountryInfo and appends it, so list order is exactly call order. Nothing is shared
 * between instances, so each new list runs every name through Texts._ again and reflects whatever
 * that call returns at that moment. CountryInfo is a plain mutable holder with no behaviour of its
 * own.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using SELTARIX.Locale;

namespace SELTARIX.Library
{
    /// <summary>
    /// Deriving from List&lt;CountryInfo&gt; makes every list member public, so callers can add,
    /// remove, reorder or clear entries after construction, and nothing here keeps codes unique or
    /// the order fixed. The list keeps no index by code, so finding an entry by code means a scan,
    /// for example Find(c =&gt; c.ISO == "DE").
    /// </summary>
    public class CountriesList : List<CountryInfo>
    {
        /// <summary>
        /// Protected so a subclass can append further entries. The base constructor runs before a
        /// subclass constructor body, so such entries always land after the ones added here.
        /// </summary>
        protected void addCountry(string iso, string name)
        {
            // Neither value is checked: a null, empty or longer code, or a code already present,
            // is appended as-is. A repeated code would make a first-match search return only the
            // earlier entry.
            Add(new CountryInfo { ISO = iso, Name = name });
        }

        /// <summary>
        /// Each entry's name is resolved once, here, and stored as a plain string. A later change
        /// in what Texts._ returns does not update an existing list; building a new CountriesList
        /// picks it up.
        /// </summary>
        public CountriesList()
        {
            // Special CodeSpaces and locations
            addCountry("--", Texts._("N / A"));
            // The placeholder "--" and the two regional codes come before the country entries, so
            // "--" is at index 0 and anything that iterates or binds the list meets these three
            // first.
            addCountry("AP", Texts._("Region Asien / Pazifik"));
            addCountry("EU", Texts._("Europa"));
            // Real Countries List
            addCountry("AD", Texts._("Andorra"));
            // From here the codes mostly run in ascending alphabetical order, but nothing sorts
            // the list, so the few calls placed out of sequence stay at the position where they
            // are called. Code that needs sorted order, such as List.BinarySearch by code, must
            // first Sort with a code comparer.
            addCountry("AE", Texts._("Vereinigte Arabische Emirate"));
            addCountry("AF", Texts._("Afghanistan"));
            addCountry("AG", Texts._("Antigua und Barbuda"));
            addCountry("AI", Texts._("Anguilla"));
            addCountry("AL", Texts._("Albanien"));
            addCountry("AM", Texts._("Armenien"));
            addCountry("AN", Texts._("Niederländische Antillen"));
            addCountry("AO", Texts._("Angola"));
            addCountry("AQ", Texts._("Antarktis"));
            addCountry("AR", Texts._("Argentinien"));
            addCountry("AS", Texts._("Amerikanisch-Samoa"));
            addCountry("AT", Texts._("Österreich"));
            addCountry("AU", Texts._("Australien"));
            addCountry("AW", Texts._("Aruba"));
            addCountry("AZ", Texts._("Aserbaidschan"));
            addCountry("BA", Texts._("Bosnien und Herzegowina"));
            addCountry("BB", Texts._("Barbados"));
            addCountry("BD", Texts._("Bangladesch"));
            addCountry("BE", Texts._("Belgien"));
            addCountry("BF", Texts._("Burkina Faso"));
            addCountry("BG", Texts._("Bulgarien"));
            addCountry("BH", Texts._("Bahrain"));
            addCountry("BI", Texts._("Burundi"));
            addCountry("BJ", Texts._("Benin"));
            addCountry("BM", Texts._("Bermuda"));
            addCountry("BN", Texts._("Brunei Darussalam"));
            addCountry("BO", Texts._("Bolivien"));
            addCountry("BR", Texts._("Brasilien"));
            addCountry("BS", Texts._("Bahamas"));
            addCountry("BT", Texts._("Bhutan"));
            addCountry("BV", Texts._("Bouvetinsel"));
            addCountry("BW", Texts._("Botswana"));
            addCountry("BY", Texts._("Weißrussland"));
            addCountry("BZ", Texts._("Belize"));
            addCountry("CA", Texts._("Kanada"));
            addCountry("CC", Texts._("Cocos (Keeling) Inseln"));
            addCountry("CD", Texts._("Kongo, Demokratische Republik"));
            addCountry("CF", Texts._("Zentralafrikanische Republik"));
            addCountry("CG", Texts._("Kongo"));
            addCountry("CH", Texts._("Schweiz"));
            addCountry("CI", Texts._("Côte d'Ivoire"));
            addCountry("CK", Texts._("Cook-Inseln"));
            addCountry("CL", Texts._("Chile"));
            addCountry("CM", Texts._("Kamerun"));
            addCountry("CN", Texts._("China"));
            addCountry("CO", Texts._("Kolumbien"));
            addCountry("CR", Texts._("Costa Rica"));
            addCountry("CU", Texts._("Kuba"));
            addCountry("CV", Texts._("Kap Verde"));
            addCountry("CX", Texts._("Weihnachtsinsel"));
            addCountry("CY", Texts._("Zypern"));
            addCountry("CZ", Texts._("Tschechische Republik"));
            addCountry("DE", Texts._("Deutschland"));
            addCountry("DJ", Texts._("Dschibuti"));
            addCountry("DK", Texts._("Dänemark"));
            addCountry("DM", Texts._("Dominica"));
            addCountry("DO", Texts._("Dominikanische Republik"));
            addCountry("DZ", Texts._("Algerien"));
            addCountry("EC", Texts._("Ecuador"));
            addCountry("EE", Texts._("Estland"));
            addCountry("EG", Texts._("Ägypten"));
            addCountry("EH", Texts._("Westsahara"));
            addCountry("ER", Texts._("Eritrea"));
            addCountry("ES", Texts._("Spanien"));
            addCountry("ET", Texts._("Äthiopien"));
            addCountry("FI", Texts._("Finnland"));
            addCountry("FJ", Texts._("Fidschi"));
            addCountry("FK", Texts._("Falklandinseln (Malvinas)"));
            addCountry("FM", Texts._("Mikronesien, Föderierte Staaten von"));
            addCountry("FO", Texts._("Färöer"));
            addCountry("FR", Texts._("Frankreich"));
            addCountry("FX", Texts._("Frankreich, Metropolitan"));
            addCountry("GA", Texts._("Gabun"));
            addCountry("GB", Texts._("Vereinigtes Königreich"));
            addCountry("GD", Texts._("Grenada"));
            addCountry("GE", Texts._("Georgien"));
            addCountry("GF", Texts._("Französisch-Guayana"));
            addCountry("GH", Texts._("Ghana"));
            addCountry("GI", Texts._("Gibraltar"));
            addCountry("GL", Texts._("Grönland"));
            addCountry("GM", Texts._("Gambia"));
            addCountry("GN", Texts._("Guinea"));
            addCountry("GP", Texts._("Guadeloupe"));
            addCountry("GQ", Texts._("Äquatorialguinea"));
            addCountry("GR", Texts._("Griechenland"));
            addCountry("GS", Texts._("Südgeorgien und die Südlichen Sandwichinseln"));
            addCountry("GT", Texts._("Guatemala"));
            addCountry("GU", Texts._("Guam"));
            addCountry("GW", Texts._("Guinea-Bissau"));
            addCountry("GY", Texts._("Guyana"));
            // Keys such as this one are English text while most are German. Texts._ receives the
            // text exactly as written, so any translation entry must use the same spelling.
            addCountry("HK", Texts._("Hong Kong"));
            addCountry("HM", Texts._("Heard und McDonald-Inseln"));
            addCountry("HN", Texts._("Honduras"));
            addCountry("HR", Texts._("Kroatien"));
            addCountry("HT", Texts._("Haiti"));
            addCountry("HU", Texts._("Ungarn"));
            addCountry("ID", Texts._("Indonesien"));
            addCountry("IE", Texts._("Irland"));
            addCountry("IL", Texts._("Israel"));
            addCountry("IN", Texts._("Indien"));
            addCountry("IO", Texts._("British Indian Ocean Territory"));
            addCountry("IQ", Texts._("Irak"));
            addCountry("IR", Texts._("Iran, Islamische Republik"));
            addCountry("IS", Texts._("Island"));
            addCountry("IT", Texts._("Italien"));
            addCountry("JM", Texts._("Jamaika"));
            addCountry("JO", Texts._("Jordan"));
            addCountry("JP", Texts._("Japan"));
            addCountry("KE", Texts._("Kenia"));
            addCountry("KG", Texts._("Kirgisistan"));
            addCountry("KH", Texts._("Kambodscha"));
            addCountry("KI", Texts._("Kiribati"));
            addCountry("KM", Texts._("Komoren"));
            addCountry("KN", Texts._("St. Kitts und Nevis"));
            addCountry("KP", Texts._("Korea, Demokratische Volksrepublik"));
            addCountry("KR", Texts._("Korea, Republik"));
            addCountry("KW", Texts._("Kuwait"));
            addCountry("KY", Texts._("Cayman Islands"));
            addCountry("KZ", Texts._("Kasachstan"));
            addCountry("LA", Texts._("Lao Demokratischen Volksrepublik"));
            addCountry("LB", Texts._("Libanon"));
            addCountry("LC", Texts._("Saint Lucia"));
            addCountry("LI", Texts._("Liechtenstein"));
            addCountry("LK", Texts._("Sri Lanka"));
            addCountry("LR", Texts._("Liberia"));
            addCountry("LS", Texts._("Lesotho"));
            addCountry("LT", Texts._("Litauen"));
            addCountry("LU", Texts._("Luxemburg"));
            addCountry("LV", Texts._("Lettland"));
            addCountry("LY", Texts._("Dschamahirija"));
            addCountry("MA", Texts._("Marokko"));
            addCountry("MC", Texts._("Monaco"));
            addCountry("MD", Texts._("Moldau, Republik"));
            addCountry("MG", Texts._("Madagaskar"));
            addCountry("MH", Texts._("Marshall-Inseln"));
            addCountry("MK", Texts._("Mazedonien"));
            addCountry("ML", Texts._("Mali"));
            addCountry("MM", Texts._("Myanmar"));
            addCountry("MN", Texts._("Mongolei"));
            addCountry("MO", Texts._("Macau"));
            addCountry("MP", Texts._("Nördliche Marianen"));
            addCountry("MQ", Texts._("Martinique"));
            addCountry("MR", Texts._("Mauretanien"));
            addCountry("MS", Texts._("Montserrat"));
            addCountry("MT", Texts._("Malta"));
            addCountry("MU", Texts._("Mauritius"));
            addCountry("MV", Texts._("Malediven"));
            addCountry("MW", Texts._("Malawi"));
            addCountry("MX", Texts._("Mexiko"));
            addCountry("MY", Texts._("Malaysia"));
            addCountry("MZ", Texts._("Mosambik"));
            addCountry("NA", Texts._("Namibia"));
            addCountry("NC", Texts._("Neukaledonien"));
            addCountry("NE", Texts._("Niger"));
            addCountry("NF", Texts._("Norfolk Island"));
            addCountry("NG", Texts._("Nigeria"));
            addCountry("NI", Texts._("Nicaragua"));
            addCountry("NL", Texts._("Niederlande"));
            addCountry("NO", Texts._("Norwegen"));
            addCountry("NP", Texts._("Nepal"));
            addCountry("NR", Texts._("Nauru"));
            addCountry("NU", Texts._("Niue"));
            addCountry("NZ", Texts._("Neuseeland"));
            addCountry("OM", Texts._("Oman"));
            addCountry("PA", Texts._("Panama"));
            addCountry("PE", Texts._("Peru"));
            addCountry("PF", Texts._("Französisch-Polynesien"));
            addCountry("PG", Texts._("Papua-Neuguinea"));
            addCountry("PH", Texts._("Philippinen"));
            addCountry("PK", Texts._("Pakistan"));
            addCountry("PL", Texts._("Polen"));
            addCountry("PM", Texts._("St. Pierre und Miquelon"));
            addCountry("PN", Texts._("Pitcairn-Inseln"));
            addCountry("PR", Texts._("Puerto Rico"));
            addCountry("PS", Texts._("Palästinensische Autonomiegebiete"));
            addCountry("PT", Texts._("Portugal"));
            addCountry("PW", Texts._("Palau"));
            addCountry("PY", Texts._("Paraguay"));
            addCountry("QA", Texts._("Katar"));
            addCountry("RE", Texts._("Wiedervereinigung"));
            addCountry("RO", Texts._("Rumänien"));
            addCountry("RU", Texts._("Russische Föderation"));
            addCountry("RW", Texts._("Ruanda"));
            addCountry("SA", Texts._("Saudi-Arabien"));
            addCountry("SB", Texts._("Salomonen"));
            addCountry("SC", Texts._("Seychellen"));
            addCountry("SD", Texts._("Sudan"));
            addCountry("SE", Texts._("Schweden"));
            addCountry("SG", Texts._("Singapur"));
            addCountry("SH", Texts._("St. Helena"));
            addCountry("SI", Texts._("Slowenien"));
            addCountry("SJ", Texts._("Svalbard und Jan Mayen"));
            addCountry("SK", Texts._("Slowakei"));
            addCountry("SL", Texts._("Sierra Leone"));
            addCountry("SM", Texts._("San Marino"));
            addCountry("SN", Texts._("Senegal"));
            addCountry("SO", Texts._("Somalia"));
            addCountry("SR", Texts._("Suriname"));
            addCountry("ST", Texts._("Sao Tome und Principe"));
            addCountry("SV", Texts._("El Salvador"));
            addCountry("SY", Texts._("Arabischen Republik Syrien"));
            addCountry("SZ", Texts._("Swasiland"));
            addCountry("TC", Texts._("Turks-und Caicosinseln"));
            addCountry("TD", Texts._("Tschad"));
            addCountry("TF", Texts._("Französisch Südliche Territorien"));
            addCountry("TG", Texts._("Togo"));
            addCountry("TH", Texts._("Thailand"));
            addCountry("TJ", Texts._("Tadschikistan"));
            addCountry("TK", Texts._("Tokelau"));
            addCountry("TM", Texts._("Turkmenistan"));
            addCountry("TN", Texts._("Tunesien"));
            addCountry("TO", Texts._("Tonga"));
            // TL is added after TO rather than between TK and TM, one of the places where list
            // position does not follow code order.
            addCountry("TL", Texts._("Timor-Leste"));
            addCountry("TR", Texts._("Türkei"));
            addCountry("TT", Texts._("Trinidad und Tobago"));
            addCountry("TV", Texts._("Tuvalu"));
            addCountry("TW", Texts._("Taiwan"));
            addCountry("TZ", Texts._("Tansania, Vereinigte Republik"));
            addCountry("UA", Texts._("Ukraine"));
            addCountry("UG", Texts._("Uganda"));
            addCountry("UM", Texts._("Vereinigte Staaten von Amerika Ozeanien"));
            addCountry("US", Texts._("Vereinigte Staaten"));
            addCountry("UY", Texts._("Uruguay"));
            addCountry("UZ", Texts._("Usbekistan"));
            addCountry("VA", Texts._("Heiliger Stuhl (Vatikanstadt)"));
            addCountry("VC", Texts._("Saint Vincent und die Grenadinen"));
            addCountry("VE", Texts._("Venezuela"));
            addCountry("VG", Texts._("Britische Jungferninseln"));
            // The key ends in a space, which is passed unchanged to Texts._ and stays in Name
            // whenever the lookup hands back its input.
            addCountry("VI", Texts._("Virgin Islands, U. S. "));
            addCountry("VN", Texts._("Vietnam"));
            addCountry("VU", Texts._("Vanuatu"));
            addCountry("WF", Texts._("Wallis und Futuna"));
            addCountry("WS", Texts._("Samoa"));
            addCountry("YE", Texts._("Jemen"));
            addCountry("YT", Texts._("Mayotte"));
            // RS is placed between YT and ZA, near the end of the list rather than at its
            // alphabetical position.
            addCountry("RS", Texts._("Serbien"));
            addCountry("ZA", Texts._("Südafrika"));
            addCountry("ZM", Texts._("Sambia"));
            // ME sits between ZM and ZW. Moving any entry to its alphabetical place changes the
            // index of every entry between the old and new positions, which matters to callers
            // that keep indexes rather than codes.
            addCountry("ME", Texts._("Montenegro"));
            addCountry("ZW", Texts._("Simbabwe"));
            // These three entries are categories rather than places, named for an anonymous proxy,
            // a satellite provider and "other". Their codes mix a letter with a digit, so a check
            // that a code is two letters would not accept them.
            addCountry("A1", Texts._("Anonymous Proxy"));
            addCountry("A2", Texts._("Satelliten-Provider"));
            addCountry("O1", Texts._("Andere"));
            // The entries from AX to MF are appended at the very end, after the category codes,
            // instead of at their alphabetical positions.
            addCountry("AX", Texts._("Aland-Inseln"));
            addCountry("GG", Texts._("Guernsey"));
            addCountry("IM", Texts._("Isle of Man"));
            addCountry("JE", Texts._("Jersey"));
            addCountry("BL", Texts._("Saint Barthelemy"));
            addCountry("MF", Texts._("Saint Martin"));
        }
    }

    /// <summary>
    /// Holds one entry. Both properties have public setters, so any holder of a CountriesList can
    /// rename or recode an entry in place, and every reader of that same list sees the change.
    /// </summary>
    public class CountryInfo
    {
        /// <summary>
        /// Stores whatever string Texts._ returned for the key when the list was built; it is not
        /// looked up again.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Codes here are upper-case letters or digits, plus "--". A plain == comparison is ordinal
        /// and case-sensitive, so "de" does not match "DE" unless the caller normalises case.
        /// </summary>
        public string ISO
        {
            get;
            set;
        }
    }
}
