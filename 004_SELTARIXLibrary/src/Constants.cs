/*
 * Central table of fixed values shared across the library: date and time format patterns, numeric
 * language and country identifiers, a few settings that can be changed at run time, and lookups
 * that translate between them. GetCountryLanguages turns a two-letter country code string into one
 * or more language IDs. GetCountryID goes the other way, from a language ID to a default country
 * ID. The LanguageIs… predicates sort language IDs into families. All IDs are plain long values
 * with overlapping ranges, so nothing in the type system stops a country ID from being passed
 * where a language ID is expected.
 */
using System;

namespace SELTARIX.Library {

    /// <summary>
    /// Only static members, so it is never instantiated. The const members are compiled into each
    /// caller's assembly, so a changed const value only reaches code that is rebuilt, while the
    /// static fields further down are read when the code runs.
    /// </summary>
    public static class Constants {

        // ----------------------------------------------------------------------------
        // !!! availables constants in databases and/or language file are unsupported !!!
        // ----------------------------------------------------------------------------

        public const string ServiceEMail = "service1@support.example;service2@support.example";
        public const string ServiceName = "Service";

        /// <summary>
        /// Two-digit day and two-digit month, then the four-digit year, joined by dots. A dot is
        /// not a date format specifier in .NET, so it is written literally whatever the culture.
        /// </summary>
        public const string DateShort = "dd.MM.yyyy";
        /// <summary>
        /// Same fields in year, month, day order joined by underscores. Because every field has a
        /// fixed width, strings in this form sort alphabetically in calendar order.
        /// </summary>
        public const string DateShort2 = "yyyy_MM_dd";
        /// <summary>
        /// Year-month-day joined by hyphens. A hyphen is copied literally and does not depend on
        /// the formatting culture.
        /// </summary>
        public const string DateShortEN = "yyyy-MM-dd";
        /// <summary>
        /// Adds 24-hour HH and minutes to DateShort. In .NET the ':' stands for the culture's time
        /// separator rather than a literal colon, so formatting with CultureInfo.InvariantCulture
        /// keeps it a colon. HH runs 00 to 23, and there is no AM/PM marker.
        /// </summary>
        public const string DateTimeShort = "dd.MM.yyyy HH:mm";
        /// <summary>
        /// Time of day alone, for example 09:05 in the morning or 21:05 in the evening.
        /// </summary>
        public const string TimeShort = "HH:mm";
        /// <summary>
        /// DateTimeShort with seconds added; its value is identical to DateTimeShortAll.
        /// </summary>
        public const string DateTimeShort2 = "dd.MM.yyyy HH:mm:ss";
        /// <summary>
        /// Hyphenated date, a space, then 24-hour time with seconds. It has no offset or zone
        /// marker, so the clock values are written as they are, whatever the DateTimeKind.
        /// </summary>
        public const string DateTimeShortEN = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Neither T nor Z is a format specifier, so both are copied as literal letters. The
        /// pattern does not convert to UTC: a local DateTime is printed with its local clock values
        /// followed by Z. A lowercase z would instead print an offset.
        /// </summary>
        public const string DateTimeShortENZ = "yyyy-MM-ddTHH:mm:ssZ";
        /// <summary>
        /// dddd prints the full weekday name and MMMM the full month name in the language of the
        /// formatting culture. The pattern ends with a space, which appears in the output.
        /// </summary>
        public const string DateLong = "dddd dd. MMMM yyyy ";
        /// <summary>
        /// The long date above without its trailing space, followed by the 24-hour time.
        /// </summary>
        public const string DateTimeLong = "dddd dd. MMMM yyyy HH:mm";
        
        /// <summary>
        /// Year down to milliseconds (fff is three digits) joined by underscores. There are no
        /// spaces, dots or colons, and the fixed field widths make alphabetical order match time
        /// order.
        /// </summary>
        public const string DateTimeForLog = "yyyy_MM_dd_HH_mm_ss_fff";
        /// <summary>
        /// DateTimeForLog without milliseconds, so two moments within the same second give the same
        /// string.
        /// </summary>
        public const string DateTimeForLog2 = "yyyy_MM_dd_HH_mm_ss";
        /// <summary>
        /// Date-only form; its value equals DateShort2.
        /// </summary>
        public const string DateTimeForLog3 = "yyyy_MM_dd";
        /// <summary>
        /// Same value as DateTimeShort2, so the two are interchangeable.
        /// </summary>
        public const string DateTimeShortAll = "dd.MM.yyyy HH:mm:ss";

        // keep in sync with frontend
        public const long LanguageGerman = 1;
        public const long LanguageEnglisch = 2;
        public const long LanguageSpanish = 3;
        public const long LanguageFrench = 4;
        public const long LanguageItalian = 5;
        public const long LanguageDutch = 6;
        public const long LanguageRussian = 7;
        public const long LanguageSwiss = 8;
        public const long LanguagePolish = 9;
        public const long LanguageDanish = 10;
        /// <summary>
        /// LanguageEnglischGB (11) and LanguageEnglisch (2) are separate IDs. GetCountryLanguages
        /// returns both for GB, with 11 first, and GetCountryID maps both to CountryUnitedKingdom.
        /// </summary>
        public const long LanguageEnglischGB = 11;
        public const long LanguageFinnsh = 12;
        public const long LanguageNorwegian = 13;
        public const long LanguageSwedish = 14;
        public const long LanguageHungarian = 15;
        public const long LanguageBulgarian = 16;
        /// <summary>
        /// The Swiss variants (8, 17 and 25) are IDs of their own, apart from German (1), French
        /// (4) and Italian (5). GetCountryID maps only 17 to Switzerland, while 8 and 25 fall to
        /// its default.
        /// </summary>
        public const long LanguageSwissFrench = 17;
        public const long LanguageCroatian = 18;
        public const long LanguageCzech = 19;
        public const long LanguageRomanian = 20;
        public const long LanguageSlovenian = 21;
        public const long LanguageSlovakia = 22;
        public const long LanguageTurkish = 23;
        /// <summary>
        /// No language constant has the value 24: the IDs jump from LanguageTurkish (23) to this
        /// one (25), so a loop from 1 to 25 meets one value with no constant.
        /// </summary>
        public const long LanguageSwissItalian = 25;

        #region Country IDs

        // keep in sync with frontend
        public const long CountryGermany = 1;
        public const long CountryNetherlands = 2;
        public const long CountrySpain = 3;
        /// <summary>
        /// No country constant uses the values 4, 5 or 7. Austria appears twice, here as 6 and
        /// again as CountryAustria2 with 22.
        /// </summary>
        public const long CountryAustria = 6;
        /// <summary>
        /// Not every ID is a country. This one, CountryEurope (9), CountryAnonymousProxy (248),
        /// CountrySatelliteProvider (249) and CountryOther (250) name regions or other groupings.
        /// </summary>
        public const long CountryAsiaPacificRegion = 8;
        public const long CountryEurope = 9;
        public const long CountryAndorra = 10;
        public const long CountryUnitedArabEmirates = 11;
        public const long CountryAfghanistan = 12;
        public const long CountryAntiguaandBarbuda = 13;
        public const long CountryAnguilla = 14;
        public const long CountryAlbania = 15;
        public const long CountryArmenia = 16;
        public const long CountryNetherlandsAntilles = 17;
        public const long CountryAngola = 18;
        public const long CountryAntarctica = 19;
        public const long CountryArgentina = 20;
        public const long CountryAmericanSamoa = 21;
        /// <summary>
        /// Second Austria ID. In the ISO region, CountryAT has this value (22), while the
        /// one-letter CountryO has 6.
        /// </summary>
        public const long CountryAustria2 = 22;
        public const long CountryAustralia = 23;
        public const long CountryAruba = 24;
        public const long CountryAzerbaijan = 25;
        public const long CountryBosniaandHerzegovina = 26;
        public const long CountryBarbados = 27;
        public const long CountryBangladesh = 28;
        public const long CountryBelgium = 29;
        public const long CountryBurkinaFaso = 30;
        public const long CountryBulgaria = 31;
        public const long CountryBahrain = 32;
        public const long CountryBurundi = 33;
        public const long CountryBenin = 34;
        public const long CountryBermuda = 35;
        public const long CountryBruneiDarussalam = 36;
        public const long CountryBolivia = 37;
        public const long CountryBrazil = 38;
        public const long CountryBahamas = 39;
        public const long CountryBhutan = 40;
        public const long CountryBouvetIsland = 41;
        public const long CountryBotswana = 42;
        public const long CountryBelarus = 43;
        public const long CountryBelize = 44;
        public const long CountryCanada = 45;
        public const long CountryCocosKeelingIslands = 46;
        public const long CountryCongoTheDemocraticRepublicofthe = 47;
        public const long CountryCentralAfricanRepublic = 48;
        public const long CountryCongo = 49;
        public const long CountrySwitzerland = 50;
        public const long CountryCoteDIvoire = 51;
        public const long CountryCookIslands = 52;
        public const long CountryChile = 53;
        public const long CountryCameroon = 54;
        public const long CountryChina = 55;
        public const long CountryColombia = 56;
        public const long CountryCostaRica = 57;
        public const long CountryCuba = 58;
        public const long CountryCapeVerde = 59;
        public const long CountryChristmasIsland = 60;
        public const long CountryCyprus = 61;
        public const long CountryCzechRepublic = 62;
        public const long CountryDjibouti = 63;
        public const long CountryDenmark = 64;
        public const long CountryDominica = 65;
        public const long CountryDominicanRepublic = 66;
        public const long CountryAlgeria = 67;
        public const long CountryEcuador = 68;
        public const long CountryEstonia = 69;
        public const long CountryEgypt = 70;
        public const long CountryWesternSahara = 71;
        public const long CountryEritrea = 72;
        public const long CountryEthiopia = 73;
        public const long CountryFinland = 74;
        public const long CountryFiji = 75;
        public const long CountryFalklandIslandsMalvinas = 76;
        public const long CountryMicronesiaFederatedStatesof = 77;
        public const long CountryFaroeIslands = 78;
        public const long CountryFrance = 79;
        public const long CountryFranceMetropolitan = 80;
        public const long CountryGabon = 81;
        /// <summary>
        /// GetCountryID returns this ID for both English language IDs. It is also the default for
        /// every language ID that has no case there.
        /// </summary>
        public const long CountryUnitedKingdom = 82;
        public const long CountryGrenada = 83;
        public const long CountryGeorgia = 84;
        public const long CountryFrenchGuiana = 85;
        public const long CountryGhana = 86;
        public const long CountryGibraltar = 87;
        public const long CountryGreenland = 88;
        public const long CountryGambia = 89;
        public const long CountryGuinea = 90;
        public const long CountryGuadeloupe = 91;
        public const long CountryEquatorialGuinea = 92;
        public const long CountryGreece = 93;
        public const long CountrySouthGeorgiaandtheSouthSandwichIslands = 94;
        public const long CountryGuatemala = 95;
        public const long CountryGuam = 96;
        public const long CountryGuineaBissau = 97;
        public const long CountryGuyana = 98;
        public const long CountryHongKong = 99;
        public const long CountryHeardIslandandMcDonaldIslands = 100;
        public const long CountryHonduras = 101;
        public const long CountryCroatia = 102;
        public const long CountryHaiti = 103;
        public const long CountryHungary = 104;
        public const long CountryIndonesia = 105;
        public const long CountryIreland = 106;
        public const long CountryIsrael = 107;
        public const long CountryIndia = 108;
        public const long CountryBritishIndianOceanTerritory = 109;
        public const long CountryIraq = 110;
        public const long CountryIranIslamicRepublicof = 111;
        public const long CountryIceland = 112;
        public const long CountryItaly = 113;
        public const long CountryJamaica = 114;
        public const long CountryJordan = 115;
        public const long CountryJapan = 116;
        public const long CountryKenya = 117;
        public const long CountryKyrgyzstan = 118;
        public const long CountryCambodia = 119;
        public const long CountryKiribati = 120;
        public const long CountryComoros = 121;
        public const long CountrySaintKittsandNevis = 122;
        public const long CountryKoreaDemocraticPeoplesRepublicof = 123;
        public const long CountryKoreaRepublicof = 124;
        public const long CountryKuwait = 125;
        public const long CountryCaymanIslands = 126;
        public const long CountryKazakstan = 127;
        public const long CountryLaoPeoplesDemocraticRepublic = 128;
        public const long CountryLebanon = 129;
        public const long CountrySaintLucia = 130;
        public const long CountryLiechtenstein = 131;
        public const long CountrySriLanka = 132;
        public const long CountryLiberia = 133;
        public const long CountryLesotho = 134;
        public const long CountryLithuania = 135;
        public const long CountryLuxembourg = 136;
        public const long CountryLatvia = 137;
        public const long CountryLibyanArabJamahiriya = 138;
        public const long CountryMorocco = 139;
        public const long CountryMonaco = 140;
        public const long CountryMoldovaRepublicof = 141;
        public const long CountryMadagascar = 142;
        public const long CountryMarshallIslands = 143;
        public const long CountryMacedonia = 144;
        public const long CountryMali = 145;
        public const long CountryMyanmar = 146;
        public const long CountryMongolia = 147;
        public const long CountryMacau = 148;
        public const long CountryNorthernMarianaIslands = 149;
        public const long CountryMartinique = 150;
        public const long CountryMauritania = 151;
        public const long CountryMontserrat = 152;
        public const long CountryMalta = 153;
        public const long CountryMauritius = 154;
        public const long CountryMaldives = 155;
        public const long CountryMalawi = 156;
        public const long CountryMexico = 157;
        public const long CountryMalaysia = 158;
        public const long CountryMozambique = 159;
        public const long CountryNamibia = 160;
        public const long CountryNewCaledonia = 161;
        public const long CountryNiger = 162;
        public const long CountryNorfolkIsland = 163;
        public const long CountryNigeria = 164;
        public const long CountryNicaragua = 165;
        public const long CountryNorway = 166;
        public const long CountryNepal = 167;
        public const long CountryNauru = 168;
        public const long CountryNiue = 169;
        public const long CountryNewZealand = 170;
        public const long CountryOman = 171;
        public const long CountryPanama = 172;
        public const long CountryPeru = 173;
        public const long CountryFrenchPolynesia = 174;
        public const long CountryPapuaNewGuinea = 175;
        public const long CountryPhilippines = 176;
        public const long CountryPakistan = 177;
        public const long CountryPoland = 178;
        public const long CountrySaintPierreandMiquelon = 179;
        public const long CountryPitcairnIslands = 180;
        public const long CountryPuertoRico = 181;
        public const long CountryPalestinianTerritory = 182;
        public const long CountryPortugal = 183;
        public const long CountryPalau = 184;
        public const long CountryParaguay = 185;
        public const long CountryQatar = 186;
        public const long CountryReunion = 187;
        public const long CountryRomania = 188;
        public const long CountryRussianFederation = 189;
        public const long CountryRwanda = 190;
        public const long CountrySaudiArabia = 191;
        public const long CountrySolomonIslands = 192;
        public const long CountrySeychelles = 193;
        public const long CountrySudan = 194;
        public const long CountrySweden = 195;
        public const long CountrySingapore = 196;
        public const long CountrySaintHelena = 197;
        public const long CountrySlovenia = 198;
        public const long CountrySvalbardandJanMayen = 199;
        public const long CountrySlovakia = 200;
        public const long CountrySierraLeone = 201;
        public const long CountrySanMarino = 202;
        public const long CountrySenegal = 203;
        public const long CountrySomalia = 204;
        public const long CountrySuriname = 205;
        public const long CountrySaoTomeandPrincipe = 206;
        public const long CountryElSalvador = 207;
        public const long CountrySyrianArabRepublic = 208;
        public const long CountrySwaziland = 209;
        public const long CountryTurksandCaicosIslands = 210;
        public const long CountryChad = 211;
        public const long CountryFrenchSouthernTerritories = 212;
        public const long CountryTogo = 213;
        public const long CountryThailand = 214;
        public const long CountryTajikistan = 215;
        public const long CountryTokelau = 216;
        public const long CountryTurkmenistan = 217;
        public const long CountryTunisia = 218;
        public const long CountryTonga = 219;
        public const long CountryTimorLeste = 220;
        public const long CountryTurkey = 221;
        public const long CountryTrinidadandTobago = 222;
        public const long CountryTuvalu = 223;
        public const long CountryTaiwan = 224;
        public const long CountryTanzaniaUnitedRepublicof = 225;
        public const long CountryUkraine = 226;
        public const long CountryUganda = 227;
        public const long CountryUnitedStatesMinorOutlyingIslands = 228;
        public const long CountryUnitedStates = 229;
        public const long CountryUruguay = 230;
        public const long CountryUzbekistan = 231;
        public const long CountryHolySeeVaticanCityState = 232;
        public const long CountrySaintVincentandtheGrenadines = 233;
        public const long CountryVenezuela = 234;
        public const long CountryVirginIslandsBritish = 235;
        public const long CountryVirginIslandsUS = 236;
        public const long CountryVietnam = 237;
        public const long CountryVanuatu = 238;
        public const long CountryWallisandFutuna = 239;
        public const long CountrySamoa = 240;
        public const long CountryYemen = 241;
        public const long CountryMayotte = 242;
        public const long CountrySerbia = 243;
        public const long CountrySouthAfrica = 244;
        public const long CountryZambia = 245;
        public const long CountryMontenegro = 246;
        public const long CountryZimbabwe = 247;
        public const long CountryAnonymousProxy = 248;
        public const long CountrySatelliteProvider = 249;
        public const long CountryOther = 250;
        public const long CountryAlandIslands = 251;
        public const long CountryGuernsey = 252;
        public const long CountryIsleofMan = 253;
        public const long CountryJersey = 254;
        public const long CountrySaintBarthelemy = 255;
        /// <summary>
        /// The highest country ID. The values run up to 256, one more than a byte can hold.
        /// </summary>
        public const long CountrySaintMartin = 256;

        #endregion

        #region Country ISOs

        // keep in sync with frontend
        public const long CountryDE = 1;
        /// <summary>
        /// The ISO names reuse the numbers of the region above: CountryDE and CountryGermany are
        /// both 1, and CountryGB and CountryUnitedKingdom are both 82. Because the values coincide,
        /// a single switch cannot use both names as case labels; the compiler rejects duplicate
        /// case constants.
        /// </summary>
        public const long CountryNL = 2;
        public const long CountryES = 3;
        /// <summary>
        /// One-letter name with the value 6, the same as CountryAustria, while CountryAT below is
        /// 22.
        /// </summary>
        public const long CountryO = 6;
        public const long CountryAP = 8;
        public const long CountryEU = 9;
        public const long CountryAD = 10;
        public const long CountryAE = 11;
        public const long CountryAF = 12;
        public const long CountryAG = 13;
        public const long CountryAI = 14;
        public const long CountryAL = 15;
        public const long CountryAM = 16;
        public const long CountryAN = 17;
        public const long CountryAO = 18;
        public const long CountryAQ = 19;
        public const long CountryAR = 20;
        public const long CountryAS = 21;
        /// <summary>
        /// Same value as CountryAustria2. GetCountryLanguages works on the string "AT" instead and
        /// maps it to German, without using these numeric IDs.
        /// </summary>
        public const long CountryAT = 22;
        public const long CountryAU = 23;
        public const long CountryAW = 24;
        public const long CountryAZ = 25;
        public const long CountryBA = 26;
        public const long CountryBB = 27;
        public const long CountryBD = 28;
        public const long CountryBE = 29;
        public const long CountryBF = 30;
        public const long CountryBG = 31;
        public const long CountryBH = 32;
        public const long CountryBI = 33;
        public const long CountryBJ = 34;
        public const long CountryBM = 35;
        public const long CountryBN = 36;
        public const long CountryBO = 37;
        public const long CountryBR = 38;
        public const long CountryBS = 39;
        public const long CountryBT = 40;
        public const long CountryBV = 41;
        public const long CountryBW = 42;
        public const long CountryBY = 43;
        public const long CountryBZ = 44;
        public const long CountryCA = 45;
        public const long CountryCC = 46;
        public const long CountryCD = 47;
        public const long CountryCF = 48;
        public const long CountryCG = 49;
        public const long CountryCH = 50;
        public const long CountryCI = 51;
        public const long CountryCK = 52;
        public const long CountryCL = 53;
        public const long CountryCM = 54;
        public const long CountryCN = 55;
        public const long CountryCO = 56;
        public const long CountryCR = 57;
        public const long CountryCU = 58;
        public const long CountryCV = 59;
        public const long CountryCX = 60;
        public const long CountryCY = 61;
        public const long CountryCZ = 62;
        public const long CountryDJ = 63;
        public const long CountryDK = 64;
        public const long CountryDM = 65;
        public const long CountryDO = 66;
        public const long CountryDZ = 67;
        public const long CountryEC = 68;
        public const long CountryEE = 69;
        public const long CountryEG = 70;
        public const long CountryEH = 71;
        public const long CountryER = 72;
        public const long CountryET = 73;
        public const long CountryFI = 74;
        public const long CountryFJ = 75;
        public const long CountryFK = 76;
        public const long CountryFM = 77;
        public const long CountryFO = 78;
        public const long CountryFR = 79;
        public const long CountryFX = 80;
        public const long CountryGA = 81;
        public const long CountryGB = 82;
        public const long CountryGD = 83;
        public const long CountryGE = 84;
        public const long CountryGF = 85;
        public const long CountryGH = 86;
        public const long CountryGI = 87;
        public const long CountryGL = 88;
        public const long CountryGM = 89;
        public const long CountryGN = 90;
        public const long CountryGP = 91;
        public const long CountryGQ = 92;
        public const long CountryGR = 93;
        public const long CountryGS = 94;
        public const long CountryGT = 95;
        public const long CountryGU = 96;
        public const long CountryGW = 97;
        public const long CountryGY = 98;
        public const long CountryHK = 99;
        public const long CountryHM = 100;
        public const long CountryHN = 101;
        public const long CountryHR = 102;
        public const long CountryHT = 103;
        public const long CountryHU = 104;
        public const long CountryID = 105;
        public const long CountryIE = 106;
        public const long CountryIL = 107;
        public const long CountryIN = 108;
        public const long CountryIO = 109;
        public const long CountryIQ = 110;
        public const long CountryIR = 111;
        public const long CountryIS = 112;
        public const long CountryIT = 113;
        public const long CountryJM = 114;
        public const long CountryJO = 115;
        public const long CountryJP = 116;
        public const long CountryKE = 117;
        public const long CountryKG = 118;
        public const long CountryKH = 119;
        public const long CountryKI = 120;
        public const long CountryKM = 121;
        public const long CountryKN = 122;
        public const long CountryKP = 123;
        public const long CountryKR = 124;
        public const long CountryKW = 125;
        public const long CountryKY = 126;
        public const long CountryKZ = 127;
        public const long CountryLA = 128;
        public const long CountryLB = 129;
        public const long CountryLC = 130;
        public const long CountryLI = 131;
        public const long CountryLK = 132;
        public const long CountryLR = 133;
        public const long CountryLS = 134;
        public const long CountryLT = 135;
        public const long CountryLU = 136;
        public const long CountryLV = 137;
        public const long CountryLY = 138;
        public const long CountryMA = 139;
        public const long CountryMC = 140;
        public const long CountryMD = 141;
        public const long CountryMG = 142;
        public const long CountryMH = 143;
        public const long CountryMK = 144;
        public const long CountryML = 145;
        public const long CountryMM = 146;
        public const long CountryMN = 147;
        public const long CountryMO = 148;
        public const long CountryMP = 149;
        public const long CountryMQ = 150;
        public const long CountryMR = 151;
        public const long CountryMS = 152;
        public const long CountryMT = 153;
        public const long CountryMU = 154;
        public const long CountryMV = 155;
        public const long CountryMW = 156;
        public const long CountryMX = 157;
        public const long CountryMY = 158;
        public const long CountryMZ = 159;
        public const long CountryNA = 160;
        public const long CountryNC = 161;
        public const long CountryNE = 162;
        public const long CountryNF = 163;
        public const long CountryNG = 164;
        public const long CountryNI = 165;
        public const long CountryNO = 166;
        public const long CountryNP = 167;
        public const long CountryNR = 168;
        public const long CountryNU = 169;
        public const long CountryNZ = 170;
        public const long CountryOM = 171;
        public const long CountryPA = 172;
        public const long CountryPE = 173;
        public const long CountryPF = 174;
        public const long CountryPG = 175;
        public const long CountryPH = 176;
        public const long CountryPK = 177;
        public const long CountryPL = 178;
        public const long CountryPM = 179;
        public const long CountryPN = 180;
        public const long CountryPR = 181;
        public const long CountryPS = 182;
        public const long CountryPT = 183;
        public const long CountryPW = 184;
        public const long CountryPY = 185;
        public const long CountryQA = 186;
        public const long CountryRE = 187;
        public const long CountryRO = 188;
        public const long CountryRU = 189;
        public const long CountryRW = 190;
        public const long CountrySA = 191;
        public const long CountrySB = 192;
        public const long CountrySC = 193;
        public const long CountrySD = 194;
        public const long CountrySE = 195;
        public const long CountrySG = 196;
        public const long CountrySH = 197;
        public const long CountrySI = 198;
        public const long CountrySJ = 199;
        public const long CountrySK = 200;
        public const long CountrySL = 201;
        public const long CountrySM = 202;
        public const long CountrySN = 203;
        public const long CountrySO = 204;
        public const long CountrySR = 205;
        public const long CountryST = 206;
        public const long CountrySV = 207;
        public const long CountrySY = 208;
        public const long CountrySZ = 209;
        public const long CountryTC = 210;
        public const long CountryTD = 211;
        public const long CountryTF = 212;
        public const long CountryTG = 213;
        public const long CountryTH = 214;
        public const long CountryTJ = 215;
        public const long CountryTK = 216;
        public const long CountryTM = 217;
        public const long CountryTN = 218;
        public const long CountryTO = 219;
        public const long CountryTL = 220;
        public const long CountryTR = 221;
        public const long CountryTT = 222;
        public const long CountryTV = 223;
        public const long CountryTW = 224;
        public const long CountryTZ = 225;
        public const long CountryUA = 226;
        public const long CountryUG = 227;
        public const long CountryUM = 228;
        public const long CountryUS = 229;
        public const long CountryUY = 230;
        public const long CountryUZ = 231;
        public const long CountryVA = 232;
        public const long CountryVC = 233;
        public const long CountryVE = 234;
        public const long CountryVG = 235;
        public const long CountryVI = 236;
        public const long CountryVN = 237;
        public const long CountryVU = 238;
        public const long CountryWF = 239;
        public const long CountryWS = 240;
        public const long CountryYE = 241;
        public const long CountryYT = 242;
        public const long CountryRS = 243;
        public const long CountryZA = 244;
        public const long CountryZM = 245;
        public const long CountryME = 246;
        public const long CountryZW = 247;
        /// <summary>
        /// A1, A2 and O1 are two-character names, not country codes. They carry the same values as
        /// CountryAnonymousProxy, CountrySatelliteProvider and CountryOther.
        /// </summary>
        public const long CountryA1 = 248;
        public const long CountryA2 = 249;
        public const long CountryO1 = 250;
        public const long CountryAX = 251;
        public const long CountryGG = 252;
        public const long CountryIM = 253;
        public const long CountryJE = 254;
        public const long CountryBL = 255;
        public const long CountryMF = 256;

        #endregion

        /// <summary>
        /// Unlike the const members above, these are static fields. Callers read their current
        /// value at run time, so they can be assigned at startup without rebuilding dependent
        /// assemblies, and any code can also reassign them later.
        /// </summary>
        public static string PasswordCryptKey = "<PASSWORD_CRYPT_KEY>";
        public static string QueryStringCryptKey = "<QUERY_STRING_CRYPT_KEY>";
        public static string QueryStringCryptedKey = "tag"; //itemID
        /// <summary>
        /// 10 * 1024 * 1024 is evaluated by the compiler as an int and gives 10,485,760.
        /// </summary>
        public static int MaxWebPictureSize = 10 * 1024 * 1024;
        public static string OnlinePaymentSystemPopupId = "<PAYMENT_POPUP_ID>";
        public static string OnlinePaymentSystemSecurityKey = "<PAYMENT_SECURITY_KEY>";
        public static int OnlinePaymentSystemProfile = 1;
        /// <summary>
        /// Held as a percentage number, 19.0 rather than 0.19. Passed as p to
        /// Double.SurchargePercent, a net 100.0 becomes 119.0.
        /// </summary>
        public static double VATValueGermany = 19.0;
        /// <summary>
        /// Starts at zero; nothing in this class changes it.
        /// </summary>
        public static int MaxPaymentDays = 0;
        /// <summary>
        /// German-language name for the country whose IDs are CountryGermany and CountryDE (both
        /// 1).
        /// </summary>
        public static string CountryNameDE = "Deutschland";
        /// <summary>
        /// Currency ID 1 has the same value as LanguageGerman and CountryGermany. All three are
        /// plain long values, so mixing them up compiles and runs without any error.
        /// </summary>
        public static long CurrencyEUR = 1;
        /// <summary>
        /// Three-letter code string for the currency whose numeric ID is CurrencyEUR.
        /// </summary>
        public static string Currency_ISO_EUR = "EUR";

        /// <summary>
        /// Maps a two-letter country code string to the language IDs used in that country. Matching
        /// is exact and case-sensitive, so "de" or " DE" fall through to the exception. A null code
        /// matches no case either and also throws, with nothing after the colon in the message.
        /// Each call builds a new array, so a caller can change the result without affecting later
        /// calls.
        /// </summary>
        public static long[] GetCountryLanguages(string ISO) {
            switch (ISO) {
                case "DE":
                case "AT":
                    // Austria shares German with Germany, so the result does not tell the two
                    // countries apart.
                    return new[] { LanguageGerman };
                case "ES":
                    return new[] { LanguageSpanish };
                case "FR":
                    return new[] { LanguageFrench };
                case "IT":
                    return new[] { LanguageItalian };
                case "NL":
                    return new[] { LanguageDutch };
                case "DK":
                    return new[] { LanguageDanish };
                case "GB":
                    // Two IDs with GB English first, so a caller that takes element 0 gets
                    // LanguageEnglischGB (11).
                    return new[] { LanguageEnglischGB, LanguageEnglisch };
                case "CH":
                    // Four IDs in this order: Swiss (8), SwissFrench (17), SwissItalian (25) and
                    // the general Italian (5). French (4) and German (1) are not included.
                    return new[] { LanguageSwiss, LanguageSwissFrench, LanguageSwissItalian, LanguageItalian };
                case "CZ":
                    return new[] { LanguageCzech };
            }

            // Every code other than the ten handled above ends here. The thrown type is the base
            // System.Exception, so a catch has to target Exception rather than a narrower type.
            throw new Exception("Country not supported: " + ISO);
        }

        /// <summary>
        /// Return default country for language.
        /// </summary>
        /// <param name="languageID"></param>
        /// <returns></returns>
        public static long GetCountryID(long languageID) {
            // Unlike GetCountryLanguages, this never throws: every ID, including 0 or a negative
            // value, gets a result. For example, LanguageSwissFrench (17) yields
            // CountrySwitzerland (50), but LanguageSwiss (8) and LanguageSwissItalian (25) have no
            // case and yield CountryUnitedKingdom (82).
            switch (languageID) {
                case LanguageGerman:
                    return CountryGermany;
                case LanguageEnglischGB:
                    return CountryUnitedKingdom;
                case LanguageSpanish:
                    return CountrySpain;
                case LanguageFrench:
                    return CountryFrance;
                case LanguageItalian:
                    return CountryItaly;
                case LanguageDutch:
                    return CountryNetherlands;
                // Russian maps to CountryRussianFederation (189), yet GetCountryLanguages has no
                // code that returns Russian. The two methods are therefore not inverses of each
                // other.
                case LanguageRussian:
                    return CountryRussianFederation;
                case LanguageSwissFrench:
                    return CountrySwitzerland;
                case LanguagePolish:
                    return CountryPoland;
                case LanguageDanish:
                    return CountryDenmark;
                case LanguageEnglisch:
                    return CountryUnitedKingdom;
                case LanguageFinnsh:
                    return CountryFinland;
                case LanguageNorwegian:
                    return CountryNorway;
                case LanguageSwedish:
                    return CountrySweden;
                case LanguageHungarian:
                    return CountryHungary;
                case LanguageBulgarian:
                    return CountryBulgaria;
                case LanguageCroatian:
                    return CountryCroatia;
                case LanguageCzech:
                    return CountryCzechRepublic;
                case LanguageRomanian:
                    return CountryRomania;
                case LanguageSlovenian:
                    return CountrySlovenia;
                case LanguageSlovakia:
                    return CountrySlovakia;
                case LanguageTurkish:
                    return CountryTurkey;
                // The default is the same ID the English cases return, so the result does not show
                // whether the language ID was known.
                default:
                    return CountryUnitedKingdom;
            }
        }

        /// <summary>
        /// True for eight IDs: German, Swiss, both English IDs, Dutch, Danish, Swedish and
        /// Norwegian. Swiss (8) counts as Germanic here, while SwissFrench (17) and SwissItalian
        /// (25) count as Romanic.
        /// </summary>
        public static bool LanguageIsGermanic(long languageID) {
            switch (languageID) {
                case LanguageGerman:
                    return true;
                case LanguageSwiss:
                    return true;
                case LanguageEnglisch:
                    return true;
                case LanguageEnglischGB:
                    return true;
                case LanguageDutch:
                    return true;
                case LanguageDanish:
                    return true;
                case LanguageSwedish:
                    return true;
                case LanguageNorwegian:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Six IDs count as Romanic, including both Swiss Romance variants and Romanian (20).
        /// </summary>
        public static bool LanguageIsRomanic(long languageID) {
            switch (languageID) {
                case LanguageSpanish:
                    return true;
                case LanguageFrench:
                    return true;
                case LanguageItalian:
                    return true;
                case LanguageSwissFrench:
                    return true;
                case LanguageRomanian:
                    return true;
                case LanguageSwissItalian:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Ignores languageID and returns false for every input, unknown IDs included.
        /// </summary>
        public static bool LanguageIsKeltic(long languageID) {
            //no language in language-table is keltic
            return false;
        }

        /// <summary>
        /// Seven IDs: Russian, Polish, Bulgarian, Croatian, Czech, Slovenian and LanguageSlovakia
        /// (22).
        /// </summary>
        public static bool LanguageIsSlavic(long languageID) {
            switch (languageID) {
                case LanguageRussian:
                    return true;
                case LanguagePolish:
                    return true;
                case LanguageBulgarian:
                    return true;
                case LanguageCroatian:
                    return true;
                case LanguageCzech:
                    return true;
                case LanguageSlovenian:
                    return true;
                case LanguageSlovakia:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finnish (12) and Hungarian (15) only. Across the five predicates, every language
        /// constant above belongs to exactly one family, except LanguageTurkish (23), for which all
        /// of them return false.
        /// </summary>
        public static bool LanguageIsFinnoUrgic(long languageID) {
            switch (languageID) {
                case LanguageFinnsh:
                    return true;
                case LanguageHungarian:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each entry is a one-character string, not a char, so membership checks compare strings.
        /// Only lowercase Latin letters plus ä, ö, ü and ß, the ten digits and the underscore are
        /// listed, 41 entries in all, so an uppercase letter, a hyphen or a space matches no entry.
        /// </summary>
        public static string[] ValidNameSigns = new[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "ö", "ü", "ä", "ß", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "_" };
        /// <summary>
        /// Digits 1 to 9 followed by 0, so an entry's index is not the digit it holds; index 9
        /// holds "0".
        /// </summary>
        public static string[] ValidNumbers = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };
        /// <summary>
        /// ValidNameSigns without the digits and the underscore: the 26 lowercase Latin letters
        /// plus ö, ü, ä and ß, 30 entries in all.
        /// </summary>
        public static string[] ValidAlphabeticSigns = new[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "ö", "ü", "ä", "ß" };
    }
}
