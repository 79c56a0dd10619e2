/*
 * Exposes localized UI strings as read-only static properties, each of which forwards one fixed
 * key to ResourceManager.GetString together with resourceCulture. Every getter here passes a
 * string literal spelled exactly like its own property name, so property and key stay matched only
 * while both are edited together. ResourceManager and resourceCulture are the only state these
 * getters touch, and none of them stores a result. Each read is therefore a fresh lookup against
 * whatever culture is set at that moment. No call order is needed between properties, and reading
 * one has no effect on any other.
 */
namespace tallavo {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class SYDARO_Resource {

        /// <summary>
        /// Begins the run of numbered loading tips in this class, SPEC_LOADING_TIP_25 through
        /// SPEC_LOADING_TIP_60, which is 60 - 25 + 1 = 36 properties. The getters take no index, so
        /// code that wants tip n by number cannot reach it through these properties and has to name
        /// the property directly.
        /// </summary>
        internal static string SPEC_LOADING_TIP_25 {
            get {
                // With the standard .NET ResourceManager, this call looks the key up for
                // resourceCulture first. It then walks that culture's parent chain down to the
                // neutral resources, so a culture lacking a translation of this tip still gets the
                // neutral text. A null culture makes the lookup use the current UI culture
                // instead.
                return ResourceManager.GetString("SPEC_LOADING_TIP_25", resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing is cached in the property itself, so two reads run two lookups. If
        /// resourceCulture is reassigned between the reads, the second can come back in a different
        /// language. Code that shows a tip and later compares or re-displays it should keep the
        /// first value in a local.
        /// </summary>
        internal static string SPEC_LOADING_TIP_26 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_26", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key for tip n in this run is "SPEC_LOADING_TIP_" + n; for n = 27 that gives
        /// "SPEC_LOADING_TIP_27", the same literal this getter passes.
        /// </summary>
        internal static string SPEC_LOADING_TIP_27 {
            get {
                // The standard ResourceManager matches entry names case-sensitively unless its
                // IgnoreCase flag is set, so "spec_loading_tip_27" would not find this entry.
                return ResourceManager.GetString("SPEC_LOADING_TIP_27", resourceCulture);
            }
        }
        
        /// <summary>
        /// When no resource set holds this key, the standard ResourceManager.GetString returns null
        /// rather than throwing. Callers that concatenate or measure the tip text need to be
        /// prepared for a null result.
        /// </summary>
        internal static string SPEC_LOADING_TIP_28 {
            get {
                // If no resources can be located even for the neutral culture, the standard
                // ResourceManager throws MissingManifestResourceException from this call instead
                // of returning null.
                return ResourceManager.GetString("SPEC_LOADING_TIP_28", resourceCulture);
            }
        }
        
        /// <summary>
        /// Being static and internal, the property is read as SYDARO_Resource.SPEC_LOADING_TIP_29
        /// from anywhere in the same assembly without an instance. It has no setter, so changing
        /// the displayed text means editing the resource entry, not this code.
        /// </summary>
        internal static string SPEC_LOADING_TIP_29 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_29", resourceCulture);
            }
        }
        
        /// <summary>
        /// Every number in the 25..60 run has two digits, so ascending numeric order here matches
        /// the character order of the keys. For example, "SPEC_LOADING_TIP_30" follows
        /// "SPEC_LOADING_TIP_29" both ways.
        /// </summary>
        internal static string SPEC_LOADING_TIP_30 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_30", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each numbered getter is independent of its neighbours. A missing or untranslated entry
        /// for 31 affects only this property, while 30 and 32 still resolve on their own.
        /// </summary>
        internal static string SPEC_LOADING_TIP_31 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_31", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_32 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_32", resourceCulture);
            }
        }
        
        /// <summary>
        /// Adding a tip to this series takes two matching edits: a resource entry named, say,
        /// SPEC_LOADING_TIP_61, and a property of this same shape whose literal spells that name.
        /// Making only one of the two edits leaves either no property or a property whose lookup
        /// finds nothing.
        /// </summary>
        internal static string SPEC_LOADING_TIP_33 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_33", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_34 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_34", resourceCulture);
            }
        }
        
        /// <summary>
        /// Renaming this property without touching the literal keeps the lookup working, because
        /// only the string argument reaches GetString. Changing the literal alone points the
        /// property at a different, possibly absent, entry.
        /// </summary>
        internal static string SPEC_LOADING_TIP_35 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_35", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_36 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_36", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the stored text as is, with no trimming, formatting or substitution.
        /// Any placeholders inside the entry therefore reach the caller unchanged, and the caller
        /// has to fill them.
        /// </summary>
        internal static string SPEC_LOADING_TIP_37 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_37", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_38 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_38", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_39 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_39", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_40 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_40", resourceCulture);
            }
        }
        
        /// <summary>
        /// Culture fallback, traced through this call: with resourceCulture set to fr-CA and an
        /// entry only in the fr resources, the standard lookup returns the fr text. With neither
        /// present, it returns the neutral text.
        /// </summary>
        internal static string SPEC_LOADING_TIP_41 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_41", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_42 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_42", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_43 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_43", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_44 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_44", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_45 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_45", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_46 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_46", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_47 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_47", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_48 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_48", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_49 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_49", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_50 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_50", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_51 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_51", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_52 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_52", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_53 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_53", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_54 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_54", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_55 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_55", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_56 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_56", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_57 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_57", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_58 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_58", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_59 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_59", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ends the plain numbered run. A caller choosing one of these tips at random must treat 60
        /// as inclusive: Random.Next(25, 61) covers 25 through 60, while Random.Next(25, 60) never
        /// returns 60 because its upper bound is exclusive.
        /// </summary>
        internal static string SPEC_LOADING_TIP_60 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_60", resourceCulture);
            }
        }
        
        /// <summary>
        /// A second series, SPEC_LOADING_TIP_TUTORIAL_01 through _09, has nine properties whose
        /// numbers are zero-padded to two digits. Building one of these keys from an integer needs
        /// that padding: string.Format("SPEC_LOADING_TIP_TUTORIAL_{0:D2}", 3) yields
        /// "SPEC_LOADING_TIP_TUTORIAL_03". Plain concatenation instead gives
        /// "SPEC_LOADING_TIP_TUTORIAL_3", which matches none of these keys.
        /// </summary>
        internal static string SPEC_LOADING_TIP_TUTORIAL_01 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_01", resourceCulture);
            }
        }
        
        /// <summary>
        /// This series shares the SPEC_LOADING_TIP_ prefix with tips 25..60, so code that collects
        /// keys by that prefix alone picks up both series. "SPEC_LOADING_TIP_TUTORIAL_" is the
        /// longer prefix that tells them apart.
        /// </summary>
        internal static string SPEC_LOADING_TIP_TUTORIAL_02 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_02", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_TUTORIAL_03 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_03", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_TUTORIAL_04 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_04", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_TUTORIAL_05 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_05", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_TUTORIAL_06 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_06", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each tutorial tip is fetched on its own, and reading _07 does not load or check _08 or
        /// _09. A gap in the resource entries therefore shows up only when that specific property
        /// is read.
        /// </summary>
        internal static string SPEC_LOADING_TIP_TUTORIAL_07 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_07", resourceCulture);
            }
        }
        
        internal static string SPEC_LOADING_TIP_TUTORIAL_08 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_08", resourceCulture);
            }
        }
        
        /// <summary>
        /// Because _01 to _09 all carry two digits, their keys order the same way as their numbers.
        /// Unpadded, "..._10" would sort before "..._2", since '1' precedes '2'.
        /// </summary>
        internal static string SPEC_LOADING_TIP_TUTORIAL_09 {
            get {
                return ResourceManager.GetString("SPEC_LOADING_TIP_TUTORIAL_09", resourceCulture);
            }
        }
        
        /// <summary>
        /// SPEEDTRAP_CHECKPOINT and TIMEATTACK_CHECKPOINT share a suffix but are stand-alone keys,
        /// not part of a numbered series, and they resolve to separate entries.
        /// </summary>
        internal static string SPEEDTRAP_CHECKPOINT {
            get {
                return ResourceManager.GetString("SPEEDTRAP_CHECKPOINT", resourceCulture);
            }
        }
        
        /// <summary>
        /// STORE_HELPTEXT and the suffixed variant that follows are two distinct entries. Nothing
        /// here chooses between them, so the caller decides which one to show and reads that
        /// property.
        /// </summary>
        internal static string STORE_HELPTEXT {
            get {
                return ResourceManager.GetString("STORE_HELPTEXT", resourceCulture);
            }
        }
        
        internal static string STORE_HELPTEXT_IPAD {
            get {
                return ResourceManager.GetString("STORE_HELPTEXT_IPAD", resourceCulture);
            }
        }
        
        internal static string STRING_LOWMEMORYSAVE {
            get {
                return ResourceManager.GetString("STRING_LOWMEMORYSAVE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The SUFF_ properties here are 1ST through 8TH plus SUFF_1ST_ORDINAL_SUFFIX. A caller
        /// mapping a position number onto them has eight numbered keys, so position 9 or above has
        /// no matching property in this class.
        /// </summary>
        internal static string SUFF_1ST {
            get {
                return ResourceManager.GetString("SUFF_1ST", resourceCulture);
            }
        }
        
        /// <summary>
        /// SUFF_1ST_ORDINAL_SUFFIX is its own entry, not built from SUFF_1ST, because the getter
        /// does no concatenation, so the two can hold unrelated text. It sits between SUFF_1ST and
        /// SUFF_2ND because "SUFF_1ST_..." extends "SUFF_1ST" and both come before "SUFF_2ND".
        /// </summary>
        internal static string SUFF_1ST_ORDINAL_SUFFIX {
            get {
                return ResourceManager.GetString("SUFF_1ST_ORDINAL_SUFFIX", resourceCulture);
            }
        }
        
        internal static string SUFF_2ND {
            get {
                return ResourceManager.GetString("SUFF_2ND", resourceCulture);
            }
        }
        
        internal static string SUFF_3RD {
            get {
                return ResourceManager.GetString("SUFF_3RD", resourceCulture);
            }
        }
        
        internal static string SUFF_4TH {
            get {
                return ResourceManager.GetString("SUFF_4TH", resourceCulture);
            }
        }
        
        internal static string SUFF_5TH {
            get {
                return ResourceManager.GetString("SUFF_5TH", resourceCulture);
            }
        }
        
        internal static string SUFF_6TH {
            get {
                return ResourceManager.GetString("SUFF_6TH", resourceCulture);
            }
        }
        
        internal static string SUFF_7TH {
            get {
                return ResourceManager.GetString("SUFF_7TH", resourceCulture);
            }
        }
        
        /// <summary>
        /// Closes the SUFF_ series. The endings 1ST, 2ND, 3RD and 4TH to 8TH differ, so a position
        /// p in 1..8 cannot be turned into a key by appending one fixed string to p. The caller has
        /// to pick the property by name.
        /// </summary>
        internal static string SUFF_8TH {
            get {
                return ResourceManager.GetString("SUFF_8TH", resourceCulture);
            }
        }
        
        /// <summary>
        /// TEXT_1 through TEXT_6 form a small numbered run whose keys are "TEXT_" plus the digit;
        /// for example, 4 gives "TEXT_4".
        /// </summary>
        internal static string TEXT_1 {
            get {
                return ResourceManager.GetString("TEXT_1", resourceCulture);
            }
        }
        
        internal static string TEXT_2 {
            get {
                return ResourceManager.GetString("TEXT_2", resourceCulture);
            }
        }
        
        internal static string TEXT_3 {
            get {
                return ResourceManager.GetString("TEXT_3", resourceCulture);
            }
        }
        
        /// <summary>
        /// TEXT_370Z sits between TEXT_3 and TEXT_4 because the members follow key order and
        /// "TEXT_370Z" begins with "TEXT_3". It is not part of the 1..6 run, and a key built as
        /// "TEXT_" + 370 would be "TEXT_370", which does not match it.
        /// </summary>
        internal static string TEXT_370Z {
            get {
                return ResourceManager.GetString("TEXT_370Z", resourceCulture);
            }
        }
        
        internal static string TEXT_4 {
            get {
                return ResourceManager.GetString("TEXT_4", resourceCulture);
            }
        }
        
        internal static string TEXT_5 {
            get {
                return ResourceManager.GetString("TEXT_5", resourceCulture);
            }
        }
        
        internal static string TEXT_6 {
            get {
                return ResourceManager.GetString("TEXT_6", resourceCulture);
            }
        }
        
        /// <summary>
        /// TEXT_911 also carries digits without belonging to the 1..6 run. Code that treats every
        /// TEXT_ key ending in a number as part of that run would wrongly include it.
        /// </summary>
        internal static string TEXT_911 {
            get {
                return ResourceManager.GetString("TEXT_911", resourceCulture);
            }
        }
        
        /// <summary>
        /// From here on, the TEXT_ properties are named by words rather than numbers. Each one is
        /// fetched with its own literal and none is composed from another, so keys that share
        /// leading letters, such as TEXT_CHALLENGER and TEXT_CHEVY, never return each other's text.
        /// </summary>
        internal static string TEXT_BMW {
            get {
                return ResourceManager.GetString("TEXT_BMW", resourceCulture);
            }
        }
        
        internal static string TEXT_BUGATTI {
            get {
                return ResourceManager.GetString("TEXT_BUGATTI", resourceCulture);
            }
        }
        
        internal static string TEXT_CAREER {
            get {
                return ResourceManager.GetString("TEXT_CAREER", resourceCulture);
            }
        }
        
        internal static string TEXT_CARRERA {
            get {
                return ResourceManager.GetString("TEXT_CARRERA", resourceCulture);
            }
        }
        
        internal static string TEXT_CAYMAN {
            get {
                return ResourceManager.GetString("TEXT_CAYMAN", resourceCulture);
            }
        }
        
        internal static string TEXT_CCX {
            get {
                return ResourceManager.GetString("TEXT_CCX", resourceCulture);
            }
        }
        
        internal static string TEXT_CHALLENGER {
            get {
                return ResourceManager.GetString("TEXT_CHALLENGER", resourceCulture);
            }
        }
        
        internal static string TEXT_CHEVY {
            get {
                return ResourceManager.GetString("TEXT_CHEVY", resourceCulture);
            }
        }
        
        internal static string TEXT_COP {
            get {
                return ResourceManager.GetString("TEXT_COP", resourceCulture);
            }
        }
        
        internal static string TEXT_CORVETTE {
            get {
                return ResourceManager.GetString("TEXT_CORVETTE", resourceCulture);
            }
        }
        
        internal static string TEXT_DODGE {
            get {
                return ResourceManager.GetString("TEXT_DODGE", resourceCulture);
            }
        }
        
        internal static string TEXT_EVO {
            get {
                return ResourceManager.GetString("TEXT_EVO", resourceCulture);
            }
        }
        
        internal static string TEXT_FORD {
            get {
                return ResourceManager.GetString("TEXT_FORD", resourceCulture);
            }
        }
        
        internal static string TEXT_GT {
            get {
                return ResourceManager.GetString("TEXT_GT", resourceCulture);
            }
        }
        
        internal static string TEXT_KOENIGSEGG {
            get {
                return ResourceManager.GetString("TEXT_KOENIGSEGG", resourceCulture);
            }
        }
        
        internal static string TEXT_LAMBORGHINI {
            get {
                return ResourceManager.GetString("TEXT_LAMBORGHINI", resourceCulture);
            }
        }
        
        internal static string TEXT_M3 {
            get {
                return ResourceManager.GetString("TEXT_M3", resourceCulture);
            }
        }
        
        internal static string TEXT_MAZDA {
            get {
                return ResourceManager.GetString("TEXT_MAZDA", resourceCulture);
            }
        }
        
        internal static string TEXT_MITSUBISHI {
            get {
                return ResourceManager.GetString("TEXT_MITSUBISHI", resourceCulture);
            }
        }
        
        internal static string TEXT_MURCIELAGO {
            get {
                return ResourceManager.GetString("TEXT_MURCIELAGO", resourceCulture);
            }
        }
        
        internal static string TEXT_NISSAN {
            get {
                return ResourceManager.GetString("TEXT_NISSAN", resourceCulture);
            }
        }
        
        internal static string TEXT_PORSCHE {
            get {
                return ResourceManager.GetString("TEXT_PORSCHE", resourceCulture);
            }
        }
        
        internal static string TEXT_RACER {
            get {
                return ResourceManager.GetString("TEXT_RACER", resourceCulture);
            }
        }
        
        internal static string TEXT_REVENTON {
            get {
                return ResourceManager.GetString("TEXT_REVENTON", resourceCulture);
            }
        }
        
        internal static string TEXT_RX8 {
            get {
                return ResourceManager.GetString("TEXT_RX8", resourceCulture);
            }
        }
        
        internal static string TEXT_SHELBY {
            get {
                return ResourceManager.GetString("TEXT_SHELBY", resourceCulture);
            }
        }
        
        internal static string TEXT_VEYRON {
            get {
                return ResourceManager.GetString("TEXT_VEYRON", resourceCulture);
            }
        }
        
        internal static string TEXT_VIPER {
            get {
                return ResourceManager.GetString("TEXT_VIPER", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text comes only from the resource entry; the getter itself checks no connection or
        /// application state before returning it.
        /// </summary>
        internal static string TICKER_OFFLINE {
            get {
                return ResourceManager.GetString("TICKER_OFFLINE", resourceCulture);
            }
        }
        
        internal static string TIMEATTACK_CHECKPOINT {
            get {
                return ResourceManager.GetString("TIMEATTACK_CHECKPOINT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The TUTORIAL_ properties, 84 in all from here to TUTORIAL_STATS, are the largest group.
        /// Several come as base keys with _ALT or _ALT_nn variants, or as _01/_02 sequences, and
        /// every one is a separate entry with its own getter.
        /// </summary>
        internal static string TUTORIAL_ACCELERATE_AUTOMATICALLY {
            get {
                return ResourceManager.GetString("TUTORIAL_ACCELERATE_AUTOMATICALLY", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_ACCELERATE_MANUALLY {
            get {
                return ResourceManager.GetString("TUTORIAL_ACCELERATE_MANUALLY", resourceCulture);
            }
        }
        
        /// <summary>
        /// TUTORIAL_ACHIEVEMENT_UNLOCKED comes before TUTORIAL_ACHIEVEMENTS because, in the order
        /// these members follow, an underscore ranks ahead of a letter. The same rule puts
        /// TUTORIAL_CAR_UNLOCKED ahead of TUTORIAL_CAREERPROGRESS.
        /// </summary>
        internal static string TUTORIAL_ACHIEVEMENT_UNLOCKED {
            get {
                return ResourceManager.GetString("TUTORIAL_ACHIEVEMENT_UNLOCKED", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_ACHIEVEMENTS {
            get {
                return ResourceManager.GetString("TUTORIAL_ACHIEVEMENTS", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_ACTIONS_FOR_BOUNTY {
            get {
                return ResourceManager.GetString("TUTORIAL_ACTIONS_FOR_BOUNTY", resourceCulture);
            }
        }
        
        /// <summary>
        /// TUTORIAL_APB_01 and _02 are two entries, so a caller showing both must read each
        /// property. Fallback is resolved per key, so if only one is translated for
        /// resourceCulture, the pair can come back from different cultures.
        /// </summary>
        internal static string TUTORIAL_APB_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_APB_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_APB_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_APB_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CAR_CUSTOMIZE_RACER {
            get {
                return ResourceManager.GetString("TUTORIAL_CAR_CUSTOMIZE_RACER", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CAR_SELECT_CARLOCKED {
            get {
                return ResourceManager.GetString("TUTORIAL_CAR_SELECT_CARLOCKED", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CAR_SELECT_COP {
            get {
                return ResourceManager.GetString("TUTORIAL_CAR_SELECT_COP", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CAR_SELECT_FREEVIEW {
            get {
                return ResourceManager.GetString("TUTORIAL_CAR_SELECT_FREEVIEW", resourceCulture);
            }
        }
        
        /// <summary>
        /// This _ALT key is a sibling entry of TUTORIAL_CAR_SELECT_FREEVIEW, not a fallback for it.
        /// If the base key is missing, GetString does not try the _ALT key.
        /// </summary>
        internal static string TUTORIAL_CAR_SELECT_FREEVIEW_ALT {
            get {
                return ResourceManager.GetString("TUTORIAL_CAR_SELECT_FREEVIEW_ALT", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CAR_UNLOCKED {
            get {
                return ResourceManager.GetString("TUTORIAL_CAR_UNLOCKED", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CAREERPROGRESS {
            get {
                return ResourceManager.GetString("TUTORIAL_CAREERPROGRESS", resourceCulture);
            }
        }
        
        /// <summary>
        /// TUTORIAL_CHOOSECAREER_01 through _04 form a four-step run. Step s maps to
        /// "TUTORIAL_CHOOSECAREER_" + s.ToString("D2"), so s = 4 gives "TUTORIAL_CHOOSECAREER_04".
        /// </summary>
        internal static string TUTORIAL_CHOOSECAREER_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_CHOOSECAREER_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CHOOSECAREER_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_CHOOSECAREER_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CHOOSECAREER_03 {
            get {
                return ResourceManager.GetString("TUTORIAL_CHOOSECAREER_03", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CHOOSECAREER_04 {
            get {
                return ResourceManager.GetString("TUTORIAL_CHOOSECAREER_04", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_COMPLETE {
            get {
                return ResourceManager.GetString("TUTORIAL_COMPLETE", resourceCulture);
            }
        }
        
        /// <summary>
        /// RANK15 is part of the literal key, not a parameter. These getters take no rank argument,
        /// so this property returns the same entry whatever rank the caller holds.
        /// </summary>
        internal static string TUTORIAL_COP_RANK15_ACHIEVED_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_COP_RANK15_ACHIEVED_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_COP_RANK15_ACHIEVED_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_COP_RANK15_ACHIEVED_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CRAQUEDOWN_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_CRAQUEDOWN_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CRAQUEDOWN_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_CRAQUEDOWN_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_CRAQUEDOWN_03 {
            get {
                return ResourceManager.GetString("TUTORIAL_CRAQUEDOWN_03", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _ALT variant hangs off step 03 only. Code that forms _ALT keys for steps 01 or 02 of
        /// this run would ask for entries that have no property here.
        /// </summary>
        internal static string TUTORIAL_CRAQUEDOWN_03_ALT {
            get {
                return ResourceManager.GetString("TUTORIAL_CRAQUEDOWN_03_ALT", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_DAMAGE {
            get {
                return ResourceManager.GetString("TUTORIAL_DAMAGE", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_DAMAGE_ALT {
            get {
                return ResourceManager.GetString("TUTORIAL_DAMAGE_ALT", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_DRIVING {
            get {
                return ResourceManager.GetString("TUTORIAL_DRIVING", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_DRIVING_COMPLETE {
            get {
                return ResourceManager.GetString("TUTORIAL_DRIVING_COMPLETE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The skip prompt has a base key and two alternatives, _ALT_01 and _ALT_02. Choosing among
        /// the three by index i in 0..2 means mapping 0 to this base property and 1 and 2 to the
        /// _ALT properties, as there is no _ALT_00 here.
        /// </summary>
        internal static string TUTORIAL_DRIVING_SKIP_PROMPT {
            get {
                return ResourceManager.GetString("TUTORIAL_DRIVING_SKIP_PROMPT", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_DRIVING_SKIP_PROMPT_ALT_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_DRIVING_SKIP_PROMPT_ALT_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_DRIVING_SKIP_PROMPT_ALT_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_DRIVING_SKIP_PROMPT_ALT_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_ELIMINATOR_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_ELIMINATOR_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_ELIMINATOR_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_ELIMINATOR_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_EVENT_LOCKED {
            get {
                return ResourceManager.GetString("TUTORIAL_EVENT_LOCKED", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_EVENT_SELECT_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_EVENT_SELECT_01", resourceCulture);
            }
        }
        
        /// <summary>
        /// TUTORIAL_EVENT_SELECT_01_02_COMBINED is its own entry, placed between _01 and _02 by key
        /// order. The getter does not join _01 and _02, so its text can differ from their
        /// concatenation.
        /// </summary>
        internal static string TUTORIAL_EVENT_SELECT_01_02_COMBINED {
            get {
                return ResourceManager.GetString("TUTORIAL_EVENT_SELECT_01_02_COMBINED", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_EVENT_SELECT_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_EVENT_SELECT_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_EVENTRESULTS {
            get {
                return ResourceManager.GetString("TUTORIAL_EVENTRESULTS", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_FIRSTCAR_UNLOCKED {
            get {
                return ResourceManager.GetString("TUTORIAL_FIRSTCAR_UNLOCKED", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_FIRSTRANK_UNLOCKED {
            get {
                return ResourceManager.GetString("TUTORIAL_FIRSTRANK_UNLOCKED", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HANDBRAKE_180 {
            get {
                return ResourceManager.GetString("TUTORIAL_HANDBRAKE_180", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HEALTHBAR {
            get {
                return ResourceManager.GetString("TUTORIAL_HEALTHBAR", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_BOUNTY {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_BOUNTY", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_BOUNTY_ALT_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_BOUNTY_ALT_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_BOUNTY_ALT_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_BOUNTY_ALT_02", resourceCulture);
            }
        }
        
        /// <summary>
        /// TUTORIAL_HUD_HEALTH has four variants, _ALT_01 to _ALT_04, more than any other base key
        /// here. Together with the base, that gives five candidate texts, each read through its own
        /// property.
        /// </summary>
        internal static string TUTORIAL_HUD_HEALTH {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_HEALTH", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_HEALTH_ALT_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_HEALTH_ALT_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_HEALTH_ALT_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_HEALTH_ALT_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_HEALTH_ALT_03 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_HEALTH_ALT_03", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_HEALTH_ALT_04 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_HEALTH_ALT_04", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_MINIMAP {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_MINIMAP", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_NITROUS {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_NITROUS", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_NITROUS_ALT_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_NITROUS_ALT_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_NITROUS_ALT_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_NITROUS_ALT_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_POWERUPS_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_POWERUPS_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_HUD_POWERUPS_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_HUD_POWERUPS_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_MULTIPLAYER_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_MULTIPLAYER_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_MULTIPLAYER_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_MULTIPLAYER_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_NITRO_EMPTY {
            get {
                return ResourceManager.GetString("TUTORIAL_NITRO_EMPTY", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_POPUP_SPEEDTRAP {
            get {
                return ResourceManager.GetString("TUTORIAL_POPUP_SPEEDTRAP", resourceCulture);
            }
        }
        
        /// <summary>
        /// _SHORT is another independent entry. Nothing here enforces its length relative to
        /// TUTORIAL_POPUP_SPEEDTRAP; choosing the short text simply means reading this property.
        /// </summary>
        internal static string TUTORIAL_POPUP_SPEEDTRAP_SHORT {
            get {
                return ResourceManager.GetString("TUTORIAL_POPUP_SPEEDTRAP_SHORT", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_POWERUP_EMPTY {
            get {
                return ResourceManager.GetString("TUTORIAL_POWERUP_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        /// TUTORIAL_POWERUPS_RECHARGE_01 to _05 is the longest stepped run in the TUTORIAL_ group,
        /// with five entries. A loop over s = 1..5 with D2 formatting reaches exactly these keys.
        /// </summary>
        internal static string TUTORIAL_POWERUPS_RECHARGE_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_POWERUPS_RECHARGE_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_POWERUPS_RECHARGE_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_POWERUPS_RECHARGE_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_POWERUPS_RECHARGE_03 {
            get {
                return ResourceManager.GetString("TUTORIAL_POWERUPS_RECHARGE_03", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_POWERUPS_RECHARGE_04 {
            get {
                return ResourceManager.GetString("TUTORIAL_POWERUPS_RECHARGE_04", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_POWERUPS_RECHARGE_05 {
            get {
                return ResourceManager.GetString("TUTORIAL_POWERUPS_RECHARGE_05", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_PRESS_TO_BRAKE {
            get {
                return ResourceManager.GetString("TUTORIAL_PRESS_TO_BRAKE", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_QUICKRACE {
            get {
                return ResourceManager.GetString("TUTORIAL_QUICKRACE", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_RACER_RANK15_ACHIEVED_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_RACER_RANK15_ACHIEVED_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_RACER_RANK15_ACHIEVED_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_RACER_RANK15_ACHIEVED_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_RANKPROGRESS {
            get {
                return ResourceManager.GetString("TUTORIAL_RANKPROGRESS", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_RANKPROGRESS_ALT_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_RANKPROGRESS_ALT_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_RANKPROGRESS_ALT_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_RANKPROGRESS_ALT_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_RAPIDRESPONSE_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_RAPIDRESPONSE_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_RAPIDRESPONSE_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_RAPIDRESPONSE_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_ROADRACE_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_ROADRACE_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_ROADRACE_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_ROADRACE_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_SKIPPED {
            get {
                return ResourceManager.GetString("TUTORIAL_SKIPPED", resourceCulture);
            }
        }
        
        /// <summary>
        /// TUTORIAL_SPEEDTRAP_01 to _03 are distinct from TUTORIAL_POPUP_SPEEDTRAP, its _SHORT
        /// variant and SPEEDTRAP_CHECKPOINT. A key search on SPEEDTRAP alone would match all six.
        /// </summary>
        internal static string TUTORIAL_SPEEDTRAP_01 {
            get {
                return ResourceManager.GetString("TUTORIAL_SPEEDTRAP_01", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_SPEEDTRAP_02 {
            get {
                return ResourceManager.GetString("TUTORIAL_SPEEDTRAP_02", resourceCulture);
            }
        }
        
        internal static string TUTORIAL_SPEEDTRAP_03 {
            get {
                return ResourceManager.GetString("TUTORIAL_SPEEDTRAP_03", resourceCulture);
            }
        }
        
        /// <summary>
        /// The last property in the class. As with every getter here, its result depends only on
        /// the key literal, ResourceManager and the value of resourceCulture at the moment of the
        /// read.
        /// </summary>
        internal static string TUTORIAL_STATS {
            get {
                return ResourceManager.GetString("TUTORIAL_STATS", resourceCulture);
            }
        }
    }
}
