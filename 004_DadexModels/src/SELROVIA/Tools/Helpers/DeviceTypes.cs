/*
 * Gives each supported device model a fixed integer code, so a model can be stored or compared as
 * that number and turned back into its name. No underlying type is declared, so it is int, and the
 * largest code, 1122515, fits well within it. The codes form separate numeric ranges of up to
 * seven digits instead of one running sequence. No member is derived from another.
 */
namespace SELROVIA.Tools.Helpers
{
    public enum DeviceTypes
    {
        /// <summary>
        /// Zero is default(DeviceTypes), so an unassigned field, or the result Enum.TryParse leaves
        /// on a failed parse, reads as NONE.
        /// </summary>
        NONE = 0,

        DELTA200 = 200,
        DELTA2000 = 202,
        DELTA2000_CD = 203,

        SELROVIA89_5 = 895,
        SELROVIA95_1 = 951,
        SELROVIA95_3_CD = 953,

        VARIO_89_5 = 10040,

        SWG200 = 1019,

        SPECTRA1600 = 10290,

        DELTA65 = 10910,
        DELTA65S = 11074,
        DELTA65_RS232 = 10631,

        KIGAZ900 = 10628,
        KIGAZ700 = 10629,
        KIGAZ500 = 10932,

        NOVA_H8 = 10510,
        NOVA2000 = 10690,
        NOVA9K = 10933,

        NOVAplus = 10930,
        NOVAcompact = 11020,

        SPECTRA1600_GL = 10523,
        HT_1600 = 10524,
        COSA1600 = 10525,
        SPECTRA2000 = 10540,
        SIGMA = 10570,
        HT_2300 = 10571,
        HT_1300X = 10572,
        DELTA2000_CD_IV = 10590,
        HT_2000A = 10591,
        HT_2000B = 10592,
        HT_2000C = 10593,
        VARIOplus = 10430,
        VARIOplus_Ind = 10620,
        HT_3000 = 10622,
        HT_1300N = 10632,
        RC_2000 = 10633,
        NEVAX_AC_50 = 10634,
        HT_1200N = 10637,
        HT_1210N = 10638,
        HT_1200NL = 10639,
        MGAplus = 10790,
        SELROVIA_SPECTRAplus = 10830,
        OPTIMA7 = 10831,
        AMPRO2000 = 10832,
        RASI700 = 10833,
        /// <summary>
        /// Names that differ only by trailing underscores are separate members with separate codes.
        /// Enum.Parse matches names exactly, so the underscore count must be exact too.
        /// </summary>
        SELROVIA_SPECTRAplus_ = 10834,
        GasAnalyser = 10835,
        OPTIMA7_CA = 10836,
        RASI700G = 10837,
        MGA11 = 10838,
        HT_2700 = 10839,
        COSA_707 = 10840,
        ElGas_07 = 10841,
        SPECTRAplus = 10842,
        HOVAL = 10843,
        Optima7_Alstom = 10844,
        SPECTRAplus_Eltel = 10845,
        SPECTRAplus_Ansaldo = 10846,
        SPECTRAplus_FAIR = 10847,
        SPECTRAplus_HOVAL = 10848,

        AMPRO1000 = 10911,
        RASI800 = 10931,
        HT_2900 = 10934,
        MFplus = 10990,

        DELTAsmart = 11070,
        RASI300 = 11071,
        AMPRO1000_ = 11072,
        Viessmann = 11075,
        Vaillant = 11076,
        BluFlame = 11077,

        DM9600 = 11280,
        DPM9600 = 11281,
        HT_1700 = 11282,
        DM9600_CHP = 11283,
        DM9600_ = 11286,

        SELROVIA_SPECTRA = 11220,
        SELROVIA_OPTIMA = 11221,
        AMPROplus = 11222,
        EiUK_Rasi_700 = 11223,
        SELROVIA_SPECTRA_ELCO = 11224,
        Gas_Analyser = 11225,
        SELROVIA_OPTIMA_CA = 11226,
        EiUK_Rasi_700_ = 11227,
        MGA11_ = 11228,
        HODAKA_HT_2700 = 11229,
        /// <summary>
        /// From here the codes grow to six digits, so 112210 follows 11229 in value as well as in
        /// declaration order.
        /// </summary>
        COSA_707_ = 112210,
        ElGas_07_ = 112211,
        SPECTRAplus_ = 112212,
        SPECTRAplus__ = 112213,
        SELROVIA_OPTIMA_Alstom = 112214,
        SPECTRA = 112215,
        SPECTRAplus_ANSALDO = 112216,
        SPECTRAfair = 112217,
        SPECTRAplus_HOVAL_UK = 112218,
        CBS_700 = 112219,
        SELROVIA_RW5 = 112220,
        SPECTRA_E_Proof = 112221,

        SELROVIA_OPTIMA_ = 1122500,
        SELROVIA_OPTIMA__ = 1122501,
        OPTIMA_BioGas_2G = 1122502,
        OPTIMA_Landfill = 1122503,
        BIOGAZ7 = 1122504,
        SaM_BA_20_ = 1122505,
        OPTIMA_BioGas = 1122506,
        Rasi700_BioGas_ = 1122507,
        OPTIMA_BioGas_ = 1122508,
        HT_2700_BioGas = 1122509,
        OEM = 1122510,
        OEM1 = 1122511,
        OEM2 = 1122512,
        OEM3 = 1122513,
        OEM4 = 1122514,
        OEM5 = 1122515,

        /// <summary>
        /// This block is declared after larger codes. Enum.GetValues sorts by value, so these 30830
        /// to 30848 codes come before the 112210 range when enumerated.
        /// </summary>
        Optima7_BioGas = 30830,
        Optima7_BioGas_Gembio = 30831,
        Optima7_BioGas_2G = 30832,
        Optima7_Landfill = 30833,
        BioGaz7 = 30834,
        SaM_BA_20 = 30835,
        BioGas_06 = 30836,
        Rasi700_BioGas = 30837,
        BioGas = 30838,
        HT2700_BioGas = 30839,
        BioGas_ = 30840,
        BioGas__ = 30841,
        BioGas___ = 30842,
        BioGas____ = 30843,
        BioGas_____ = 30844,
        BioGas______ = 30845,
        BioGas_______ = 30846,
        BioGas________ = 30847,
        BioGas_________ = 30848,

        /// <summary>
        /// Every code in the list is unique, so Enum.ToString returns exactly one name for each
        /// listed code. An unlisted integer cast to DeviceTypes is still legal and prints as its
        /// number.
        /// </summary>
        H8R_Ind = 14000

    }
}
