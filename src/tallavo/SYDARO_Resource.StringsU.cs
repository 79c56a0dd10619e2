namespace tallavo {
    internal partial class SYDARO_Resource {
        
        /// <summary>
        /// The key is a string literal, so renaming the property with a refactoring tool leaves the
        /// key unchanged. Editing the literal without adding the same key to the resources makes
        /// the lookup find nothing, and GetString then returns null rather than throwing, so the
        /// caller receives null.
        /// </summary>
        internal static string UI_LEAD_FOR_2_LAP {
            get {
                // GetString searches the resources for resourceCulture first, then its parent
                // cultures, then the neutral resources, and returns the first match. For example,
                // a lookup for es-MX tries es-MX, then es, then the neutral set, before giving up
                // with null.
                return ResourceManager.GetString("UI_LEAD_FOR_2_LAP", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key differs from the one above only by its trailing S. Each is looked up on its
        /// own, so a translation supplied for one does not cover the other, and either can be null
        /// while the other has text.
        /// </summary>
        internal static string UI_LEAD_FOR_2_LAPS {
            get {
                return ResourceManager.GetString("UI_LEAD_FOR_2_LAPS", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with the 2 variants, the digit is only part of the key text. Nothing here turns a
        /// number into a key, so each count that has text needs its own property and its own
        /// resource entry.
        /// </summary>
        internal static string UI_LEAD_FOR_3_LAP {
            get {
                return ResourceManager.GetString("UI_LEAD_FOR_3_LAP", resourceCulture);
            }
        }
        
        internal static string UI_LEAD_FOR_3_LAPS {
            get {
                return ResourceManager.GetString("UI_LEAD_FOR_3_LAPS", resourceCulture);
            }
        }
        
        /// <summary>
        /// When resourceCulture is null, GetString uses the current thread's UI culture at the
        /// moment of the call. The same property can then return different text on different
        /// threads, or before and after that culture changes.
        /// </summary>
        internal static string UI_LOCKED {
            get {
                return ResourceManager.GetString("UI_LOCKED", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys are matched case-sensitively unless the ResourceManager's IgnoreCase flag is set,
        /// so a resource entry spelled with different casing is not found by this literal and the
        /// getter returns null.
        /// </summary>
        internal static string UI_LOCKED_CAR_PURCHASE_BOUNTY {
            get {
                return ResourceManager.GetString("UI_LOCKED_CAR_PURCHASE_BOUNTY", resourceCulture);
            }
        }
        
        /// <summary>
        /// This entry and the _FORMAT entry below share a prefix but are independent keys. Fallback
        /// moves only through cultures, never from one key to a similar one, so a missing _FORMAT
        /// entry does not borrow this text.
        /// </summary>
        internal static string UI_LOCKED_CAR_REQUIREMENT {
            get {
                return ResourceManager.GetString("UI_LOCKED_CAR_REQUIREMENT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the stored text exactly as held, with no substitution. If a caller
        /// passes the result to string.Format and the key is missing for the whole culture chain,
        /// the null makes that call throw ArgumentNullException.
        /// </summary>
        internal static string UI_LOCKED_CAR_REQUIREMENT_FORMAT {
            get {
                return ResourceManager.GetString("UI_LOCKED_CAR_REQUIREMENT_FORMAT", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the value stored under this key is not a string, GetString throws
        /// InvalidOperationException instead of returning it. The same holds for every getter in
        /// this class, since all of them go through GetString.
        /// </summary>
        internal static string UI_LOGIN {
            get {
                return ResourceManager.GetString("UI_LOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        /// The property has only a getter, so callers cannot replace this text through it at run
        /// time. What it returns changes only with the resource entry itself or with the culture
        /// used for the lookup.
        /// </summary>
        internal static string UI_LOGIN_AUTOLOG {
            get {
                return ResourceManager.GetString("UI_LOGIN_AUTOLOG", resourceCulture);
            }
        }
        
        internal static string UI_LOSSES {
            get {
                return ResourceManager.GetString("UI_LOSSES", resourceCulture);
            }
        }
        
        internal static string UI_LOST {
            get {
                return ResourceManager.GetString("UI_LOST", resourceCulture);
            }
        }
        
        internal static string UI_MANUAL {
            get {
                return ResourceManager.GetString("UI_MANUAL", resourceCulture);
            }
        }
        
        internal static string UI_MASTER {
            get {
                return ResourceManager.GetString("UI_MASTER", resourceCulture);
            }
        }
        
        /// <summary>
        /// A short key like this one is matched as a whole string. UI_MAX does not match any longer
        /// key that begins with the same letters, and a lookup never returns a prefix match.
        /// </summary>
        internal static string UI_MAX {
            get {
                return ResourceManager.GetString("UI_MAX", resourceCulture);
            }
        }
        
        internal static string UI_MILE {
            get {
                return ResourceManager.GetString("UI_MILE", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_MILES follows UI_MILE because a string sorts after its own prefix. The two are
        /// resolved separately, so each culture that should show both needs both entries or a
        /// fallback culture that has them.
        /// </summary>
        internal static string UI_MILES {
            get {
                return ResourceManager.GetString("UI_MILES", resourceCulture);
            }
        }
        
        internal static string UI_MORE_GAMES {
            get {
                return ResourceManager.GetString("UI_MORE_GAMES", resourceCulture);
            }
        }
        
        internal static string UI_MOUNTAINS {
            get {
                return ResourceManager.GetString("UI_MOUNTAINS", resourceCulture);
            }
        }
        
        internal static string UI_MPH {
            get {
                return ResourceManager.GetString("UI_MPH", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_MULTI_RACER_OBJECTIVE is listed before UI_MULTIPLAYER because the underscore sorts
        /// ahead of letters in this ordering. Placing new entries by the same rule keeps the list
        /// easy to scan.
        /// </summary>
        internal static string UI_MULTI_RACER_OBJECTIVE {
            get {
                return ResourceManager.GetString("UI_MULTI_RACER_OBJECTIVE", resourceCulture);
            }
        }
        
        internal static string UI_MULTIPLAYER {
            get {
                return ResourceManager.GetString("UI_MULTIPLAYER", resourceCulture);
            }
        }
        
        internal static string UI_MUSIC {
            get {
                return ResourceManager.GetString("UI_MUSIC", resourceCulture);
            }
        }
        
        internal static string UI_NEW_ACCOUNT {
            get {
                return ResourceManager.GetString("UI_NEW_ACCOUNT", resourceCulture);
            }
        }
        
        internal static string UI_NEXT {
            get {
                return ResourceManager.GetString("UI_NEXT", resourceCulture);
            }
        }
        
        /// <summary>
        /// Any colon the key name mentions comes only from the resource text. The getter adds no
        /// punctuation or spacing, so the displayed separator is whatever the entry for the lookup
        /// culture contains.
        /// </summary>
        internal static string UI_NEXT_COLON {
            get {
                return ResourceManager.GetString("UI_NEXT_COLON", resourceCulture);
            }
        }
        
        internal static string UI_NEXT_STAR_UNLOCK {
            get {
                return ResourceManager.GetString("UI_NEXT_STAR_UNLOCK", resourceCulture);
            }
        }
        
        internal static string UI_NIGHT {
            get {
                return ResourceManager.GetString("UI_NIGHT", resourceCulture);
            }
        }
        
        internal static string UI_NO_FRIENDS {
            get {
                return ResourceManager.GetString("UI_NO_FRIENDS", resourceCulture);
            }
        }
        
        internal static string UI_NO_INTERNET {
            get {
                return ResourceManager.GetString("UI_NO_INTERNET", resourceCulture);
            }
        }
        
        /// <summary>
        /// After the first load, each read is a lookup in the resource sets the ResourceManager
        /// keeps in memory, not a file read. The property holds no copy, so a value read once and
        /// stored by a caller does not follow later culture changes.
        /// </summary>
        internal static string UI_NO_PERSONA_ENTERED {
            get {
                return ResourceManager.GetString("UI_NO_PERSONA_ENTERED", resourceCulture);
            }
        }
        
        internal static string UI_NO_RECOMMENDS {
            get {
                return ResourceManager.GetString("UI_NO_RECOMMENDS", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_NO_SPEEDWALL has no underscore between SPEED and WALL, while UI_SPEED_WALL further
        /// down has one. They are separate keys and share no lookup, so text for one never appears
        /// through the other.
        /// </summary>
        internal static string UI_NO_SPEEDWALL {
            get {
                return ResourceManager.GetString("UI_NO_SPEEDWALL", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_OFF and UI_ON are independent entries, and nothing here derives one from the other.
        /// Code that shows either state needs both keys present in the lookup culture or one of its
        /// fallbacks to avoid a null for one state.
        /// </summary>
        internal static string UI_OFF {
            get {
                return ResourceManager.GetString("UI_OFF", resourceCulture);
            }
        }
        
        internal static string UI_ON {
            get {
                return ResourceManager.GetString("UI_ON", resourceCulture);
            }
        }
        
        internal static string UI_OPPONENT_TAKEN_DOWN {
            get {
                return ResourceManager.GetString("UI_OPPONENT_TAKEN_DOWN", resourceCulture);
            }
        }
        
        /// <summary>
        /// The singular and plural keys differ by one letter inside the name, not at the end. Both
        /// literals must match their resource entries exactly, or the affected getter returns null.
        /// </summary>
        internal static string UI_OPPONENTS_TAKEN_DOWN {
            get {
                return ResourceManager.GetString("UI_OPPONENTS_TAKEN_DOWN", resourceCulture);
            }
        }
        
        internal static string UI_OPTIONS {
            get {
                return ResourceManager.GetString("UI_OPTIONS", resourceCulture);
            }
        }
        
        internal static string UI_OUTOFTIME {
            get {
                return ResourceManager.GetString("UI_OUTOFTIME", resourceCulture);
            }
        }
        
        internal static string UI_PASSWORD {
            get {
                return ResourceManager.GetString("UI_PASSWORD", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the other getters, this one never throws for a missing key. A missing entry
        /// surfaces only as null, so a blank or failing label is the first sign of a key mismatch.
        /// </summary>
        internal static string UI_PAUSED {
            get {
                return ResourceManager.GetString("UI_PAUSED", resourceCulture);
            }
        }
        
        internal static string UI_PERSONA {
            get {
                return ResourceManager.GetString("UI_PERSONA", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UI_PERSONA_ keys from here through UI_PERSONA_TOO_SHORT are separate entries, and
        /// this code does not select among them. Code that reports one of these cases names the
        /// matching property directly, and a key absent for the whole culture chain yields null for
        /// that one message only.
        /// </summary>
        internal static string UI_PERSONA_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("UI_PERSONA_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        internal static string UI_PERSONA_ALREADY_FRIENDS {
            get {
                return ResourceManager.GetString("UI_PERSONA_ALREADY_FRIENDS", resourceCulture);
            }
        }
        
        internal static string UI_PERSONA_IN_USE {
            get {
                return ResourceManager.GetString("UI_PERSONA_IN_USE", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_PERSONA_IN_USE sorts before UI_PERSONA_INVALID because the underscore after IN
        /// precedes the V. The same rule places UI_PERSONA_IS_SELF after both.
        /// </summary>
        internal static string UI_PERSONA_INVALID {
            get {
                return ResourceManager.GetString("UI_PERSONA_INVALID", resourceCulture);
            }
        }
        
        internal static string UI_PERSONA_IS_SELF {
            get {
                return ResourceManager.GetString("UI_PERSONA_IS_SELF", resourceCulture);
            }
        }
        
        internal static string UI_PERSONA_NOT_FOUND {
            get {
                return ResourceManager.GetString("UI_PERSONA_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_PERSONA_TOO_LONG {
            get {
                return ResourceManager.GetString("UI_PERSONA_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string UI_PERSONA_TOO_SHORT {
            get {
                return ResourceManager.GetString("UI_PERSONA_TOO_SHORT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ordinal suffix in UI_PLACE_1ST, UI_PLACE_2ND and UI_PLACE_3RD is literal key text.
        /// Nothing here computes a key from a place number, so each position is reached only
        /// through its own property.
        /// </summary>
        internal static string UI_PLACE_1ST {
            get {
                return ResourceManager.GetString("UI_PLACE_1ST", resourceCulture);
            }
        }
        
        internal static string UI_PLACE_2ND {
            get {
                return ResourceManager.GetString("UI_PLACE_2ND", resourceCulture);
            }
        }
        
        internal static string UI_PLACE_3RD {
            get {
                return ResourceManager.GetString("UI_PLACE_3RD", resourceCulture);
            }
        }
        
        internal static string UI_PLAY {
            get {
                return ResourceManager.GetString("UI_PLAY", resourceCulture);
            }
        }
        
        internal static string UI_PLAY_LITE {
            get {
                return ResourceManager.GetString("UI_PLAY_LITE", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_PLAYER1 and UI_PLAYER2 sort before UI_PLAYERS because digits precede letters in this
        /// ordering. UI_PLAY_LITE sits ahead of all three because the underscore comes before any
        /// letter or digit.
        /// </summary>
        internal static string UI_PLAYER1 {
            get {
                return ResourceManager.GetString("UI_PLAYER1", resourceCulture);
            }
        }
        
        internal static string UI_PLAYER2 {
            get {
                return ResourceManager.GetString("UI_PLAYER2", resourceCulture);
            }
        }
        
        internal static string UI_PLAYERS {
            get {
                return ResourceManager.GetString("UI_PLAYERS", resourceCulture);
            }
        }
        
        internal static string UI_POPULAR_STORY {
            get {
                return ResourceManager.GetString("UI_POPULAR_STORY", resourceCulture);
            }
        }
        
        internal static string UI_POSITION {
            get {
                return ResourceManager.GetString("UI_POSITION", resourceCulture);
            }
        }
        
        internal static string UI_POSTRACE_ELIMINATOR_FAIL {
            get {
                return ResourceManager.GetString("UI_POSTRACE_ELIMINATOR_FAIL", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two POSTRACE keys share a prefix up to the second underscore. Only the exact literal
        /// decides which entry is returned, so a typo in either suffix silently produces null
        /// rather than the other message.
        /// </summary>
        internal static string UI_POSTRACE_TIMEATTACK_FAIL {
            get {
                return ResourceManager.GetString("UI_POSTRACE_TIMEATTACK_FAIL", resourceCulture);
            }
        }
        
        internal static string UI_POWERSTRUGGLE {
            get {
                return ResourceManager.GetString("UI_POWERSTRUGGLE", resourceCulture);
            }
        }
        
        internal static string UI_PRIVACY {
            get {
                return ResourceManager.GetString("UI_PRIVACY", resourceCulture);
            }
        }
        
        internal static string UI_PSA {
            get {
                return ResourceManager.GetString("UI_PSA", resourceCulture);
            }
        }
        
        internal static string UI_PURCHASE_BOUNTY_PROMPT {
            get {
                return ResourceManager.GetString("UI_PURCHASE_BOUNTY_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_PURCHASE_UNLOCKED_RANK {
            get {
                return ResourceManager.GetString("UI_PURCHASE_UNLOCKED_RANK", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_PURCHASE_UNLOCKED_RANK_MESSAGE sorts between the RANK and RANKS keys because the
        /// underscore precedes S. All three resolve independently of one another.
        /// </summary>
        internal static string UI_PURCHASE_UNLOCKED_RANK_MESSAGE {
            get {
                return ResourceManager.GetString("UI_PURCHASE_UNLOCKED_RANK_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_PURCHASE_UNLOCKED_RANKS {
            get {
                return ResourceManager.GetString("UI_PURCHASE_UNLOCKED_RANKS", resourceCulture);
            }
        }
        
        internal static string UI_QUICKRACE {
            get {
                return ResourceManager.GetString("UI_QUICKRACE", resourceCulture);
            }
        }
        
        internal static string UI_QUIT {
            get {
                return ResourceManager.GetString("UI_QUIT", resourceCulture);
            }
        }
        
        internal static string UI_QUIT_RACE_PROMPT {
            get {
                return ResourceManager.GetString("UI_QUIT_RACE_PROMPT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three quit-race prompt keys are separate entries. _ALT2 follows _ALT because a
        /// longer string with the same prefix sorts later, and a missing _ALT2 entry does not fall
        /// back to _ALT or to the base prompt.
        /// </summary>
        internal static string UI_QUIT_RACE_PROMPT_ALT {
            get {
                return ResourceManager.GetString("UI_QUIT_RACE_PROMPT_ALT", resourceCulture);
            }
        }
        
        internal static string UI_QUIT_RACE_PROMPT_ALT2 {
            get {
                return ResourceManager.GetString("UI_QUIT_RACE_PROMPT_ALT2", resourceCulture);
            }
        }
        
        internal static string UI_QUIT_TO_EVENTS {
            get {
                return ResourceManager.GetString("UI_QUIT_TO_EVENTS", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_1 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_1", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_RACE_STORY_10 sits between _1 and _2 because keys are ordered as text, not by numeric
        /// value. Lookup uses the exact key, so this order matters only to a reader and never to
        /// which text is returned.
        /// </summary>
        internal static string UI_RACE_STORY_10 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_10", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_2 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_2", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_3 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_3", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_4 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_4", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_5 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_5", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_6 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_6", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_7 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_7", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_8 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_8", resourceCulture);
            }
        }
        
        internal static string UI_RACE_STORY_9 {
            get {
                return ResourceManager.GetString("UI_RACE_STORY_9", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_RACECOMPLETED follows all the UI_RACE_STORY_ entries because the underscore after
        /// RACE sorts ahead of the letter C.
        /// </summary>
        internal static string UI_RACECOMPLETED {
            get {
                return ResourceManager.GetString("UI_RACECOMPLETED", resourceCulture);
            }
        }
        
        internal static string UI_RACELOST {
            get {
                return ResourceManager.GetString("UI_RACELOST", resourceCulture);
            }
        }
        
        internal static string UI_RACER {
            get {
                return ResourceManager.GetString("UI_RACER", resourceCulture);
            }
        }
        
        internal static string UI_RACER_COMPLETE {
            get {
                return ResourceManager.GetString("UI_RACER_COMPLETE", resourceCulture);
            }
        }
        
        internal static string UI_RACER_ELIMINATOR_NEXT_STAR {
            get {
                return ResourceManager.GetString("UI_RACER_ELIMINATOR_NEXT_STAR", resourceCulture);
            }
        }
        
        /// <summary>
        /// Long keys are matched in full. Adding or dropping a single segment such as _SPECIAL_CASE
        /// points at a different entry, and the getter returns null if the resources lack that
        /// exact name.
        /// </summary>
        internal static string UI_RACER_ELIMINATOR_NEXT_STAR_SPECIAL_CASE {
            get {
                return ResourceManager.GetString("UI_RACER_ELIMINATOR_NEXT_STAR_SPECIAL_CASE", resourceCulture);
            }
        }
        
        internal static string UI_RACER_EVENT {
            get {
                return ResourceManager.GetString("UI_RACER_EVENT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The 15 at the end of this key is part of its text only; no getter here reads it or
        /// compares it as a number.
        /// </summary>
        internal static string UI_RACER_EVENTS_COMPLETE_NOTRANK15 {
            get {
                return ResourceManager.GetString("UI_RACER_EVENTS_COMPLETE_NOTRANK15", resourceCulture);
            }
        }
        
        internal static string UI_RACER_HOT_PURSUIT_NEXT_STAR {
            get {
                return ResourceManager.GetString("UI_RACER_HOT_PURSUIT_NEXT_STAR", resourceCulture);
            }
        }
        
        internal static string UI_RACER_HOT_PURSUIT_SPECIAL_CASE {
            get {
                return ResourceManager.GetString("UI_RACER_HOT_PURSUIT_SPECIAL_CASE", resourceCulture);
            }
        }
        
        internal static string UI_RACER_INTERCEPTOR_NEXT_STAR {
            get {
                return ResourceManager.GetString("UI_RACER_INTERCEPTOR_NEXT_STAR", resourceCulture);
            }
        }
        
        internal static string UI_RACER_INTERCEPTOR_NEXT_STAR_SPECIAL_CASE {
            get {
                return ResourceManager.GetString("UI_RACER_INTERCEPTOR_NEXT_STAR_SPECIAL_CASE", resourceCulture);
            }
        }
        
        internal static string UI_RACER_INTRO {
            get {
                return ResourceManager.GetString("UI_RACER_INTRO", resourceCulture);
            }
        }
        
        internal static string UI_RACER_ROAD_RACE_NEXT_STAR {
            get {
                return ResourceManager.GetString("UI_RACER_ROAD_RACE_NEXT_STAR", resourceCulture);
            }
        }
        
        internal static string UI_RACER_SPEED_TRAP_NEXT_STAR {
            get {
                return ResourceManager.GetString("UI_RACER_SPEED_TRAP_NEXT_STAR", resourceCulture);
            }
        }
        
        internal static string UI_RANK {
            get {
                return ResourceManager.GetString("UI_RANK", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_RANK, UI_RANK_UNLOCKED and UI_RANK_UNLOCKED_EX form a prefix chain. Each is a
        /// distinct entry, and the shorter keys never match a longer one.
        /// </summary>
        internal static string UI_RANK_UNLOCKED {
            get {
                return ResourceManager.GetString("UI_RANK_UNLOCKED", resourceCulture);
            }
        }
        
        internal static string UI_RANK_UNLOCKED_EX {
            get {
                return ResourceManager.GetString("UI_RANK_UNLOCKED_EX", resourceCulture);
            }
        }
        
        internal static string UI_RAPID_RESPONSE {
            get {
                return ResourceManager.GetString("UI_RAPID_RESPONSE", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_RAPID_RESPONSE and UI_RAPIDRESPONSE differ only by an underscore, so they are
        /// distinct keys. They stay distinct even with IgnoreCase set, because case folding does
        /// not remove underscores.
        /// </summary>
        internal static string UI_RAPIDRESPONSE {
            get {
                return ResourceManager.GetString("UI_RAPIDRESPONSE", resourceCulture);
            }
        }
        
        internal static string UI_RATING {
            get {
                return ResourceManager.GetString("UI_RATING", resourceCulture);
            }
        }
        
        internal static string UI_RECOMMENDS {
            get {
                return ResourceManager.GetString("UI_RECOMMENDS", resourceCulture);
            }
        }
        
        internal static string UI_REGISTER {
            get {
                return ResourceManager.GetString("UI_REGISTER", resourceCulture);
            }
        }
        
        internal static string UI_REMOVE_PERSONA {
            get {
                return ResourceManager.GetString("UI_REMOVE_PERSONA", resourceCulture);
            }
        }
        
        internal static string UI_REQUIRED_EVENT {
            get {
                return ResourceManager.GetString("UI_REQUIRED_EVENT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The REQUIRED_EVENT variants with and without _AND_RANK, and singular or plural, are four
        /// separate keys. Which one a screen shows is decided by whichever code reads the property,
        /// not by anything in this getter.
        /// </summary>
        internal static string UI_REQUIRED_EVENT_AND_RANK {
            get {
                return ResourceManager.GetString("UI_REQUIRED_EVENT_AND_RANK", resourceCulture);
            }
        }
        
        internal static string UI_REQUIRED_EVENTS {
            get {
                return ResourceManager.GetString("UI_REQUIRED_EVENTS", resourceCulture);
            }
        }
        
        internal static string UI_REQUIRED_EVENTS_AND_RANK {
            get {
                return ResourceManager.GetString("UI_REQUIRED_EVENTS_AND_RANK", resourceCulture);
            }
        }
        
        internal static string UI_REQUIRED_RANK {
            get {
                return ResourceManager.GetString("UI_REQUIRED_RANK", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_REQUIRES_INTERNET sorts after every UI_REQUIRED_ key because D precedes S at the
        /// point where the names first differ.
        /// </summary>
        internal static string UI_REQUIRES_INTERNET {
            get {
                return ResourceManager.GetString("UI_REQUIRES_INTERNET", resourceCulture);
            }
        }
        
        internal static string UI_RESET_DATA_PROMPT {
            get {
                return ResourceManager.GetString("UI_RESET_DATA_PROMPT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _LITE variant is a separate key from the prompt above. If it is missing for the
        /// lookup culture and all its fallbacks, the result is null rather than the non-LITE text,
        /// because fallback never crosses between keys.
        /// </summary>
        internal static string UI_RESET_DATA_PROMPT_LITE {
            get {
                return ResourceManager.GetString("UI_RESET_DATA_PROMPT_LITE", resourceCulture);
            }
        }
        
        internal static string UI_RESTART {
            get {
                return ResourceManager.GetString("UI_RESTART", resourceCulture);
            }
        }
        
        internal static string UI_RESTART_DIALOGUE {
            get {
                return ResourceManager.GetString("UI_RESTART_DIALOGUE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The RESTART keys form a prefix family. UI_RESTART_RACE_PROMPT sorts after
        /// UI_RESTART_RACE because the longer string with the same prefix comes later.
        /// </summary>
        internal static string UI_RESTART_EVENT {
            get {
                return ResourceManager.GetString("UI_RESTART_EVENT", resourceCulture);
            }
        }
        
        internal static string UI_RESTART_RACE {
            get {
                return ResourceManager.GetString("UI_RESTART_RACE", resourceCulture);
            }
        }
        
        internal static string UI_RESTART_RACE_PROMPT {
            get {
                return ResourceManager.GetString("UI_RESTART_RACE_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_RESULTS {
            get {
                return ResourceManager.GetString("UI_RESULTS", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_RESULTS sorts before UI_RESUME because L precedes M in the fifth letter of the word.
        /// Both are resolved independently.
        /// </summary>
        internal static string UI_RESUME {
            get {
                return ResourceManager.GetString("UI_RESUME", resourceCulture);
            }
        }
        
        internal static string UI_ROADRACE {
            get {
                return ResourceManager.GetString("UI_ROADRACE", resourceCulture);
            }
        }
        
        internal static string UI_SATURATION {
            get {
                return ResourceManager.GetString("UI_SATURATION", resourceCulture);
            }
        }
        
        internal static string UI_SELECT_OPPONENT {
            get {
                return ResourceManager.GetString("UI_SELECT_OPPONENT", resourceCulture);
            }
        }
        
        internal static string UI_SENSITIVITY {
            get {
                return ResourceManager.GetString("UI_SENSITIVITY", resourceCulture);
            }
        }
        
        internal static string UI_SERVER_ERROR {
            get {
                return ResourceManager.GetString("UI_SERVER_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_SIGN_OUT {
            get {
                return ResourceManager.GetString("UI_SIGN_OUT", resourceCulture);
            }
        }
        
        internal static string UI_SKIP_TUTORIAL {
            get {
                return ResourceManager.GetString("UI_SKIP_TUTORIAL", resourceCulture);
            }
        }
        
        internal static string UI_SKIP_TUTORIAL_PROMPT {
            get {
                return ResourceManager.GetString("UI_SKIP_TUTORIAL_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_SOUND_FX {
            get {
                return ResourceManager.GetString("UI_SOUND_FX", resourceCulture);
            }
        }
        
        /// <summary>
        /// This text is resolved through the lookup culture like every other entry, so what it
        /// returns depends on that culture and is not fixed in any one language by this getter.
        /// </summary>
        internal static string UI_SPANISH {
            get {
                return ResourceManager.GetString("UI_SPANISH", resourceCulture);
            }
        }
        
        internal static string UI_SPEED {
            get {
                return ResourceManager.GetString("UI_SPEED", resourceCulture);
            }
        }
        
        internal static string UI_SPEED_WALL {
            get {
                return ResourceManager.GetString("UI_SPEED_WALL", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_SPEED, UI_SPEED_WALL, UI_SPEEDSCORE, UI_SPEEDTARGET and UI_SPEEDTRAP appear in that
        /// order because the bare prefix sorts first and the underscore form precedes the letter
        /// forms.
        /// </summary>
        internal static string UI_SPEEDSCORE {
            get {
                return ResourceManager.GetString("UI_SPEEDSCORE", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTARGET {
            get {
                return ResourceManager.GetString("UI_SPEEDTARGET", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_1 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_1", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with the race story keys, _10 is listed right after _1 because the ordering is
        /// textual. Each numbered story is still fetched by its exact key.
        /// </summary>
        internal static string UI_SPEEDTRAP_STORY_10 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_10", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_2 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_2", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_3 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_3", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_4 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_4", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_5 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_5", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_6 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_6", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_7 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_7", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_8 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_8", resourceCulture);
            }
        }
        
        internal static string UI_SPEEDTRAP_STORY_9 {
            get {
                return ResourceManager.GetString("UI_SPEEDTRAP_STORY_9", resourceCulture);
            }
        }
        
        internal static string UI_STAR_UNLOCKS {
            get {
                return ResourceManager.GetString("UI_STAR_UNLOCKS", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_STAR_UNLOCKS precedes UI_STARS_COLON because the underscore after STAR sorts ahead of
        /// S, even though the second key names STARS.
        /// </summary>
        internal static string UI_STARS_COLON {
            get {
                return ResourceManager.GetString("UI_STARS_COLON", resourceCulture);
            }
        }
        
        internal static string UI_STATS {
            get {
                return ResourceManager.GetString("UI_STATS", resourceCulture);
            }
        }
        
        internal static string UI_STATUS {
            get {
                return ResourceManager.GetString("UI_STATUS", resourceCulture);
            }
        }
        
        internal static string UI_STORE {
            get {
                return ResourceManager.GetString("UI_STORE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The number in each UI_STORE_ERROR_ key is key text only. No getter here maps an error
        /// code to a key, so a code without a matching property has no message through these
        /// getters.
        /// </summary>
        internal static string UI_STORE_ERROR_10001 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_10001", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_10002 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_10002", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_10003 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_10003", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_10004 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_10004", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_10005 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_10005", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_10006 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_10006", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_10007 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_10007", resourceCulture);
            }
        }
        
        /// <summary>
        /// 1111 follows 10007 because the keys are compared character by character as text, and the
        /// second character 1 is greater than 0. The same rule puts 21002 after 1111 and 2222 after
        /// 21008.
        /// </summary>
        internal static string UI_STORE_ERROR_1111 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_1111", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_21002 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_21002", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_21008 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_21008", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_2222 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_2222", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30001 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30001", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30002 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30002", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30003 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30003", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30004 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30004", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30005 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30005", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30006 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30006", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30007 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30007", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_30008 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_30008", resourceCulture);
            }
        }
        
        /// <summary>
        /// 3333 follows 30008 because, after the shared leading 3, the character 3 sorts after 0.
        /// </summary>
        internal static string UI_STORE_ERROR_3333 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_3333", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_4444 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_4444", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_5555 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_5555", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_6666 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_6666", resourceCulture);
            }
        }
        
        internal static string UI_STORE_ERROR_8888 {
            get {
                return ResourceManager.GetString("UI_STORE_ERROR_8888", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_STORM comes after every UI_STORE_ entry because STORE precedes STORM at the fifth
        /// letter.
        /// </summary>
        internal static string UI_STORM {
            get {
                return ResourceManager.GetString("UI_STORM", resourceCulture);
            }
        }
        
        internal static string UI_SUCCESS_COLON {
            get {
                return ResourceManager.GetString("UI_SUCCESS_COLON", resourceCulture);
            }
        }
        
        /// <summary>
        /// The X in this key is literal text of the name. The getter performs no substitution, so
        /// any value meant to appear in the message has to be inserted by the code that reads it.
        /// </summary>
        internal static string UI_TAKE_DOWN_IN_X {
            get {
                return ResourceManager.GetString("UI_TAKE_DOWN_IN_X", resourceCulture);
            }
        }
        
        internal static string UI_TAKEDOWN {
            get {
                return ResourceManager.GetString("UI_TAKEDOWN", resourceCulture);
            }
        }
        
        internal static string UI_TAKEDOWNS {
            get {
                return ResourceManager.GetString("UI_TAKEDOWNS", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_TAKEDOWN, UI_TAKEDOWNS and UI_TAKEDOWNTIMES share a prefix and are independent
        /// lookups. A missing entry for any one of them yields null without affecting the others.
        /// </summary>
        internal static string UI_TAKEDOWNTIMES {
            get {
                return ResourceManager.GetString("UI_TAKEDOWNTIMES", resourceCulture);
            }
        }
        
        internal static string UI_TAP_TO_CONTINUE {
            get {
                return ResourceManager.GetString("UI_TAP_TO_CONTINUE", resourceCulture);
            }
        }
        
        internal static string UI_TERMSOFSERVICE {
            get {
                return ResourceManager.GetString("UI_TERMSOFSERVICE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three UI_TIER_REQUIRED_ keys sort ahead of UI_TIER1 through UI_TIER4 because the
        /// underscore precedes digits in this ordering.
        /// </summary>
        internal static string UI_TIER_REQUIRED_PREVIOUS_TIER {
            get {
                return ResourceManager.GetString("UI_TIER_REQUIRED_PREVIOUS_TIER", resourceCulture);
            }
        }
        
        internal static string UI_TIER_REQUIRED_PREVIOUS_TIER_AND_RANK {
            get {
                return ResourceManager.GetString("UI_TIER_REQUIRED_PREVIOUS_TIER_AND_RANK", resourceCulture);
            }
        }
        
        internal static string UI_TIER_REQUIRED_RANK {
            get {
                return ResourceManager.GetString("UI_TIER_REQUIRED_RANK", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_TIER1 to UI_TIER4 are four fixed keys, and nothing here builds one from a tier
        /// number. Text for any further tier would need its own property and resource entry.
        /// </summary>
        internal static string UI_TIER1 {
            get {
                return ResourceManager.GetString("UI_TIER1", resourceCulture);
            }
        }
        
        internal static string UI_TIER2 {
            get {
                return ResourceManager.GetString("UI_TIER2", resourceCulture);
            }
        }
        
        internal static string UI_TIER3 {
            get {
                return ResourceManager.GetString("UI_TIER3", resourceCulture);
            }
        }
        
        internal static string UI_TIER4 {
            get {
                return ResourceManager.GetString("UI_TIER4", resourceCulture);
            }
        }
        
        internal static string UI_TIME {
            get {
                return ResourceManager.GetString("UI_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        /// UI_TIME_ADDED sits between UI_TIME and UI_TIMEATTACK: the bare key sorts first, then the
        /// underscore form, then the form continuing with a letter.
        /// </summary>
        internal static string UI_TIME_ADDED {
            get {
                return ResourceManager.GetString("UI_TIME_ADDED", resourceCulture);
            }
        }
        
        /// <summary>
        /// As the last getter in this class, this one follows the same lookup rules as all the
        /// others: the exact key and resourceCulture are passed to GetString, and the method
        /// returns text, null for a missing key, or throws for a non-string value.
        /// </summary>
        internal static string UI_TIMEATTACK {
            get {
                return ResourceManager.GetString("UI_TIMEATTACK", resourceCulture);
            }
        }
    }
}
