/*
 * Integer codes for language-region tags, with none as 0.
 */
namespace SELROVIA.Tools.Helpers
{
    /// <summary>
    /// CountryCode
    /// </summary>
    public enum CountryCodeType : int
    {
        /// <summary>
        /// The members are not listed in numeric order; de_DE = 490 comes right after none, and en
        /// = 10 follows it. Each value is set explicitly, so inserting a member cannot shift the
        /// others. Casting an unlisted int, such as 11, gives an unnamed enum value rather than an
        /// exception.
        /// </summary>
        none = 0,
        de_DE = 490,
        en = 10,
        en_US = 100,
        nl_NL = 310,
        nl_BE = 320,
        fr_BE = 321,
        fr_FR = 330,
        es_ES = 340,
        pt_PT = 351,
        de_LU = 352,
        fr_LU = 353,
        fi_FI = 358,
        bg_BG = 359,
        hu_HU = 360,
        lv_LV = 371,
        hr_HR = 385,
        sl_SL = 386,
        it_IT = 390,
        ro_RO = 400,
        de_CH = 410,
        fr_CH = 411,
        it_CH = 412,
        cs_CZ = 420,
        sk_SK = 421,
        de_AT = 430,
        en_GB = 440,
        da_DK = 450,
        nb_NO = 470,
        pl_PL = 480,
        pt_BR = 550,
        th_TH = 660,
        ru_RU = 700,
        ja_JP = 810,
        ko_KR = 820,
        zh_CN = 860,
        tr_TR = 900
    }
}
